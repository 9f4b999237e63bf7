/*
 * Runs a planter puzzle in three stored stages. The stages are an empty status,
 * COMBINADO_CON_ISEMILLA after the seed is used, and COMBINADO_CON_IFRASCO after the flask is
 * used. UsarObjeto picks the seed or flask coroutine from the status. Each coroutine animates,
 * saves the next status, removes the item from the inventory and releases the locks. Reset
 * rebuilds the same visuals and collider without animation. Once the plant has grown, UsarPlanta
 * walks the walker to posicionFinal and sets the static active flag. A later OnEnable that finds
 * the flag set walks them back.
 */
using System.Collections;
using UnityEngine;

public class JardineraFaroScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica {

    public ObjetoScript jardinera;

    public Transform posicionFinal;
    public GameObject semillaLuz;
    public GameObject frasco;
    public GameObject brotes;
    public GameObject[] planta;
    public GameObject[] sombra;

    /// <summary>
    /// Static, so it survives a disable and re-enable of this component. UsarPlanta sets it, the
    /// next OnEnable that finds it set starts Regresar, and Regresar clears it at the end.
    /// </summary>
    public static bool active = false;

    /// <summary>
    /// Adds an entry with an empty status only when the name is missing, so calling it again keeps
    /// progress already stored.
    /// </summary>
    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(jardinera.objectName)) {
            Settings.sceneryObjects.Add(jardinera.objectName, new ObjetoEstado("", false));
        }
    }

    public void Reset() {

        // Both entries are registered first because every branch below reads the stored status
        // through the indexer.
        RegisterStatus();
        jardinera.RegisterStatus();

        // Rebuilds the visuals from the stored status with no animation. A status other than the
        // three handled here leaves everything as it is.
        if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("")) {

            jardinera.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");
            jardinera.objetoEscenarioScript.RemoveAction("usar");
            brotes.GetComponent<FadeOutScript>().SetInmediate();
            // Indexes sombra with planta's length, so sombra needs at least as many entries as
            // planta. Index 2 is used below as the grown plant, so both arrays need at least three
            // entries.
            for (int j = 0; j < planta.Length; ++j) {
                planta[j].GetComponent<FadeOutScript>().SetInmediate();
                sombra[j].GetComponent<FadeOutScript>().SetInmediate();
            }
            planta[2].GetComponent<MeshRenderer>().enabled = false;
            sombra[2].GetComponent<MeshRenderer>().enabled = false;
            // Short collider over the planter. The grown state uses a taller box whose bottom edge
            // is at the same y = -0.215 (0 - 0.43/2 here, 0.4 - 1.23/2 there).
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0f);
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(1.42f, 0.43f);

        } else if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("COMBINADO_CON_ISEMILLA")) {

            jardinera.objetoEscenarioScript.SetUsableWithObject("FrascoAguaEncantada");
            jardinera.objetoEscenarioScript.RemoveAction("usar");
            brotes.GetComponent<FadeInScript>().SetInmediate();
            for (int j = 0; j < planta.Length; ++j) {
                planta[j].GetComponent<FadeOutScript>().SetInmediate();
                sombra[j].GetComponent<FadeOutScript>().SetInmediate();
            }
            planta[2].GetComponent<MeshRenderer>().enabled = false;
            sombra[2].GetComponent<MeshRenderer>().enabled = false;
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0f);
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(1.42f, 0.43f);

        } else if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("COMBINADO_CON_IFRASCO")) {

            jardinera.objetoEscenarioScript.SetUsableWithObject(null);
            jardinera.objetoEscenarioScript.AddAction("usar");
            brotes.GetComponent<FadeOutScript>().SetInmediate();
            // Stops one short of the end so the last entry is not hidden. With three entries that
            // last entry is index 2, which is then enabled and faded in.
            for (int j = 0; j < planta.Length-1; ++j) {
                planta[j].GetComponent<FadeOutScript>().SetInmediate();
                sombra[j].GetComponent<FadeOutScript>().SetInmediate();
            }
            planta[2].GetComponent<MeshRenderer>().enabled = true;
            sombra[2].GetComponent<MeshRenderer>().enabled = true;
            planta[2].GetComponent<FadeInScript>().SetInmediate();
            sombra[2].GetComponent<FadeInScript>().SetInmediate();
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.4f);
            jardinera.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(1.42f, 1.23f);
        }
    }

    /// <summary>
    /// Runs when the component is re-enabled after UsarPlanta has sent the walker to posicionFinal,
    /// so that they are brought back.
    /// </summary>
    void OnEnable() {

        if (active) {
            StartCoroutine(Regresar());
        }
    }

    /// <summary>
    /// On any disable, including one in the middle of a coroutine, the path collider is restored
    /// and the interaction is marked finished.
    /// </summary>
    void OnDisable() {

        jardinera.pathCollider.enabled = true;
        jardinera.objetoEscenarioScript.doing = false;
        jardinera.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Dispatches on the stored status: the seed step comes first, then the flask step. In the
    /// grown status nothing happens here.
    /// </summary>
    public void UsarObjeto() {

        if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("")) {
            StartCoroutine(UsarSemillaSub());
        } else if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("COMBINADO_CON_ISEMILLA")) {
            StartCoroutine(UsarFrascoSub());
        }
    }

    /// <summary>
    /// Seed sequence: face up, start telekinesis, replay the seed animation from frame 0, then fade
    /// in the sprouts. The status is saved and the seed removed from the inventory only after the
    /// animations, and then the planter is set to accept the flask.
    /// </summary>
    IEnumerator UsarSemillaSub() {

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(0.5f);

        semillaLuz.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
        semillaLuz.SetActive(true);

        yield return new WaitForSeconds(0.6f);

        SoundManager.PlayOneShot("event:/FX/Objetos/SemillaLuz", true);
        semillaLuz.GetComponent<tk2dSpriteAnimator>().Play();

        yield return new WaitForSeconds(1.6f);

        semillaLuz.SetActive(false);
        // apagar telequinesis
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();

        SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/RemoverTierra", true);
        brotes.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);

        Settings.sceneryObjects[jardinera.objectName].SetStatus("COMBINADO_CON_ISEMILLA", true, true);
        Settings.inventoryObjects.Remove("SemillaLuz");

        jardinera.objetoEscenarioScript.SetUsableWithObject("FrascoAguaEncantada");
        jardinera.objetoEscenarioScript.RemoveAction("usar");

        jardinera.objetoEscenarioScript.doing = false;
        jardinera.objetoEscenarioScript.ready = true;
        // Releases the interaction and navigation locks held for the length of the animation.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    /// Flask sequence as a staged crossfade. Entries 0 and 1 fade in 0.3 s apart. Then the sprouts
    /// and entry 0 fade out while entry 2 fades in, and entry 1 fades out last.
    /// </summary>
    IEnumerator UsarFrascoSub() {

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(0.5f);

        frasco.SetActive(true);
        frasco.GetComponent<tk2dSpriteAnimator>().Play("Ifrasco_usar");

        SoundManager.PlayOneShot("event:/FX/Objetos/FrascoAguaEncantadaUsar", true);

        yield return new WaitForSeconds(3f);

        frasco.SetActive(false);
        // apagar telequinesis
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.6f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/PlantaCrece", true);
        planta[0].GetComponent<FadeInScript>().enabled = true;
        sombra[0].GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        planta[1].GetComponent<FadeInScript>().enabled = true;
        sombra[1].GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);

        brotes.GetComponent<FadeOutScript>().enabled = true;
        planta[0].GetComponent<FadeOutScript>().enabled = true;
        sombra[0].GetComponent<FadeOutScript>().enabled = true;
        planta[2].GetComponent<FadeOutScript>().SetInmediate();
        sombra[2].GetComponent<FadeOutScript>().SetInmediate();
        planta[2].GetComponent<MeshRenderer>().enabled = true;
        sombra[2].GetComponent<MeshRenderer>().enabled = true;
        planta[2].GetComponent<FadeInScript>().enabled = true;
        // Caps the shadow's fade-in at the alpha that its day/night color component reports at
        // this moment.
        sombra[2].GetComponent<FadeInScript>().maxAlpha = sombra[2].GetComponent<DiaNocheColorScript>().GetColor().a;
        sombra[2].GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);

        planta[1].GetComponent<FadeOutScript>().enabled = true;
        sombra[1].GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);

        // Final status: the flask is consumed, the planter stops accepting items and gains the
        // usar action.
        Settings.sceneryObjects[jardinera.objectName].SetStatus("COMBINADO_CON_IFRASCO", true, true);
        Settings.inventoryObjects.Remove("FrascoAguaEncantada");

        jardinera.objetoEscenarioScript.SetUsableWithObject(null);
        jardinera.objetoEscenarioScript.AddAction("usar");

        // Same taller collider that Reset applies for this status.
        jardinera.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.4f);
        jardinera.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(1.42f, 1.23f);

        jardinera.objetoEscenarioScript.doing = false;
        jardinera.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    /// Sets active before the walk starts, so the return trip can be started from OnEnable.
    /// </summary>
    public void UsarPlanta() {
        active = true;
        StartCoroutine(UsarPlantaSub());
    }

    IEnumerator UsarPlantaSub() {

        Globals.SetIdleUpRight();

        yield return new WaitForSeconds(0.6f);

        // Turns the planter's path collider off so the automatic walk to posicionFinal can pass
        // through it.
        jardinera.pathCollider.enabled = false;
        NavegacionScript.objectPos = posicionFinal.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
    }

    /// <summary>
    /// Waits for the outward auto-walk and for any scene transition to end, then walks back to the
    /// planter's navigation point. After that it restores the collider and the locks and clears
    /// active.
    /// </summary>
    IEnumerator Regresar() {
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        Globals.SetIdle();
        yield return new WaitWhile(() => Globals.transicionEscenario);
        jardinera.pathCollider.enabled = false;
        NavegacionScript.objectPos = jardinera.objetoEscenarioScript.navigationPoint.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;

        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        jardinera.pathCollider.enabled = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        active = false;
    }

    /// <summary>
    /// True only in the grown status.
    /// </summary>
    public bool IsEssenceActive() {
        return Settings.sceneryObjects[jardinera.objectName].Status.Equals("COMBINADO_CON_IFRASCO");
    }

}
