/*
 * Shows the vault screen. On enable it plays the opening animations, fills the slots with sorted
 * item names and fades them in, then reads input each frame until Escape or a click outside the
 * background starts the closing sequence. Awake builds a single list of slots, with the ordinary
 * inventory first and the vault grid after it, and RefreshIcons fills that list by index. The
 * static opened flag gates all input: it is true only from the end of Open until the first line of
 * Close. The eye hover callbacks set flags that Update consumes once to show the selected item's
 * description.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

/*
 * Se encarga de mostrar el arcón.
 * Para ello, primero abre la cremallera para mostrar el fondo vacío.
 * Posteriormente, y con una ligera demora, aparecen los cuadrados que representan los huecos de los
 * objetos del inventario ordinario.
 */
public class InterfazArconScript : MonoBehaviour
{
    public GameObject fondo;
    public GameObject inventarioObjetos;
    public Transform slotsArcon;
    public GameObject slotIcon;
    public GameObject slotButton;
    public GameObject botonDejar;
    public GameObject botonCoger;
    [HideInInspector]
    public ArconLongevo arconScript;
    [HideInInspector]
    public List<ArconSlot> slots;
    [HideInInspector]
    public int selectedIndex;

    /// <summary>
    /// Static, so any script can see whether a vault screen is accepting input; it becomes true
    /// only after the 2.3 seconds of Open have run.
    /// </summary>
    public static bool opened;

    private tk2dSpriteAnimator anim;
    private tk2dSpriteAnimator inventarioAnim;

    private Vector3 auxPos;
    
    /// <summary>
    /// mouseOverEye ignores repeated enter calls while the pointer stays over the eye;
    /// mouseEntersEye is a one-shot flag that Update consumes.
    /// </summary>
    private bool mouseEntersEye, mouseOverEye;

    private void Awake()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
        inventarioAnim = inventarioObjetos.GetComponent<tk2dSpriteAnimator>();
        slots = new List<ArconSlot>();
        // Both slot groups start from the template's position; clones are placed in world space
        // and then parented, so they keep that position under their new parent.
        auxPos = slotButton.transform.position;
        // The first Globals.inventoryMax entries of slots are the ordinary inventory, laid out in
        // one row 0.12 units apart.
        for (int i=0; i<Globals.inventoryMax; i++)
        {
            GameObject slot = Object.Instantiate(slotButton, auxPos, Quaternion.identity);
            slot.transform.SetParent(inventarioObjetos.transform);
            slot.SetActive(true);
            GameObject icon = Object.Instantiate(slotIcon, auxPos, Quaternion.identity);
            icon.transform.SetParent(inventarioObjetos.transform);
            icon.SetActive(true);
            slot.GetComponent<ArconSlot>().icon = icon.GetComponent<tk2dSprite>();
            slot.GetComponent<ArconSlot>().amount = icon.GetComponentInChildren<tk2dTextMesh>();
            slots.Add(slot.GetComponent<ArconSlot>());
            auxPos.x += 0.12f;
        }
        auxPos = slotButton.transform.position;
        // The 102 vault slots follow them in the same list; RefreshIcons addresses these from
        // index 8, so the two loops and that offset must agree.
        for (int i=1; i<=102; i++)
        {
            GameObject slot = Object.Instantiate(slotButton, auxPos, Quaternion.identity);
            slot.transform.SetParent(slotsArcon.transform);
            slot.SetActive(true);
            GameObject icon = Object.Instantiate(slotIcon, auxPos, Quaternion.identity);
            icon.transform.SetParent(slotsArcon.transform);
            icon.SetActive(true);
            slot.GetComponent<ArconSlot>().icon = icon.GetComponent<tk2dSprite>();
            slot.GetComponent<ArconSlot>().amount = icon.GetComponentInChildren<tk2dTextMesh>();
            slots.Add(slot.GetComponent<ArconSlot>());
            auxPos.x += 0.12f;
            // Rows of 17: after slots 17, 34 and so on, x goes back to the template's x and y
            // drops 0.21, which gives six rows for 102 slots.
            if (i%17==0)
            {
            	auxPos.x = slotButton.transform.position.x;
            	auxPos.y -= 0.21f;
            }
        }
        // Moving the parent after the loop shifts the whole vault grid at once, since the children
        // are already attached.
        slotsArcon.transform.localPosition = new Vector3(-0.51f, -0.4f, 0);
    }

    private void OnEnable()
    {
        StartCoroutine("Open");
    }

    private void Update()
    {
        if (opened)
        {
            if (InputManager.Escape())
            {
                StartCoroutine(Close());
            }
            else
            {
                Vector2 minbounds = Globals.cam.WorldToScreenPoint(fondo.GetComponent<SpriteRenderer>().bounds.min);
                Vector2 maxbounds = Globals.cam.WorldToScreenPoint(fondo.GetComponent<SpriteRenderer>().bounds.max);
                if (InputManager.GetMousePosition().x < minbounds.x || InputManager.GetMousePosition().x > maxbounds.x ||
                    InputManager.GetMousePosition().y < minbounds.y || InputManager.GetMousePosition().y > maxbounds.y)
                {
                    Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                    if (InputManager.MouseLeftClick())
                    {
                        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                        StartCoroutine(Close());
                    }
                }
                else if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar"))
                {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            }
            // opened is checked again because a Close started earlier in this frame has already
            // cleared it before its first yield.
            if (opened && mouseEntersEye)
            {
                // Stops a pending MouseExitEyeSub so its delayed ClickObjeto animation cannot
                // replace the Click played here.
                StopAllCoroutines();
                if (selectedIndex >= 0)
                {
                    Globals.punteroScript.SetPunteroExt("Puntero-detecta");
                    inventarioAnim.Play("InventarioObjetos/Click");
                    // The text is the eye-button label, then in quotes the object's current
                    // description and the second row of its inventory text; newlines become spaces
                    // before wrapping at 70.
                    string aux = Globals.GetTexts("text:/BOTON_OJO")[0,0] + " \"" + this.GetCurrentObjectText() + ": " + Globals.GetTexts(ObjetosScript.dictionary[slots[selectedIndex].objectName].inventarioTextoId)[1,0] + "\"";
                    aux = aux.Replace("\n", " ");
                    Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.WrapText(aux, 70);
                    Globals.interfazDescripciones.SetActive(true);
                }
                else
                {
                    Globals.punteroScript.SetPuntero("Puntero-error");
                    inventarioAnim.Play("InventarioObjetos/Error");
                }
                mouseEntersEye = false;
            }
        }
    }

    private IEnumerator Open()
    {
        // Clears any selection from a previous opening; RefreshIcons is called without a name, so
        // no slot is selected.
        selectedIndex = -1;
        RefreshIcons();
        inventarioObjetos.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/Cremallera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioObjetosAbrir");
        inventarioAnim.Play("InventarioObjetos/Abrir");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");
        anim.Play("Abrir");
        yield return new WaitForSeconds(1.2f);
        botonDejar.SetActive(true);
        botonCoger.SetActive(true);
        foreach (ArconSlot slot in slots)
        {
            slot.GetComponent<FadeInScript>().enabled = true;
            slot.icon.GetComponent<FadeInScript>().enabled = true;
            slot.amount.GetComponent<FadeInTextScript>().enabled = true;
        }
        yield return new WaitForSeconds(1.1f);
        inventarioAnim.Play("InventarioObjetos/Idle");
        Globals.punteroScript.SetPuntero("Puntero");
        opened = true;
    }

    private IEnumerator Close()
    {
        // Cleared first so Update stops reacting, which also keeps Escape or a second click from
        // starting Close again.
        opened = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        botonDejar.GetComponent<FadeOutScript>().enabled = true;
        botonCoger.GetComponent<FadeOutScript>().enabled = true;
        foreach (ArconSlot slot in slots)
        {
            slot.GetComponent<FadeOutScript>().enabled = true;
            slot.icon.GetComponent<FadeOutScript>().enabled = true;
            slot.amount.GetComponent<FadeOutTextScript>().enabled = true;
        }
        yield return new WaitForSeconds(0.6f);
        botonDejar.SetActive(false);
        botonCoger.SetActive(false);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/Cremallera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioObjetosAbrir");
        inventarioAnim.Play("InventarioObjetos/Cerrar");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        anim.Play("Cerrar");
        yield return new WaitForSeconds(0.9f);
        // The vault owner is notified 1.5 seconds into closing, after the closing animation has
        // played.
        arconScript.CloseVault();
        yield return new WaitForSeconds(0.3f);
        inventarioObjetos.SetActive(false);
        fondo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Deactivation comes last because disabling this object stops its running coroutines.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Repeated calls while mouseOverEye is set do nothing, so Update reacts once per hover.
    /// </summary>
    public void MouseOverEye()
    {
        if (!mouseOverEye)
        {
            mouseOverEye = true;
            mouseEntersEye = true;
        }
    }

    /// <summary>
    /// Leaving the eye hides the description. With a selection, the inventory plays Unclick and
    /// returns to ClickObjeto after 0.7 seconds; otherwise it goes straight to Idle.
    /// </summary>
    public void MouseExitEye()
    {
        mouseOverEye = false;
        mouseEntersEye = false;
        if (opened)
        {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.interfazDescripciones.SetActive(false);
            if (selectedIndex >= 0)
                StartCoroutine(MouseExitEyeSub());
            else
                inventarioAnim.Play("InventarioObjetos/Idle");
        }
    }

    private IEnumerator MouseExitEyeSub()
    {
        inventarioAnim.Play("InventarioObjetos/Unclick");
        yield return new WaitForSeconds(0.7f);
        inventarioAnim.Play("InventarioObjetos/ClickObjeto");
    }

    /// <summary>
    /// Sorts Settings.inventoryObjects in place, so the shared list's order changes for every other
    /// user of it. Each slot is reset (index, white colour, unselected) before it is filled, and
    /// slots beyond the item count get a null name and the transparent sprite. A slot is selected
    /// only when type is "inventory" or "vault" and its name equals selectName; a null type selects
    /// nothing.
    /// </summary>
    public void RefreshIcons(string selectName=null, string type=null)
    {
        //inventario de objetos ordinario
        Settings.inventoryObjects.Sort();
        for (int i=0; i<Globals.inventoryMax; i++)
        {
            slots[i].index = i;
            slots[i].icon.color = Color.white;
            slots[i].selected = false;
            if (i<Settings.inventoryObjects.Count)
            {
                slots[i].objectName = Settings.inventoryObjects[i];
                slots[i].icon.SetSprite(ObjetosScript.dictionary[Settings.inventoryObjects[i]].spriteInventario);
                if ("inventory".Equals(type) && Settings.inventoryObjects[i].Equals(selectName))
                    slots[i].Select();
            }
            else
            {
                slots[i].objectName = null;
                slots[i].icon.SetSprite("transparent");
            }
        }
        //inventario de objetos del arcón

        List<string> vaultObjects = new List<string>(Settings.vaultObjects.Keys);
        vaultObjects.Sort();
        for (int i=0; i<102; i++)
        {
            slots[i+8].index = i+8;
            slots[i+8].icon.color = Color.white;
            slots[i+8].selected = false;
            if (i<vaultObjects.Count)
            {
                slots[i+8].objectName = vaultObjects[i];
                slots[i+8].icon.SetSprite(ObjetosScript.dictionary[vaultObjects[i]].spriteInventario);
                // The count is shown only above one: a stack of 3 shows "3", while a single item
                // shows nothing.
                if (Settings.vaultObjects[vaultObjects[i]]>1)
                    slots[i+8].amount.text = Settings.vaultObjects[vaultObjects[i]].ToString();
                else
                    slots[i+8].amount.text = "";
                if ("vault".Equals(type) && vaultObjects[i].Equals(selectName))
                    slots[i+8].Select();
            }
            else
            {
                slots[i+8].objectName = null;
                slots[i+8].icon.SetSprite("transparent");
                slots[i+8].amount.text = "";
            }
        }
    }

    /// <summary>
    /// Uses the description row that the scenery state records as current when the object has one,
    /// otherwise the first description.
    /// </summary>
    private string GetCurrentObjectText()
    {
        if (Settings.sceneryObjects.ContainsKey(slots[selectedIndex].objectName))
            return ObjetosScript.dictionary[slots[selectedIndex].objectName].descriptions[Settings.sceneryObjects[slots[selectedIndex].objectName].currentDescription, 0];
        else
            return ObjetosScript.dictionary[slots[selectedIndex].objectName].descriptions[0, 0];
    }
}
