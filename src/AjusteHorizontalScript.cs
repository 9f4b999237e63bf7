/*
 * Switches this sprite's sorting order by which side of it the walker stands on, with offset
 * moving the dividing point.
 */
using UnityEngine;

public class AjusteHorizontalScript : AjusteProfundidad, IAjusteProfundidad {

	public int sortingAtLeft;
	public int sortingAtRight;
	public Vector2 offset;

	float IAjusteProfundidad.GetOffsetX() {
		return offset.x;
	}

	float IAjusteProfundidad.GetOffsetY() {
		return offset.y;
	}

	void Update () {
		// The walker exactly on the dividing line falls to sortingAtRight.
		if(Globals.caminante.transform.position.x > transform.position.x + offset.x){
			GetComponent<tk2dBaseSprite>().SortingOrder = sortingAtLeft;
		}else{
			GetComponent<tk2dBaseSprite>().SortingOrder = sortingAtRight;
		}
	}

}
