/*
 * Slides this object's local position between from and to. It moves toward to while the scenery is
 * HabitacionOcaso and the walker is within distance of hotSpot, and back toward from when the
 * walker is farther away or the scenery is Exterior. The opening and closing flags latch a started
 * move until it ends, with closing checked first. OnEnable snaps to to only during a scenery
 * transition with the walker in range.
 */
using UnityEngine;

public class PuertaOcasoAutoScript : MonoBehaviour
{
    public GameObject hotSpot;
    public float distance;
    public Vector2 from, to;
    public float speed = 1.0F;

    private Vector3 vAux;
    private bool opening;
    private bool closing;

    void OnEnable()
    {
        if (hotSpot.activeSelf && Globals.transicionEscenario && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance)
        {
            transform.localPosition = to;
            opening = false;
            closing = false;
        }
        else
        {
            transform.localPosition = from;
            opening = false;
            closing = false;
        }
    }

    void Update()
    {
        if (hotSpot.activeSelf)
        {
            if (closing || (!opening && (Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) > distance || Settings.scenery.Equals("Antano/Palacio/Exterior"))))
            {
                closing = true;
                // Each frame moves at most speed × deltaTime, e.g. 1 × 0.02 = 0.02 units; once
                // within 0.01 of the target it snaps exactly and the move ends.
                vAux = Vector2.MoveTowards(transform.localPosition, from, Time.deltaTime * speed);
                if (closing && Vector2.Distance(transform.localPosition, from) <= 0.01F)
                {
                    closing = false;
                    vAux = from;
                }
                transform.localPosition = vAux;
            }
            else if (opening || (!closing && Settings.scenery.Equals("Antano/Palacio/HabitacionOcaso") && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance))
            {
                opening = true;
                vAux = Vector2.MoveTowards(transform.localPosition, to, Time.deltaTime * speed);
                if (opening && Vector2.Distance(transform.localPosition, to) <= 0.01F)
                {
                    opening = false;
                    vAux = to;
                }
                transform.localPosition = vAux;
            }
        }
    }
}
