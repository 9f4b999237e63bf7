/*
 * Drives the object inventory panel. Open puts one prefab per id in Settings.inventoryObjects into
 * the matching slot. Hover, click and eye-button callbacks only record overIndex, selectedIndex
 * and mouseOverEye, and Update turns those into pointer, backing-tint and description changes.
 * Selecting an object enables the drop button and, for self-usable objects, the use-on-self button
 * through static flags on BarraSuperiorScript. DropObject and UseObject start coroutines that take
 * the interaction lock, hide the top bar and zoom, then either place the object in the scene or
 * start its effect on Globals.caminante. Destroy removes the slot instances and clears the
 * selection, so Open must run again before the slots show anything.
 */
using System.Collections;
using UnityEngine;

public class InventarioObjetosScript : MonoBehaviour
{
    // Objetos
    public GameObject[] slots;
    // Traseras
    public GameObject[] backs;
    /// <summary>
    /// Animator of Globals.inventarioObjetos, fetched in Awake, so that global must already be
    /// assigned when this component wakes.
    /// </summary>
    tk2dSpriteAnimator anim;
    /// <summary>
    /// One entry per slot, in the same order as slots, backs and Settings.inventoryObjects as
    /// filled by Open; slots with nothing in them stay null.
    /// </summary>
    ObjetoScript[] objScripts;
    /// <summary>
    /// overIndex is written by MouseOverObject and consumed, then reset to -1, by Update;
    /// selectedIndex is -1 while nothing is selected.
    /// </summary>
    int overIndex, selectedIndex;
    /// <summary>
    /// One-shot flag set by MouseOverEye, handled once by Update and then cleared.
    /// </summary>
    bool mouseOverEye;

    void Awake()
    {
        anim = Globals.inventarioObjetos.GetComponent<tk2dSpriteAnimator>();
        // Sized to slots so every slot index is valid; Reset reallocates it anyway right after.
        objScripts = new ObjetoScript[slots.Length];
        Reset();
    }

    void Update()
    {
        // Pending hover and eye flags are only acted on when there is no interaction lock, the top
        // bar is fully open and not closing, and the mouse is over it; until then they wait.
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing && BarraSuperiorScript.mouseOverTopbar)
        {
            if (overIndex >= 0)
            {
                if (objScripts[overIndex] != null)
                {
                    // The selected slot keeps its 0.5 alpha backing, so only other slots get the
                    // 0.25 hover tint.
                    if (overIndex != selectedIndex)
                    {
                        Globals.punteroScript.SetPunteroExt("Puntero-detecta");
                        SetBackColor(overIndex, new Color(1f, 1f, 1f, .25f));
                    }
                    Globals.textoDescripcionInv.GetComponent<TextMesh>().text = GetObjectText(overIndex);
                    Globals.interfazDescripciones.SetActive(true);
                    // Clearing the index makes the hover effect run once per MouseOverObject call
                    // instead of every frame.
                    overIndex = -1;
                }
            }
            if (mouseOverEye)
            {
                // REINICIAR CORRUTINA
                StopAllCoroutines();
                // StopAllCoroutines above cancels a pending MouseExitEyeSub, so its delayed
                // ClickObjeto animation cannot override the Click played here.
                if (selectedIndex >= 0)
                {
                    // PUNTERO
                    Globals.punteroScript.SetPunteroExt("Puntero-detecta");
                    // ANIMACION
                    anim.Play("InventarioObjetos/Click");
                    // Joins the eye-button label, a space, a quote, the current description, ": ",
                    // the second row of the object's inventory text and a closing quote. For
                    // example, label Look, description Lamp and row Bright give Look "Lamp:
                    // Bright".
                    string text = Globals.GetTexts("text:/BOTON_OJO")[0, 0] + " \"" + GetCurrentObjectText() + ": " + Globals.GetTexts(objScripts[selectedIndex].inventarioTextoId)[1, 0] + "\"";
                    // Existing line breaks are flattened so that WrapText can rewrap the whole
                    // string at 70 without mixing in the old breaks.
                    text = text.Replace("\n", " ");
                    Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.WrapText(text, 70);
                    Globals.interfazDescripciones.SetActive(true);
                }
                else
                {
                    // With no selection, the eye shows the error pointer and animation instead of
                    // a description.
                    Globals.punteroScript.SetPuntero("Puntero-error");
                    anim.Play("InventarioObjetos/Error");
                }
                mouseOverEye = false;
            }
        }
    }

    public void Open()
    {
        // INSTANCIAR OBJETOS
        for (int i = 0; i < Settings.inventoryObjects.Count; i++)
        {
            // Slot i receives the i-th inventory id, so Settings.inventoryObjects.Count must not
            // exceed slots.Length.
            Transform obj = Instantiate(ObjetosScript.dictionary[Settings.inventoryObjects[i]].prefab, slots[i].transform.position, Quaternion.identity);
            obj.SetParent(slots[i].transform);
            // SetParent keeps the world position, and resetting localScale then makes the instance
            // take the slot's scale.
            obj.localScale = Vector3.one;
            objScripts[i] = obj.gameObject.GetComponent<ObjetoScript>();
            objScripts[i].objetoInventario.SetActive(true);
        }
    }

    public void MouseOverObject(int index)
    {
        // Only records the slot; Update applies the hover effect on a later frame, once its
        // conditions hold.
        overIndex = index;
    }

    public void MouseExitObject(int index)
    {
        // Cleared first, so a hover that Update has not yet handled is dropped even when the
        // checks below fail.
        overIndex = -1;
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            if (objScripts[index] != null)
            {
                Globals.punteroScript.SetPuntero("Puntero");
                if (index != selectedIndex)
                {
                    // Returns the backing to the idle 0.125 alpha, except for the selected slot,
                    // which keeps 0.5.
                    SetBackColor(index, new Color(1f, 1f, 1f, .125f));
                }
                Globals.interfazDescripciones.SetActive(false);
            }
        }
    }

    public void SelectObject(int index)
    {
        // SELECCIONAR OBJETO
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing && (index != selectedIndex))
        {
            // Empty slots are ignored, and the outer check already skips the slot that is already
            // selected.
            if (objScripts[index] != null)
            {
                if (selectedIndex >= 0)
                {
                    // The previous selection's backing goes back to the idle alpha before the new
                    // one gets 0.5.
                    SetBackColor(selectedIndex, new Color(1f, 1f, 1f, .125f));
                }
                Globals.punteroScript.SetPuntero("Puntero");
                Globals.inventarioObjetos.GetComponent<tk2dSpriteAnimator>().Play("InventarioObjetos/ClickObjeto");
                SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto");
                SetBackColor(index, new Color(1f, 1f, 1f, .5f));
                selectedIndex = index;
                // BOTONES
                Globals.barraOpciones.GetComponent<BarraSuperiorScript>().buttons[2].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
                BarraSuperiorScript.soltar = true;
                // The use-on-self button and the usarEnMi flag follow selfUsable: full opacity and
                // true enable UseObject, while 0.25 alpha and false show it as unavailable.
                if (objScripts[index].objetoInventarioScript.selfUsable)
                {
                    Globals.barraOpciones.GetComponent<BarraSuperiorScript>().buttons[3].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
                    BarraSuperiorScript.usarEnMi = true;
                }
                else
                {
                    Globals.barraOpciones.GetComponent<BarraSuperiorScript>().buttons[3].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, .25f);
                    BarraSuperiorScript.usarEnMi = false;
                }
            }
        }
    }

    void SetBackColor(int index, Color color)
    {
        // The alphas used are 0.125 for idle, 0.25 for hovered and 0.5 for selected.
        backs[index].GetComponent<SpriteRenderer>().color = color;
    }

    public void Destroy()
    {
        // Loops over the current inventory count, so every index below it must hold an instance
        // created by Open.
        for (int i = 0; i < Settings.inventoryObjects.Count; i++)
        {
            Destroy(objScripts[i].gameObject);
            SetBackColor(i, new Color(1f, 1f, 1f, .125f));
        }
        // Reset gives a fresh, all-null array and clears both indices.
        Reset();
    }

    void Reset()
    {
        // -1 in both indices means no hover is pending and nothing is selected.
        objScripts = new ObjetoScript[slots.Length];
        overIndex = -1;
        selectedIndex = -1;
    }

    public void MouseOverEye()
    {
        // Handled in Update only while its conditions hold.
        mouseOverEye = true;
    }

    public void MouseExitEye()
    {
        // Cleared first, so an eye hover that Update has not yet handled never fires.
        mouseOverEye = false;
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.interfazDescripciones.SetActive(false);
            if (selectedIndex >= 0)
            {
                // With a selection, the panel plays Unclick and then returns to ClickObjeto;
                // without one, it goes straight to Idle.
                StartCoroutine(MouseExitEyeSub());
            }
            else
            {
                anim.Play("InventarioObjetos/Idle");
            }
        }
    }

    IEnumerator MouseExitEyeSub()
    {
        // ANIMACION
        anim.Play("InventarioObjetos/Unclick");
        // The 0.7 s wait lets Unclick play; hovering the eye again within it stops this coroutine
        // through Update's StopAllCoroutines.
        yield return new WaitForSeconds(.7f);
        anim.Play("InventarioObjetos/ClickObjeto");
    }

    //--------------------------------------------------
    // SOLTAR
    //--------------------------------------------------
    public void DropObject()
    {
        // soltar is set by SelectObject, so a drop needs an object selected first.
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing && BarraSuperiorScript.soltar)
        {
            StartCoroutine(DropObjectSub());
        }
    }

    IEnumerator DropObjectSub()
    {
        // CANDADO
        InterfacesCaminanteScript.interactionLock = true;
        // Navigation is turned off along with the lock, and both are restored only at the very end
        // of this coroutine.
        NavegacionScript.navigation = false;
        // CLICK SONIDO
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
        // PUNTERO
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // IDLE CARACOL
        Globals.SetIdle();
        // NOMBRE ID
        string id = objScripts[selectedIndex].objectName;
        // OCULTAR IDENTIFICACION
        Globals.interfazIdentificacion.SetActive(false);
        // OCULTAR OPCIONES
        StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
        // The 0.6 s wait gives the top bar's Hide time to run.
        yield return new WaitForSeconds(.6f);
        // DESPLAZAR CARACOL A UN PUNTO PERMITIDO
        if (!Globals.navegacionEscenarioActivo.IsObjectAllowed(Globals.caminante.transform.position, true))
        {
            // If the current spot does not allow objects, the nearest of objectPoints becomes the
            // target; auto-navigation walks there, and the coroutine waits until autoNavigation
            // turns false.
            NavegacionScript.objectPos = Globals.navegacionEscenarioActivo.Nearest(Globals.caminante.transform.position, Globals.navegacionEscenarioActivo.objectPoints);
            NavegacionScript.gotoObject = true;
            NavegacionScript.autoNavigation = true;
            yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        }
        // ZOOM CARACOL
        Globals.zoomScript.Zoom(1f, .4f);
        // Waits for the 0.4 s zoom to finish before the Giving animation.
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        // CARACOL: DAR OBJETO
        Globals.caminanteAnimator.Play("Giving");
        // The object appears 0.75 s into the Giving animation.
        yield return new WaitForSeconds(.75f);
        // ELIMINAR OBJETO DE INVENTARIO
        Settings.inventoryObjects.Remove(id);
        // UBICAR INSTANCIA OBJETO EN EL ESCENARIO
        Vector3 pos = Globals.caminante.transform.position;
        // A new scene instance is created at Globals.caminante's position and parented under
        // Globals.objetos.
        Transform obj = Instantiate(ObjetosScript.dictionary[id].prefab, pos, Quaternion.identity);
        obj.SetParent(Globals.objetos.transform);
        ObjetoScript objScript = obj.GetComponent<ObjetoScript>();
        // OBJETO SOBRE ESCENARIO
        objScript.escenario = Settings.scenery;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        // The instance is made ready on the scene, then its drop effect and fading-in aura are
        // shown.
        objScript.SetReadyOnScenery(true);
        objScript.objetoEscenarioScript.efectos.SetActive(true);
        objScript.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoDejarObjeto");
        objScript.objetoEscenarioScript.aura.SetActive(true);
        objScript.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
        // After 0.5 s the caminante goes idle and the aura fades out; 0.6 s later both effect
        // objects are deactivated.
        yield return new WaitForSeconds(.5f);
        // CARACOL: IDLE
        Globals.SetIdle();
        // DESACTIVAR AURA
        objScript.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        // DESACTIVAR EFECTO
        objScript.objetoEscenarioScript.efectos.SetActive(false);
        objScript.objetoEscenarioScript.aura.SetActive(false);
        // Dropping the flask in a scene whose music matches an unfilled spot runs the flask animation once
        // and marks that spot "true"; the else-if chain means at most one spot per drop.
        if ("CantimploraJade".Equals(id) && "false".Equals(Settings.sceneryObjects["CantimploraJadeRemanso"].Status) && EscenariosScript.dictionary[Settings.scenery].musica.Equals("Forestal/Remanso/Musica"))
        {
            SoundManager.PlayOneShot("event:/FX/Objetos/CantimploraJadeUsar");
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_usar_remanso");
            // The use animation plays for 2 s, then all music events stop, and after 2 more
            // seconds the flask switches to its ground animation.
            yield return new WaitForSeconds(2f);
            Globals.environmentSoundManager.StopAllMusicEvents();
            yield return new WaitForSeconds(2f);
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_suelo");
            Settings.sceneryObjects["CantimploraJadeRemanso"].SetStatus("true");
        }
        else if ("CantimploraJade".Equals(id) && "false".Equals(Settings.sceneryObjects["CantimploraJadeFronda"].Status) && EscenariosScript.dictionary[Settings.scenery].musica.Equals("Forestal/Fronda/Musica"))
        {
            SoundManager.PlayOneShot("event:/FX/Objetos/CantimploraJadeUsar");
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_usar_fronda");
            yield return new WaitForSeconds(2f);
            Globals.environmentSoundManager.StopAllMusicEvents();
            yield return new WaitForSeconds(2f);
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_suelo");
            Settings.sceneryObjects["CantimploraJadeFronda"].SetStatus("true");
        }
        else if ("CantimploraJade".Equals(id) && "false".Equals(Settings.sceneryObjects["CantimploraJadeIncuria"].Status) && EscenariosScript.dictionary[Settings.scenery].musica.Equals("Rocosa/Incuria/Musica"))
        {
            SoundManager.PlayOneShot("event:/FX/Objetos/CantimploraJadeUsar");
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_usar_incuria");
            yield return new WaitForSeconds(2f);
            Globals.environmentSoundManager.StopAllMusicEvents();
            yield return new WaitForSeconds(2f);
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_suelo");
            Settings.sceneryObjects["CantimploraJadeIncuria"].SetStatus("true");
        }
        else if ("CantimploraJade".Equals(id) && "false".Equals(Settings.sceneryObjects["CantimploraJadeRefugio"].Status) && EscenariosScript.dictionary[Settings.scenery].musica.Equals("Marana/Musica"))
        {
            SoundManager.PlayOneShot("event:/FX/Objetos/CantimploraJadeUsar");
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_usar_refugio");
            yield return new WaitForSeconds(2f);
            Globals.environmentSoundManager.StopAllMusicEvents();
            yield return new WaitForSeconds(2f);
            objScript.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("icantimplora_suelo");
            Settings.sceneryObjects["CantimploraJadeRefugio"].SetStatus("true");
        }
        // The lock and navigation are released only after every step, including the extra 4 s of a
        // flask sequence.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    //--------------------------------------------------
    // USAR OBJETO
    //--------------------------------------------------
    public void UseObject()
    {
        // USAR OBJETO
        if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing && BarraSuperiorScript.usarEnMi)
        {
            // usarEnMi is true only when SelectObject saw a self-usable object.
            StartCoroutine(UseObjectSub());
        }
    }

    IEnumerator UseObjectSub()
    {
        // CANDADO
        InterfacesCaminanteScript.interactionLock = true;
        // Takes the same lock and disables navigation, like the drop sequence.
        NavegacionScript.navigation = false;
        // CLICK SONIDO
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
        // PUNTERO
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // IDLE CARACOL
        Globals.SetIdle();
        // NOMBRE ID
        string objectName = objScripts[selectedIndex].objectName;
        // OCULTAR IDENTIFICACION
        Globals.interfazIdentificacion.SetActive(false);
        // OCULTAR OPCIONES
        StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
        // The 0.6 s wait gives the top bar's Hide time to run, and the zoom below is awaited
        // before the effect starts.
        yield return new WaitForSeconds(.6f);
        // ZOOM CARACOL
        Globals.zoomScript.Zoom(1f, .4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        // USAR EN CARACOL
        switch (objectName)
        {
            // Each listed name starts its own coroutine on caminanteObjetos; any other name starts
            // nothing.
            case "BombaHumo":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarBombaHumo());
                break;

            case "CantimploraJade":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarCantimploraJade());
                break;

            case "CapaEterea":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarCapaEterea());
                break;

            case "Escaramurjo":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarEscaramurjo());
                break;

            case "LamparaNocturna":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarLamparaNocturna());
                break;

            case "TransistorOptimizado":
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarTransistorOptimizado());
                break;
        }
    }

    public string GetCurrentObjectText()
    {
        // Needs selectedIndex >= 0; Update checks that before calling.
        return GetObjectText(selectedIndex);
    }

    public string GetObjectText(int index)
    {
        // Loads the descriptions, works out the current description index, stores it in
        // Settings.sceneryObjects under the object's name, and returns column 0 of that row, so an
        // entry for that name must exist.
        objScripts[index].LoadDescriptions(false);
        Settings.sceneryObjects[objScripts[index].objectName].currentDescription = Globals.GetObjectCurrentDescription(objScripts[index].objectName, objScripts[index].descriptions, Settings.textRefs);
        return objScripts[index].descriptions[Settings.sceneryObjects[objScripts[index].objectName].currentDescription, 0];
    }
}
