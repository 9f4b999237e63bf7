/*
 * Drives the monolito, the dimensional door and the ovillo in one scenery, keeping their progress
 * as statuses in Settings.sceneryObjects. Using OvilloDorado on the monolito opens the door and
 * removes the item from the inventory. Using the door fades the walker out, resets this scenery
 * and moves to Marana/Entreplanta. Regresar plays the way back: the ovillo rolls out and gets the
 * status SELLO, and the door closes with an empty status. CogerOvillo marks the ovillo RECOGIDO,
 * and Reset rebuilds every visual from these statuses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonolitoAntanoRemanso : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript monolito;
    public ObjetoScript puertaDimensional;
    public ObjetoScript ovillo;
    public Transform posicionMarana;
    public SelloMaranaScript selloMaranaScript;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(monolito.objectName))
        {
            // Unlike LosaOrnamentalScript, the default status here is always empty, whatever the
            // object's own status field holds.
            Settings.sceneryObjects.Add(monolito.objectName, new ObjetoEstado("", monolito.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(puertaDimensional.objectName))
        {
            Settings.sceneryObjects.Add(puertaDimensional.objectName, new ObjetoEstado("", puertaDimensional.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(ovillo.objectName))
        {
            Settings.sceneryObjects.Add(ovillo.objectName, new ObjetoEstado("", ovillo.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        monolito.RegisterStatus();
        puertaDimensional.RegisterStatus();

        ovillo.SetInteractiveAndVisibleOnScenery(false);
        if ("ABIERTO".Equals(Settings.sceneryObjects[puertaDimensional.objectName].Status))
        {
            monolito.objetoEscenarioScript.SetUsableWithObject(null);
            puertaDimensional.SetInteractiveAndVisibleOnScenery(true);
            puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbierta");
        }
        else
        {
            monolito.objetoEscenarioScript.SetUsableWithObject("OvilloDorado");
            puertaDimensional.SetInteractiveAndVisibleOnScenery(false);
            puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrada");
        }

        // This check runs after the door branch, so SELLO overrides the OvilloDorado usable set
        // there. For example, an empty door status with the ovillo at SELLO leaves the monolito
        // usable with nothing and shows the ovillo at MovingScript.from. Any other ovillo status
        // leaves it hidden.
        if ("SELLO".Equals(Settings.sceneryObjects[ovillo.objectName].Status))
        {
            monolito.objetoEscenarioScript.SetUsableWithObject(null);
            ovillo.objetoEscenario.transform.localPosition = ovillo.objetoEscenario.GetComponent<MovingScript>().from;
            ovillo.SetInteractiveAndVisibleOnScenery(true);
        }
    }

    public void UsarOvillo()
    {
        StartCoroutine(UsarOvilloSub());
    }

    IEnumerator UsarOvilloSub()
    {
        Globals.SetIdleUp();
        
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(1.5f);
        // The ovillo is placed at MovingScript.from before it is shown, so its later roll starts
        // from that point.
        ovillo.objetoEscenario.transform.localPosition = ovillo.objetoEscenario.GetComponent<MovingScript>().from;
        ovillo.SetVisibleOnScenery(true);
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovillo.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();
        SoundManager.PlayOneShot("event:/FX/Objetos/OvilloDorado/MadejaDeshaciendose", true);
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_abrirPuerta");
        yield return new WaitForSeconds(0.8f);
        // The door becomes interactive when its opening animation starts, but its ABIERTO status
        // is saved only at the end.
        puertaDimensional.SetInteractiveAndVisibleOnScenery(true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        yield return new WaitForSeconds(3.0f);
        // While it rolls away, the ovillo is drawn above renderers at order 0; the order returns
        // to 0 after it is hidden.
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAtras");
        ovillo.objetoEscenario.GetComponent<MovingScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        ovillo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        ovillo.objetoEscenario.GetComponent<MovingScript>().enabled = false;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovillo.SetVisibleOnScenery(false);
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
        // EN_TRANSITO is not checked by Reset, so after a Reset the ovillo stays hidden while the
        // door shows open.
        Settings.sceneryObjects[ovillo.objectName].SetStatus("EN_TRANSITO", true, true);
        Settings.inventoryObjects.Remove("OvilloDorado");
        monolito.objetoEscenarioScript.SetUsableWithObject(null);
        Settings.sceneryObjects[puertaDimensional.objectName].SetStatus("ABIERTO", true, true);
        
        monolito.objetoEscenarioScript.doing = false;
        monolito.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarPortal()
    {
        StartCoroutine(UsarPortalSub());
    }

    IEnumerator UsarPortalSub()
    {
        // While its sprite fades out, the walker is drawn above the door and pushed upward with
        // position checks skipped. All these flags are cleared again after 0.6 s.
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
        // This stays true through the scenery change and is cleared only at the end of
        // RegresarSub.
        Globals.teletransporteEscenario = true;
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceUp = true;
        yield return new WaitForSeconds(0.3f);
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        NavegacionScript.forceUp = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
        Globals.SetIdle();
        
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetInteractiveAndVisibleOnScenery(false);

        yield return new WaitForSeconds(1.0f);
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // This scenery is reset before Settings.scenery changes, so Reset uses the old key and
        // Init uses Marana/Entreplanta. Swapping the lines would reset the new scenery instead.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = posicionMarana.position;
        Settings.scenery = "Marana/Entreplanta";
        EscenariosScript.dictionary[Settings.scenery].Init();
        selloMaranaScript.AbrirPortal("TransporteMaranaRemanso");

        // Only the door's flags are reset here; the interaction lock and navigation are released
        // at the end of RegresarSub.
        puertaDimensional.objetoEscenarioScript.doing = false;
        puertaDimensional.objetoEscenarioScript.ready = true;
    }

    public void Regresar()
    {
        StartCoroutine(RegresarSub());
    }

    IEnumerator RegresarSub()
    {
        // Expects filtroNegro to be active, as UsarPortalSub leaves it. The door is hidden before
        // the black filter fades out.
        puertaDimensional.SetVisibleOnScenery(false);
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        // Restores ambient sound and music from the current Settings.scenery entry after
        // UsarPortalSub stopped them all.
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(1.0f);
        puertaDimensional.SetVisibleOnScenery(true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        yield return new WaitForSeconds(3.0f);

        MovingScript mov = ovillo.objetoEscenario.GetComponent<MovingScript>();
        Vector2 from = mov.from;
        Vector2 to = mov.to;
        ovillo.objetoEscenario.transform.localPosition = to;
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
        ovillo.SetInteractiveAndVisibleOnScenery(true);
        ovillo.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAdelante");
        // from and to are swapped while MovingScript runs and restored once it is disabled, so
        // Reset and UsarOvilloSub still find the resting point in from. The ovillo is first placed
        // at the original to.
        mov.from = to;
        mov.to = from;
        mov.enabled = true;
        yield return new WaitForSeconds(1.0f);
        mov.enabled = false;
        mov.from = from;
        mov.to = to;
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        monolito.objetoEscenarioScript.SetUsableWithObject(null);
        // SELLO is the status Reset checks to show the ovillo and make the monolito accept
        // nothing.
        Settings.sceneryObjects[ovillo.objectName].SetStatus("SELLO", true, true);

        // Mirrors the exit in UsarPortalSub: the walker fades in while pushed downward, and the
        // same flags are cleared after 1.3 s.
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceDown = true;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.3f);
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
        NavegacionScript.forceDown = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetInteractiveAndVisibleOnScenery(false);
        
        // An empty door status makes the next Reset show the door closed. Unless the ovillo is
        // SELLO, the monolito also accepts OvilloDorado again.
        Settings.sceneryObjects[puertaDimensional.objectName].SetStatus("", true, true);
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void CogerOvillo()
    {
        // With a full inventory nothing changes. For example, with inventoryMax 6 and 6 items, 6 <
        // 6 is false, so the status and usable object stay as they are.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects[ovillo.objectName].SetStatus("RECOGIDO", true, true);
            monolito.objetoEscenarioScript.SetUsableWithObject("OvilloDorado");
        }
    }
}
