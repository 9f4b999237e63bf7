/*
 * Sets the z position to y plus offset every frame, so objects lower on screen get a smaller z;
 * offset shifts that depth and is also reported as the Y offset.
 */
using UnityEngine;

public class ProfundidadPersonajeScript : AjusteProfundidad, IAjusteProfundidad
{
    public float offset;

    public float GetOffsetX()
    {
        return 0;
    }

    public float GetOffsetY()
    {
        return offset;
    }

    private void Update()
    {
        Vector3 temp = this.transform.position;
        temp.z = this.transform.position.y + offset;
        this.transform.position = temp;
    }
}
