using UnityEngine;

/// <summary>
/// Floating animation for essence objects on the scenery, also known as the "Aura effect".
/// </summary>
public class ObjetoLevitacionScript : MonoBehaviour
{
	private Vector3 basePos;
    private float maxy;
    private float duration;
    private float t;
    private float y;
    private bool up;

    private void Start()
	{
		basePos = transform.localPosition;
		maxy = 0.025f;
		duration = 0.8f;
		t = 0;
		y = 0;
		up = true;
	}

	private void Update()
	{
		t += Time.deltaTime;
		// Lerp clamps t to [0,1] and t resets at 0.8 s, so y peaks at 0.02 (0.8 × 0.025), not
		// maxy.
		y = Mathf.Lerp(0, maxy, t);
		if (t > duration)
		{
			t = 0f;
			y = 0f;
			up = !up;
		}
		Vector3 v = transform.localPosition;
		// The down phase mirrors the up offset from maxy; direction flips every 0.8 s.
		if (up)
		{
			v.y = (basePos.y + y);
		}
		else
		{
			v.y = (basePos.y + (maxy - y));
		}
		transform.localPosition = v;
	}
}
