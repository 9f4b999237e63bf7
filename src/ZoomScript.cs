/*
 * Animates the tk2d camera zoom between the scene's minimum zoom and 1, driven by the mouse wheel
 * or the zoom input during navigation. Zoom starts a timed linear change that Update plays out.
 * Each frame the fixed layers are scaled inversely so they keep their screen size, and the
 * interface camera stays hidden until the change ends.
 */
using UnityEngine;

public class ZoomScript : MonoBehaviour
{
	public GameObject interfacesCamara;
	public Transform[] fixedLayers;

	private float duration;
	private float startScale;
	private float endScale;
	private tk2dCamera cam;
	private bool active;
	private float t;

	void Start()
	{
		cam = GetComponent<tk2dCamera>();
		active = false;
		t = 0;
	}

	void Update()
	{
		if (active)
		{
			if (t <= duration)
			{
				t += Time.deltaTime;
				// On the last step t/duration can pass 1, but Mathf.Lerp clamps it, so the zoom
				// ends exactly at endScale.
				cam.ZoomFactor = Mathf.Lerp(startScale, endScale, t / duration);
				foreach (Transform layer in fixedLayers)
				{
					layer.localScale = new Vector3(1 / cam.ZoomFactor, 1 / cam.ZoomFactor, 1);
				}
			}
			else
			{
				interfacesCamara.transform.localScale = new Vector3(1 / cam.ZoomFactor, 1 / cam.ZoomFactor, 1);
				active = false;
				t = 0;
			}
		}
		else if (NavegacionScript.navigation && !DevController.mouseOverDevPanel)
		{
			if (InputManager.GetMouseScrollDelta() < 0f)
			{
                // Wheel down zooms out to the scene's minZoom and wheel up returns to 1; the zoom
                // input toggles between the two.
                Zoom(EscenariosScript.dictionary[Settings.scenery].minZoom, 0.4f);
            }
			else if (InputManager.GetMouseScrollDelta() > 0f)
			{
                Zoom(1.0f, 0.4f);
            }
			else if (InputManager.Zoom())
			{
				if (cam.ZoomFactor < 1.0f)
				{
                    Zoom(1.0f, 0.4f);
                }
				else
				{
                    Zoom(EscenariosScript.dictionary[Settings.scenery].minZoom, 0.4f);
                }
			}
		}
	}
	public void Zoom(float scale, float speed = 0.4f)
	{
		if (speed > 0)
		{
			endScale = scale;
			if (cam.ZoomFactor != endScale)
			{
                startScale = cam.ZoomFactor;
                // Duration is the zoom distance divided by speed: going from 1.0 to 0.6 at speed
                // 0.4 takes 1 second. If the zoom is already at the target, nothing starts and the
                // interface stays visible.
                duration = Mathf.Abs(endScale - startScale) * 1 / speed;
				interfacesCamara.transform.localScale = Vector3.zero;
				active = true;
			}
		}
		else
		{
			// A speed of 0 or less applies the zoom and the inverse layer scales at once.
			cam.ZoomFactor = scale;
			foreach (Transform layer in fixedLayers)
			{
				layer.localScale = new Vector3(1 / cam.ZoomFactor, 1 / cam.ZoomFactor, 1);
			}
			interfacesCamara.transform.localScale = new Vector3(1 / cam.ZoomFactor, 1 / cam.ZoomFactor, 1);
		}
	}

	public bool IsActive()
	{
		return active;
	}

	public float GetZoomFactor()
	{
		return cam.ZoomFactor;
	}
}
