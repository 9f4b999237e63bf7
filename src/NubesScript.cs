using UnityEngine;

/// <summary>
/// Drifts the cloud layer horizontally. sign is the wind direction (+1 or -1, also read to pick
/// the walker's idle animation) and multiplier speeds the drift up while time is rewound or
/// fast-forwarded; SetSpeed puts it back to normal.
/// </summary>
public class NubesScript : MonoBehaviour
{
	public static int sign = 1;
	public static float multiplier = 1f;

	// Local units per second at normal speed.
	public float speed = 0.05f;
	// Distance after which the layer jumps back by the same amount; 0 never wraps.
	public float width = 0f;

	private float startX;

	void Awake()
	{
		startX = transform.localPosition.x;
	}

	void Update()
	{
		Vector3 pos = transform.localPosition;
		pos.x += sign * multiplier * speed * Time.deltaTime;
		if (width > 0f && Mathf.Abs(pos.x - startX) >= width)
			pos.x -= Mathf.Sign(pos.x - startX) * width;
		transform.localPosition = pos;
	}

	public void SetSpeed()
	{
		multiplier = 1f;
	}
}
