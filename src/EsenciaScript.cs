/*
 * Handles one essence icon in the forging interface. Hovering sets the pointer, plays the icon's
 * animation and writes the essence's description. It also plays the essence's sound, at most once
 * every three seconds. Clicking takes one unit of the essence from the saved stock, adds it to the
 * parent inventory's formula and refreshes that inventory. The essence name is the animator's
 * current clip name, and every handler does nothing while
 * InterfacesCaminanteScript.interactionLock is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Clase que representa una esencia en el interface de forja.
 * 
 * Proporciona los métodos de gestión de esencias en dicho interface.
 * */
public class EsenciaScript : MonoBehaviour
{
    public GameObject cantidad;

    /// <summary>
    /// The parent inventory owns the formula list and the recipient slots; the length of recipient
    /// caps how many essences the formula can hold.
    /// </summary>
    private InventarioEsenciasScript inventoryScript;
    private tk2dSpriteAnimator animator;
    private string essence;
    /// <summary>
    /// OnMouseOver runs every frame while the pointer is over the icon, so this flag makes the
    /// hover logic run once per entry.
    /// </summary>
    private bool mouseIn;
    /// <summary>
    /// Set when the sound starts and cleared by StopPlaying three seconds later, so hovering again
    /// sooner stays silent.
    /// </summary>
    private bool playing;

    // Inicializacion
    void Start()
    {
        inventoryScript = GetComponentInParent<InventarioEsenciasScript>();
        animator = gameObject.GetComponent<tk2dSpriteAnimator>();
        mouseIn = false;
        playing = false;
    }

    // Interface
    void OnMouseOver()
    {
        if (!mouseIn && isActiveAndEnabled && !InterfacesCaminanteScript.interactionLock)
        {
            mouseIn = true;

            // Puntero
            if (inventoryScript.formula.Count < inventoryScript.recipient.Length && !inventoryScript.formula.Contains(essence))
            {
                // The plus pointer appears only when the click below would succeed: the formula
                // has a free slot and does not already hold this essence.
                Globals.punteroScript.SetPunteroTransparente("Puntero-mas");
            }

            // Animacion
            animator.Play();

            // Descripcion
            essence = gameObject.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
            // The text key is built from the clip name in upper case, so a clip named "agua" reads
            // I_ESENCIA_AGUA.
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("I_ESENCIA_" + essence.ToUpper(), null)[0, 0];

            // Escucha
            if (!playing) {
                playing = true;
                SoundManager.PlayOneShot("event:/FX/Esencias/" + essence);
                StartCoroutine(StopPlaying());
            }
        }
    }
    void OnMouseExit()
    {
        // Cleared even while interaction is locked, so the next hover runs its logic again.
        mouseIn = false;

        if (isActiveAndEnabled && !InterfacesCaminanteScript.interactionLock)
        {
            /// Puntero ///
            Globals.punteroScript.SetPuntero("Puntero");

            /// Animacion ///
            animator.Stop();
            // SetFrame(0) puts the icon back on its first frame, so it looks the same as before
            // the hover.
            animator.SetFrame(0);

            /// Descripcion ///
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        }
    }
    void OnMouseUpAsButton()
    {
        if (isActiveAndEnabled && !InterfacesCaminanteScript.interactionLock)
        {
            essence = gameObject.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;

            // Agregar esencia a la formula
            if (inventoryScript.formula.Count < inventoryScript.recipient.Length && !inventoryScript.formula.Contains(essence))
            {
                // The rule has two parts: there can be no more essences than recipient slots, and
                // no essence can appear twice. The unit leaves the stock before it joins the
                // formula, and Refresh(true) redraws the inventory.
                SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");

                Globals.punteroScript.SetPuntero("Puntero");
                
                Settings.RemoveEssence(essence, 1);
                
                inventoryScript.formula.Add(essence);
                inventoryScript.Refresh(true);
            }

            // Clearing the flag makes the next over-frame run the hover logic again, which updates
            // the pointer now that the formula has changed.
            mouseIn = false;
        }
    }

    private IEnumerator StopPlaying()
    {
        yield return new WaitForSeconds(3f);
        playing = false;
    }
}
