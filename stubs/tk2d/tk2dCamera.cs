// Stand-in for 2D Toolkit's tk2dCamera (see README): keeps the zoom factor and native resolution and
// sizes the orthographic Camera on the same GameObject from them (100 pixels per world unit).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	private float zoomFactor = 1f;

	/// <summary>Zoom over the native resolution: 2 shows half as much of the world.</summary>
	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; UpdateCamera(); }
	}

	private void Awake()
	{
		UpdateCamera();
	}

	private void UpdateCamera()
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null && zoomFactor > 0f)
			cam.orthographicSize = nativeResolutionHeight / 2f / tk2dBaseSprite.PixelsPerMeter / zoomFactor;
	}
}
