/*
 * Breaks the ruinas object with MartilloQuebrador. UsarMartillo runs a timed telekinesis sequence:
 * it shows the martillo object, plays its animation and sound, swaps ruinas to the destroyed
 * sprite and enables sombras. It then stores COMBINADO_CON_IMARTILLO for ruinas and
 * ESCOMBROS_DESTRUIDOS under the EspejoTirado key. Reset rebuilds the same state from the stored
 * ruinas status, including whether espejo offers the usar action.
 */
using UnityEngine;
using System.Collections;

public class RuinasEspejoScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript ruinas;
	public ObjetoScript espejo;

    public GameObject martillo;

    public GameObject sombras;

    public void RegisterStatus()
    {
		if (!Settings.sceneryObjects.ContainsKey(ruinas.objectName))
        {
			Settings.sceneryObjects.Add(ruinas.objectName, new ObjetoEstado(ruinas.status ?? "", true));
        }
        // UsarMartilloSub writes to the EspejoTirado key directly, so it is registered here to
        // make sure the dictionary indexer finds it.
        if (!Settings.sceneryObjects.ContainsKey("EspejoTirado"))
        {
            Settings.sceneryObjects.Add("EspejoTirado", new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
		ruinas.RegisterStatus();
		espejo.RegisterStatus();

		// Any other status gives the intact ruins: still usable with MartilloQuebrador,
		// pathCollider on, sombras hidden and usar removed from espejo.
		if ("COMBINADO_CON_IMARTILLO".Equals(Settings.sceneryObjects[ruinas.objectName].Status))
        {
			ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Ruinas_Espejo_Destruidas");
			ruinas.objetoEscenarioScript.SetUsableWithObject(null);
			ruinas.pathCollider.enabled = false;
            sombras.SetActive(true);
			espejo.objetoEscenarioScript.AddAction("usar");
        }
        else
        {
			ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Ruinas_Espejo");
			ruinas.objetoEscenarioScript.SetUsableWithObject("MartilloQuebrador");
			ruinas.pathCollider.enabled = true;
            sombras.SetActive(false);
			espejo.objetoEscenarioScript.RemoveAction("usar");
        }
    }

    public void UsarMartillo()
    {
        StartCoroutine(UsarMartilloSub());
    }

    private IEnumerator UsarMartilloSub()
    {
        Globals.SetIdleUp();

        yield return new WaitForSeconds(.3f);

		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(.5f);

        // Frame 0 is set before activation, so every use starts the hammer animation from the
        // beginning.
        martillo.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
        martillo.SetActive(true);
        martillo.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(.6f);

        martillo.GetComponent<tk2dSpriteAnimator>().Play("imartillo_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/MartilloQuebrador/RomperPiedra", true);
        yield return new WaitForSeconds(.86f);

        // The waits add up to 0.3 + 0.5 + 0.6 + 0.86 + 2 = 4.26 s before the statuses are saved.
        Globals.SetIdleUp();

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

		ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Ruinas_Espejo_Destruidas");
        sombras.SetActive(true);
        yield return new WaitForSeconds(2);

        // The fade-out is applied at once before deactivation, so the hammer is not left visible
        // for the next use.
        martillo.GetComponent<FadeOutScript>().SetInmediate();
        martillo.SetActive(false);

        Globals.SetIdle();

		// Statuses are saved only after the visuals. Reset with these values produces the same
		// sprite, collider, sombras and usar action that the following lines set.
		Settings.sceneryObjects[ruinas.objectName].SetStatus("COMBINADO_CON_IMARTILLO", true, true);
        Settings.sceneryObjects["EspejoTirado"].SetStatus("ESCOMBROS_DESTRUIDOS", true, true);

		ruinas.objetoEscenarioScript.SetUsableWithObject(null);
		ruinas.pathCollider.enabled = false;
		espejo.objetoEscenarioScript.AddAction("usar");

        // Releases the locks so the player can act again, and clears doing while setting ready on
        // the ruins' scenery script.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
		ruinas.objetoEscenarioScript.doing = false;
		ruinas.objetoEscenarioScript.ready = true;
    }
}
