/*
 * Confirm button of the monolith panel. It reacts only while InterfazMonolitoScript.opened, and it
 * accepts a click only when the shared status string is "111111111", which is the state the
 * essence slots reach by writing '1' at their indices. A valid click clears the hover state, plays
 * the click and solved sounds, and starts EsenciasCompletas on the monolith.
 */
using UnityEngine;

public class MonolitoBotonConfirmar : MonoBehaviour
{
    // Trasera
    public GameObject back;

    void OnDisable()
    {
        // Hiding the backing on disable keeps it from showing as highlighted when the panel is
        // next enabled.
        back.SetActive(false);
    }

    void OnMouseOver()
    {
        if (InterfazMonolitoScript.opened)
        {
            if ("111111111".Equals(InterfazMonolitoScript.status))
            {
                back.SetActive(true);
                Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            }
            else
            {
                Globals.punteroScript.SetPuntero("Puntero-error");
            }
        }
    }

    void OnMouseExit()
    {
        if (InterfazMonolitoScript.opened)
        {
            back.SetActive(false);
            Globals.punteroScript.SetPuntero("Puntero");
        }
    }

    void OnMouseUpAsButton()
    {
        if (InterfazMonolitoScript.opened)
        {
            if ("111111111".Equals(InterfazMonolitoScript.status))
            {
                // Calls OnMouseExit first to hide the backing and reset the pointer before the
                // sequence starts.
                OnMouseExit();
                SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto");
                StartCoroutine(InterfazMonolitoScript.monolitoScript.EsenciasCompletas());
            }
        }
    }

}
