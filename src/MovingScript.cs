using UnityEngine;

/// <summary>
/// Each time it is enabled, moves the object's local position from `from` to `to` over duration
/// (z kept), lands exactly on `to` and holds there until disabled.
/// </summary>
public class MovingScript : MonoBehaviour
{
	public Vector2 from;
	public Vector2 to;
	public float duration = 0.5f;

	private float t;

	void OnEnable()
	{
		t = 0f;
		Place(from);
	}

	void Update()
	{
		t += Time.deltaTime;
		Place(t >= duration ? to : Vector2.Lerp(from, to, t / duration));
	}

	private void Place(Vector2 pos)
	{
		Vector3 local = transform.localPosition;
		local.x = pos.x;
		local.y = pos.y;
		transform.localPosition = local;
	}
}
