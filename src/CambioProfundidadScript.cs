/*
 * Sets z to y plus offset once at Start, so later movement leaves z unchanged.
 */
using UnityEngine;

public class CambioProfundidadScript : AjusteProfundidad, IAjusteProfundidad {

	public float offset;

	public float GetOffsetX() {
		return 0;
	}

	public float GetOffsetY() {
		return offset;
	}

	void Start () {
		Vector3 pos = transform.position;
		pos.z = pos.y + offset;
		transform.position = pos;
	}
}
