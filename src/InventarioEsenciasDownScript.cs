/*
 * Page-down button for the essence inventory. It reacts only while a further page exists, then
 * briefly plays a down animation, moves to the next page and refreshes the parent inventory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventarioEsenciasDownScript : MonoBehaviour {
    private tk2dSpriteAnimator anim;
    InventarioEsenciasScript sc;

    void Start()
    {
        anim = GetComponentInParent<tk2dSpriteAnimator>();
        sc = GetComponentInParent<InventarioEsenciasScript>();
    }

    void OnMouseOver()
    {
        // A next page exists while (page + 1) * slots < owned essences. With 8 slots and 10
        // essences, page 0 gives 8 < 10, so it can advance; page 1 gives 16 < 10, so it cannot.
        if ((Globals.essencePage + 1) * sc.essences.Length < Settings.essences.Count)
        {
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_SIGUIENTE")[0, 0];
        }
        else {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        }
    }

    void OnMouseExit()
    {
        // The pointer and text are only reset when a next page exists, which mirrors the only case
        // in which OnMouseOver changed them.
        if ((Globals.essencePage + 1) * sc.essences.Length < Settings.essences.Count)
        {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        }
    }

    void OnMouseUpAsButton()
    {
        if (((Globals.essencePage + 1) * sc.essences.Length < Settings.essences.Count))
        {
            StartCoroutine(Down());
        }
    }

    /// <summary>
    /// Saves the animator's current clip and frame, plays the down clip and advances the page.
    /// After 0.1 s it resumes the saved clip from the saved frame.
    /// </summary>
    IEnumerator Down() {
        tk2dSpriteAnimationClip clip = anim.CurrentClip;
        int frame = anim.CurrentFrame;

        anim.Play("InventarioEsencias/Down");
        Globals.essencePage += 1;
        GetComponentInParent<InventarioEsenciasScript>().Refresh(true);

        yield return new WaitForSeconds(0.1f);
        anim.PlayFromFrame(clip, frame);
    }
}
