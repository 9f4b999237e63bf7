using UnityEngine;

/// <summary>
/// Day/night tint that also blends toward activoColor by the alpha of the period named in
/// periodoActivo.
/// </summary>
public class DiaNocheColorActivoScript : DiaNocheColorScript
{
	public string periodoActivo;
	public Color activoColor = Color.white;
	public Vector3 activosHSV;

	protected override void Start()
	{
		base.Start();
		activosHSV = ColorDinamico.ToHSV(activoColor);
	}

	protected override Color GetRawColor()
	{
		return Color.Lerp(base.GetRawColor(), activoColor, TimeScript.GetAlpha(periodoActivo));
	}

	public override void Refresh()
	{
		base.Refresh();
		activoColor = ColorDinamico.FromHSV(activosHSV, activoColor.a);
	}
}
