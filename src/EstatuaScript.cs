/*
 * Places an item into a statue by telekinesis, which reopens the neighbouring compartment.
 * UsarItem starts a timed coroutine that fades the item in and sets closed to false on the
 * compartment's CompartimentoEstatuaScript, so that script's Update slides it open. The coroutine
 * then removes the item from the inventory and stores estadoEstatua and estadoCompartimento, the
 * pair for which CompartimentoEstatuaScript.Reset shows the lens as placed. Reset here only
 * registers default states.
 */
using System.Collections;
using UnityEngine;

public class EstatuaScript : MonoBehaviour, IObjetoDinamico {

    public ObjetoEscenarioScript estatua;
    public FadeInScript itemIn;
    public GameObject itemSombra;
    public ObjetoScript compartimento;
	public ObjetoScript lente;

    public string estatuaNombre;
    public string compartimentoNombre;
    public string estadoEstatua;
    public string estadoCompartimento;
    public string itemNombre;
    public string referenciaTexto;

    public bool reflect;

    /// <summary>
    /// Adds each entry only when its key is missing, taking the status from the related
    /// ObjetoScript or an empty string when that status is null.
    /// </summary>
    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(estatuaNombre))
            Settings.sceneryObjects.Add(estatuaNombre, new ObjetoEstado(
				estatua.GetComponentInParent<ObjetoScript>().status?? "", false));

        if (!Settings.sceneryObjects.ContainsKey(compartimentoNombre))
            Settings.sceneryObjects.Add(compartimentoNombre, new ObjetoEstado(
				compartimento.status?? "", false));

    }

    public void Reset() {
        RegisterStatus();
    }

    public void UsarItem() {
        StartCoroutine(UsarItemSub());
    }

    IEnumerator UsarItemSub() {

        // Faces the walker toward the compartment, not the statue.
        if (Globals.caminante.transform.position.x < compartimento.transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");

        yield return new WaitForSeconds(1f);

        SoundManager.PlayOneShot("event:/FX/Objetos/ObjetoPiedra", true);
        itemIn.enabled = true;

        if (itemSombra != null) {
            // Sets the shadow's fade-in to end at the alpha that the day/night script gives at
            // that moment. The colour script is turned back on only after the fade, so the two do
            // not fight over the colour.
            itemSombra.GetComponent<FadeInScript>().maxAlpha
                = itemSombra.GetComponent<DiaNocheColorScript>().GetColor().a;
            itemSombra.GetComponent<FadeInScript>().enabled = true;
        }

        yield return new WaitForSeconds(1f);

        if (itemSombra != null)
            itemSombra.GetComponent<DiaNocheColorScript>().enabled = true;
        
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        SoundManager.PlayOneShot("event:/FX/Objetos/CompartimentoPiedra", true);
        if (reflect)
            Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Look/RightR");
        // Requires a CompartimentoEstatuaScript on the compartment's object. This starts its open
        // slide.
        compartimento.GetComponent<CompartimentoEstatuaScript>().closed = false;

        yield return new WaitForSeconds(1f);

        Globals.FlipWanderer(false);
        Settings.inventoryObjects.Remove(itemNombre);

		compartimento.SetInteractiveOnScenery(false);

        Settings.sceneryObjects[estatuaNombre]
            .SetStatus(estadoEstatua, true, true);
        Settings.sceneryObjects[compartimentoNombre]
            .SetStatus(estadoCompartimento, true, true);

        estatua.SetUsableWithObject(null);
		lente.SetInteractiveOnScenery(true);
		// Input and the statue's doing and ready flags are freed only at the end of the sequence.
		InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        estatua.doing = false;
        estatua.ready = true;
    }
}
