/*
 * Turns a wall into a doorway with the chalk item. UsarTizaSub plays the chalk animation and
 * sounds, swaps in the door sprite and fades the wall object. It then saves COMBINADO_CON_ITIZA
 * and turns off both path colliders and the door background. Reset applies the same two end states
 * directly from the stored status.
 */
using System.Collections;
using UnityEngine;

public class ParedImpolutaScript : MonoBehaviour, IObjetoDinamico {

    public ObjetoScript pared;

    public tk2dSprite spritePuerta;
    public MeshRenderer fondoPuerta;
    public BoxCollider2D pathCollider1;
    public BoxCollider2D pathCollider2;

    /// <summary>
    /// An empty status means the wall has not been marked yet.
    /// </summary>
    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(pared.objectName)) {
            Settings.sceneryObjects.Add(pared.objectName, new ObjetoEstado("", false));
        }
    }

    public void Reset() {

        RegisterStatus();
        pared.RegisterStatus();

        // Unmarked: wall sprite, accepts the chalk, and both path colliders are on. Marked: door
        // sprite, not interactive, colliders off. Any other status changes nothing.
        if (Settings.sceneryObjects[pared.objectName].Status.Equals("")) {
            pared.objetoEscenarioScript.SetUsableWithObject("TizaOnirica");
            spritePuerta.SetSprite("ExteriorParedPuertaTiza");
            pared.SetInteractiveOnScenery(true);
            pathCollider1.enabled = true;
            pathCollider2.enabled = true;
            fondoPuerta.enabled = true;
        } else if (Settings.sceneryObjects[pared.objectName].Status.Equals("COMBINADO_CON_ITIZA")) {
            pared.objetoEscenarioScript.SetUsableWithObject(null);
            spritePuerta.SetSprite("ExteriorPuertaTiza");
            pared.SetInteractiveOnScenery(false);
            pathCollider1.enabled = false;
            pathCollider2.enabled = false;
            fondoPuerta.enabled = false;
        }
    }

    public void UsarTiza() {
        StartCoroutine(UsarTizaSub());
    }

    /// <summary>
    /// Chalk sequence: animation, three stroke sounds 0.5 s apart, then after 2 s the telekinesis
    /// sound fades.
    /// </summary>
    IEnumerator UsarTizaSub() {

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(0.5f);

        pared.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("itiza_usar_puerta");

        yield return new WaitForSeconds(1f);

        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);

        yield return new WaitForSeconds(2f);

        // apagar telequinesis
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        // The door sprite is set while the wall object starts fading out. 0.6 s later the object
        // switches to its Transparent clip and its FadeInScript is reset at once.
        spritePuerta.SetSprite("ExteriorPuertaTiza");
        pared.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        pared.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Transparent");
        pared.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        Globals.SetIdle();

        // The status is saved before the scene state is applied, and the state matches the marked
        // branch of Reset.
        Settings.sceneryObjects[pared.objectName].SetStatus("COMBINADO_CON_ITIZA", true, true);

        pared.objetoEscenarioScript.SetUsableWithObject(null);
        pared.SetInteractiveOnScenery(false);
        pathCollider1.enabled = false;
        pathCollider2.enabled = false;
        fondoPuerta.enabled = false;

        // Releases the locks held during the sequence so the walker can move and interact again.
        pared.objetoEscenarioScript.doing = false;
        pared.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

}
