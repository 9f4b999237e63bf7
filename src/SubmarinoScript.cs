/*
 * Plays a camera sequence when the submarine is used: an optional zoom in, two camera moves with a
 * two-second pause between them, and an optional zoom out. It then restores the pointer,
 * navigation and interaction, and marks the object as ready again. Every step waits until the zoom
 * or camera script reports it is no longer active.
 */
using System.Collections;
using UnityEngine;

public class SubmarinoScript : MonoBehaviour
{
    public ObjetoEscenarioScript submarino;
    public bool zoom;

    public void Interact()
    {
        StartCoroutine(InteractSub());
    }

    private IEnumerator InteractSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        // Zoom is applied both before and after the moves, so the view ends at a zoom factor of 1.
        if (zoom)
        {
            Globals.zoomScript.Zoom(0.7f, 0.4f);
            yield return new WaitWhile(Globals.zoomScript.IsActive);
        }
        Globals.moveCamScript.Move((new Vector2(0f, 1.5f)), 1.0f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        yield return new WaitForSeconds(2f);
        Globals.moveCamScript.Move((new Vector2(0f, 0.25f)), 1.0f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        if (zoom)
        {
            Globals.zoomScript.Zoom(1f, 0.4f);
            yield return new WaitWhile(Globals.zoomScript.IsActive);
        }
        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        submarino.doing = false;
        submarino.ready = true;
    }
}
