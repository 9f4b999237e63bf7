/*
 * Controls a door opened with the "LlavePlata" item, storing the open state as status
 * "COMBINADO_CON_ILLAVE" in Settings.sceneryObjects. Reset shows either the open door, with a
 * different path collider and no interaction, or the closed door that accepts the item.
 * AbrirPuerta plays the key animation, swaps the sprite while it is faded out, stores the status
 * and applies the open state.
 */
using System.Collections;
using UnityEngine;

public class PuertaMiradorScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript puerta;
    public GameObject llavePlata;
    public string id;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
        {
            // The entry is created with status "" regardless of puerta.status, so a new entry
            // starts closed in Reset.
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado("", puerta.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        puerta.RegisterStatus();

        // Only this exact status string counts as open, and AbrirPuertaSub writes the same value.
        if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            // The sprite name is "Puerta" + id, with "Abierta" appended when open. The open door
            // sorts at 0 and the closed one at -2.
            puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Puerta" + id + "Abierta");
            puerta.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 0;
            // When open, the path collider becomes this object's BoxCollider2D instead of the one
            // on the door object.
            puerta.pathCollider = GetComponent<BoxCollider2D>();
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
            puerta.SetInteractiveOnScenery(false);
        }
        else
        {
            puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Puerta" + id);
            puerta.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = -2;
            puerta.pathCollider = puerta.objetoEscenario.GetComponent<BoxCollider2D>();
            puerta.objetoEscenarioScript.SetUsableWithObject("LlavePlata");
            puerta.SetInteractiveOnScenery(true);
        }
    }

    public void AbrirPuerta()
    {
        StartCoroutine(AbrirPuertaSub());
    }

    IEnumerator AbrirPuertaSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);

        llavePlata.SetActive(true);
        llavePlata.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        llavePlata.GetComponent<tk2dSpriteAnimator>().Play("Illave_usar");
        yield return new WaitForSeconds(1.7f);

        SoundManager.PlayOneShot("event:/FX/Objetos/LlavePlata", true);
        yield return new WaitForSeconds(1.6f);

        llavePlata.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        Globals.SetIdleUp();
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaAbrir", true);
        // The sprite swap falls between the fade-out and fade-in, each given 0.6 s, so the change
        // is hidden.
        puerta.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Puerta" + id + "Abierta");
        puerta.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 0;
        puerta.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        // These lines repeat Reset's open branch, so the live state matches what a later Reset
        // builds.
        Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_ILLAVE", true, true);
        puerta.pathCollider = GetComponent<BoxCollider2D>();
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        puerta.SetInteractiveOnScenery(false);
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }
}
