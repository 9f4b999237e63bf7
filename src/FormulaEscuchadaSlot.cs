/*
 * One slot in the essences inventory that stands for a heard formula. Hovering sets the pointer
 * and tint, then writes a description built from the object's text and the upper-cased scenery
 * name. Clicking plays the formula's essence sounds one after another, three seconds apart, and
 * selects the slot. Selecting clears the previously selected slot, which it finds through
 * inventory.selectedIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Script del item del inventario de esenciaas que representa una formula escuchada.
 * */
public class FormulaEscuchadaSlot : MonoBehaviour
{
    public InventarioEsenciasScript inventory;

    [HideInInspector]
    public tk2dSprite icon;
    [HideInInspector]
    public string[] formula;
    [HideInInspector]
    public string objectName;
    [HideInInspector]
    public string textId;
    [HideInInspector]
    public string sceneryId;
    /// <summary>
    /// This value is stored in inventory.selectedIndex. Select reads
    /// formulasEscuchadas[selectedIndex - 1], so the value is one above the slot's position in that
    /// list, and a value below 1 means no slot is selected.
    /// </summary>
    [HideInInspector]
    public int index;
    [HideInInspector]
    public bool selected;

    private SpriteRenderer back;

    private bool playing;

    private bool mousein;

    void Awake()
    {
        back = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        playing = false;
    }

    /// <summary>
    /// Resets the slot's own flags only; inventory.selectedIndex and the back colour are left as
    /// they are.
    /// </summary>
    void OnDisable()
    {
        selected = false;
        mousein = false;
    }

    void OnMouseOver()
    {
        if (!mousein && !InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            mousein = true;
            // A selected slot keeps its 0.5 tint, so only an unselected one gets the 0.25 hover
            // tint. During playback the plain pointer is shown.
            if (selected && playing)
            {
                Globals.punteroScript.SetPuntero("Puntero");
            }
            else if (selected)
            {
                Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            }
            else
            {
                Globals.punteroScript.SetPunteroExt("Puntero-detecta");
                back.color = new Color(1, 1, 1, 0.25f);
            }
            
            string f = Globals.GetTexts("text:/FORJA_FORMULA_ESCUCHADA", null)[0, 0];
            // {0} becomes the object's text and {1} the scenery name in upper case.
            f = f.Replace("{0}", Globals.GetObjectText(objectName, textId, Settings.textRefs));
            f = f.Replace("{1}", Globals.GetTexts(EscenariosScript.dictionary[sceneryId].textId, null)[0, 0].ToUpper());
            f = f.Replace("\n", " ");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.WrapText(f, 70);
        }
    }
    void OnMouseExit()
    {
        mousein = false;
        if (!InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            // A selected slot keeps its highlight after the pointer leaves.
            if (!selected) back.color = new Color(1, 1, 1, 0.125f);
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        }
    }

    void OnMouseUpAsButton()
    {
        mousein = false;

        if (!InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            // While playback is running, a second click does not start it again, but it still
            // selects the slot if needed.
            if (!playing)
            {
                StartCoroutine(PlayFormula());
            }

            if (!selected)
            {
                Select();
            }
        }
    }

    private void Select()
    {
        // The previous slot is cleared before this one is marked, so at most one slot in
        // formulasEscuchadas is shown as selected.
        if (inventory.selectedIndex >= 1)
        {
            inventory.formulasEscuchadas[inventory.selectedIndex - 1].back.color = new Color(1, 1, 1, 0.125f);
            inventory.formulasEscuchadas[inventory.selectedIndex - 1].selected = false;
        }

        Globals.punteroScript.SetPuntero("Puntero");
        back.color = new Color(1, 1, 1, 0.5f);
        selected = true;
        inventory.selectedIndex = index;
    }

    private IEnumerator PlayFormula()
    {
        playing = true;
        foreach (string essence in formula)
        {
            // Each sound is followed by a three-second wait, so three essences keep playing set
            // for nine seconds.
            SoundManager.PlayOneShot("event:/FX/Esencias/" + essence);
            // Esperar cierto tiempo entre esencias.
            yield return new WaitForSeconds(3f);
        }

        playing = false;
        // Clearing mousein lets the next hover refresh the pointer now that playback has ended.
        mousein = false;
    }
}
