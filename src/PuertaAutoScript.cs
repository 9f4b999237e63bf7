/*
 * Opens and closes a sliding door from the wanderer's distance to `hotSpot`. The door's local
 * position moves between `from` (closed) and `to` (open) at `speed` units per second. Once a
 * movement has started it runs until the door is within 0.01 of its target, and only then can it
 * reverse. `OnEnable` snaps the door to the matching end without animating.
 */
using UnityEngine.Events;
using UnityEngine;

public class PuertaAutoScript : MonoBehaviour
{

    public GameObject hotSpot;
    public float distance;
    public Vector2 from, to;
    public float speed = 1;
    public UnityEvent openedCallback, closedCallback, openCallback, closeCallback;

    Vector3 vAux;
    bool opened, opening, closing;

    void OnEnable() {
        // Snapping invokes only `openedCallback` or `closedCallback`; `openCallback` and
        // `closeCallback` fire only at the end of an animated move.
        if(hotSpot.activeSelf && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance) {
            transform.localPosition = to;
            if(openedCallback != null) openedCallback.Invoke();
            opened = true;
            opening = false;
            closing = false;
        } else {
            transform.localPosition = from;
            if(closedCallback != null) closedCallback.Invoke();
            opened = false;
            opening = false;
            closing = false;
        }
    }

    void Update()
    {
        if (hotSpot.activeSelf)
        {
            // A `closing` flag that is already set wins, so a wanderer coming back mid-close
            // doesn't reverse the door.
            if (closing || (!opening && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) > distance))
            {
                closing = true;
                vAux = Vector2.MoveTowards(transform.localPosition, from, Time.deltaTime * speed);
                if(closing && Vector2.Distance(transform.localPosition, from) <= .01f) {
                    closing = false;
                    vAux = from;
                    // Starting from a snapped-closed state, `opened` is false. If the wanderer
                    // stays far away, each frame closes instantly and `closeCallback` never fires.
                    if (opened && closeCallback != null) {
                        opened = false;
                        closeCallback.Invoke();
                    }
                }
                transform.localPosition = vAux;
            }
            else if (opening || (!closing && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance))
            {
                opening = true;
                vAux = Vector2.MoveTowards(transform.localPosition, to, Time.deltaTime * speed);
                if (opening && Vector2.Distance(transform.localPosition, to) <= .01f) {
                    opening = false;
                    vAux = to;
                    // `openCallback` fires once per closed-to-open cycle, guarded by `opened`.
                    if (!opened && openCallback != null) {
                        opened = true;
                        openCallback.Invoke();
                    }
                }
                transform.localPosition = vAux;
            }
        }
    }

}
