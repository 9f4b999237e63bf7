/*
 * Glides the camera and the background and filter layers together toward a target x,y over several
 * frames. Move sets the target and speed, starting from the camera's current position. Update then
 * steps all three objects each frame, each keeping its own z, until the target is reached.
 */
using UnityEngine;

public class MoveCameraScript : MonoBehaviour
{
	public GameObject fondos;
	public GameObject filtros;

	private Vector2 moveTo;
	private float speed;
	private tk2dCamera cam;
	private bool active;
    private Vector2 v2;
    private Vector3 v3;
    void Start()
	{
		cam = GetComponent<tk2dCamera>();
		active = false;
		v2 = new Vector2();
		v3 = new Vector3();
	}

	void Update()
	{
		if (active)
		{
			if (Vector2.Distance(v2, moveTo) > 0)
			{
                // MoveTowards lands exactly on moveTo, so the distance reaches 0 and active
                // clears. With a speed of 0 the target is never reached and active stays true.
                v2 = Vector2.MoveTowards(v2, moveTo, Time.deltaTime * speed);
                v3.x = v2.x;
                v3.y = v2.y;
                v3.z = cam.transform.localPosition.z;
                cam.transform.localPosition = v3;
                v3.z = fondos.transform.localPosition.z;
                fondos.transform.localPosition = v3;
                v3.z = filtros.transform.localPosition.z;
                filtros.transform.localPosition = v3;
            }
            else 
				active = false;
		}
	}

	public void Move(Vector3 pos, float speed = 1)
	{
		// The conversion of the Vector3 to a Vector2 drops its z.
		moveTo = pos;
		this.speed = speed;

		v2.x = cam.transform.localPosition.x;
		v2.y = cam.transform.localPosition.y;

        active = true;
	}

	public bool IsActive()
	{
		return active;
	}
}
