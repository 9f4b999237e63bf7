/*
 * One slot in the essences inventory that stands for a learned forging formula. Hovering fills the
 * three recipient slots with the formula's essences, each shown as a still first frame. Each is
 * tinted green when Settings.essences has that key and red otherwise. The hover also writes a
 * description made of the forge action, the object's current text, whether the formula is
 * available and a quoted line from the object's inventory text. Leaving hides the recipients and
 * calls inventory.Refresh(false). Clicking swaps the inventory's current formula for this one. It
 * relies on the forgable flag, which is only computed on hover.
 */
using UnityEngine;

/**
 * Script del item del inventario de esenciaas que representa una formula aprendida.
 * */
public class FormulaAprendidaSlot : MonoBehaviour
{
    /// <summary>
    /// Filled in by other code; while objectName is null the slot counts as empty and every handler
    /// does nothing.
    /// </summary>
    [HideInInspector]
    public tk2dSprite icon;
    [HideInInspector]
    public string objectName;

    public InventarioEsenciasScript inventory;

    private SpriteRenderer back;

    /// <summary>
    /// Written in OnMouseOver and read in OnMouseUpAsButton; it is true only if all three essences
    /// were found on the last hover.
    /// </summary>
    private bool forgable;

    private bool mousein;

    void Awake()
    {
        back = GetComponent<SpriteRenderer>();
    }

    void OnDisable()
    {
        mousein = false;
    }

    void OnMouseOver()
    {
        if (!mousein && !InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            mousein = true;
            back.color = new Color(1, 1, 1, 0.25f);


            ObjetosScript.dictionary[objectName].LoadDescriptions(false);
            string f = Globals.GetTexts("text:/ACCION_FORJAR", null)[0, 0] + " " + GetCurrentObjectText() + " ";

            forgable = true;

            // Exactly three entries are read from Globals.forjables[objectName] and three
            // recipient slots are written.
            for (int i = 0; i < 3; i++)
            {
                // Only whether the key is present decides green or red here.
                if (Settings.essences.ContainsKey(Globals.forjables[objectName][i]))
                {
                    inventory.recipient[i].GetComponent<IngredienteScript>().back.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
                }
                else
                {
                    inventory.recipient[i].GetComponent<IngredienteScript>().back.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0, 0.25f);
                    forgable = false;
                }
                inventory.recipient[i].GetComponent<IngredienteScript>().back.SetActive(true);
                // Play, then Stop, then SetFrame(0) leaves the clip's first frame showing as a
                // still icon.
                inventory.recipient[i].GetComponent<tk2dSpriteAnimator>().Play(Globals.forjables[objectName][i]);
                inventory.recipient[i].GetComponent<tk2dSpriteAnimator>().Stop();
                inventory.recipient[i].GetComponent<tk2dSpriteAnimator>().SetFrame(0);
                inventory.recipient[i].GetComponent<MeshRenderer>().enabled = true;
            }

            if (forgable)
            {
                Globals.punteroScript.SetPunteroExt("Puntero-detecta");
                f += Globals.GetTexts("text:/FORJA_FORMULA_DISPONIBLE", null)[0, 0];
            }
            else
            {
                Globals.punteroScript.SetPuntero("Puntero-error");
                f += Globals.GetTexts("text:/FORJA_FALTA_ESENCIA", null)[0, 0];
            }

            // Line breaks are removed so that WrapText at 70 characters decides where lines break.
            // Only the explicit "\n" before the eye-button line is kept.
            f = f.Replace("\n", " ");
            f += "\n" + Globals.GetTexts("text:/BOTON_OJO", null) [0, 0] + " \"" + Globals.GetTexts(ObjetosScript.dictionary[objectName].inventarioTextoId, null)[1, 0].Replace("\n", " ") + "\"";

            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.WrapText(f, 70);
        }
    }

    void OnMouseExit()
    {
        mousein = false;
        if (!InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            // 0.125 alpha is the resting tint of the slot, and 0.25 is its hover tint.
            back.color = new Color(1, 1, 1, 0.125f);
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";

            for (int i = 0; i < 3; i++)
            {
                inventory.recipient[i].GetComponent<IngredienteScript>().back.SetActive(false);
                inventory.recipient[i].GetComponent<MeshRenderer>().enabled = false;
            }

            inventory.Refresh(false);
        }
    }
    
    void OnMouseUpAsButton()
    {
        if (forgable && !InterfacesCaminanteScript.interactionLock && InterfacesCaminanteScript.essencesInv && objectName != null)
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");

            // Read before the formula is rebuilt: it is true when the old formula held fewer than
            // three essences.
            bool playlabel = inventory.formula.Count < 3;

            // Each essence already in the formula goes back to the stock, so a partial formula
            // built by hand is not lost.
            foreach (string essence in inventory.formula)
            {
                Settings.AddEssence(essence, 1);
            }

            inventory.formula.Clear();

            // Then each essence of this formula is taken from the stock and added, so the formula
            // ends up holding exactly this formula's essences.
            foreach (string essence in Globals.forjables[objectName])
            {
                Settings.RemoveEssence(essence, 1);
                inventory.formula.Add(essence);
            }
            inventory.Refresh(playlabel);
        }
    }

    // Obtener ultima descripcion del objeto según el escenario donde se encuentre.
    private string GetCurrentObjectText() {
        // For an object placed in a scenery, the current description is worked out again and
        // stored back in Settings before that row is used. Otherwise row 0 of the descriptions is
        // used.
        if (Settings.sceneryObjects.ContainsKey(objectName)) {
            Settings.sceneryObjects[objectName].currentDescription = Globals.GetObjectCurrentDescription(objectName, ObjetosScript.dictionary[objectName].descriptions, Settings.textRefs);
            return ObjetosScript.dictionary[objectName].descriptions[Settings.sceneryObjects[objectName].currentDescription, 0];
        }
        
        return ObjetosScript.dictionary[objectName].descriptions[0, 0];
    }
}
