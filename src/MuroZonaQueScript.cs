/*
 * Each frame, checks whether the walker stands inside area and reorders the wall pieces. Inside,
 * they take orders 0 to 5; outside, the pillar, wall and breaks drop to negative orders and the
 * shadow sits at 0.
 */
using UnityEngine;

public class MuroZonaQueScript : MonoBehaviour
{
    public Collider2D area;
    public tk2dSprite pilar;
    public tk2dSprite muro;
    public tk2dSprite sombra;
    public tk2dSprite rotura;
    public tk2dSprite roturaFondo;

    void Update()
    {
        if (area.OverlapPoint(Globals.caminante.transform.position))
        {
            pilar.SortingOrder = 0;
            muro.SortingOrder = 2;
            sombra.SortingOrder = 3;
            roturaFondo.SortingOrder = 4;
            rotura.SortingOrder = 5;
        }
        else
        {
            pilar.SortingOrder = -4;
            muro.SortingOrder = -3;
            sombra.SortingOrder = 0;
            roturaFondo.SortingOrder = -2;
            rotura.SortingOrder = -1;
        }
    }
}
