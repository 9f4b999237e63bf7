/*
 * Each frame sorts the stair renderer behind (-1) when the walker is below y 8 or on a diagonal
 * path, otherwise in front (1).
 */
using UnityEngine;

public class ProfundidadEscaleraScript : MonoBehaviour
{
    public MeshRenderer escalera;

    private void Update()
    {
        if (Globals.caminante.transform.position.y < 8f || Globals.navegacionEscenarioActivo.IsDiagonalPath(Globals.caminante.transform.position))
        {
            escalera.sortingOrder = -1;
        }
        else
        {
            escalera.sortingOrder = 1;
        }
    }
}
