/*
 * Shows the reflected door only when the scenery is "Desertica/Oasis/MinisterioRiot" and
 * "PuertaAlzadaOasis" has a status that is not empty. Showing it turns on its visibility, all of
 * its BoxCollider2D components and the salida renderer; hiding it turns all of them off. OnEnable
 * sets this state either way, and Update changes it only when the condition flips, tracked by
 * active. Interact plays a scene that swaps the raised-door sprites for the reflected ones, moves
 * the walker down, closes the reflected door while the walker meditates, fades back, and finally
 * sets "PuertaAlzadaOasis" to "CERRADA".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuertaReflejaScript : MonoBehaviour, IEventoSonido
{
	public ObjetoScript puertaReflejaScript;
	public GameObject spriteAlzada;
	public GameObject spriteRefleja;
	public GameObject puertaAlzada;
	public GameObject puertaRefleja;
    public MeshRenderer salida;
	public TransicionEscenario transicionOrd;
	public TransicionEscenario transicionRiot;
	public string soundClose;

	/// <summary>
	/// True while the door is shown, so that Update changes visibility and colliders only on a
	/// change of state and not on every frame.
	/// </summary>
	private bool active;

    private void OnEnable()
    {
		puertaReflejaScript.RegisterStatus();
        // Because && stops early, the "PuertaAlzadaOasis" entry is looked up only when the scenery
        // name matches.
        if (Settings.scenery.Equals("Desertica/Oasis/MinisterioRiot") && !"".Equals(Settings.sceneryObjects["PuertaAlzadaOasis"].Status))
        {
			active = true;
			puertaReflejaScript.objetoEscenarioScript.SetVisibleOnScenery(true);
            // Every BoxCollider2D on the object is switched together with its visibility.
            foreach (BoxCollider2D item in puertaReflejaScript.objetoEscenario.GetComponents<BoxCollider2D>())
            {
                item.enabled = true;
            }
			salida.enabled = true;
		}
        else
        {
			active = false;
			puertaReflejaScript.objetoEscenarioScript.SetVisibleOnScenery(false);
			foreach (BoxCollider2D item in puertaReflejaScript.objetoEscenario.GetComponents<BoxCollider2D>())
			{
				item.enabled = false;
			}
			salida.enabled = false;
		}
    }

    private void Update()
    {
        if (!active)
        {
            if (Settings.scenery.Equals("Desertica/Oasis/MinisterioRiot") && !"".Equals(Settings.sceneryObjects["PuertaAlzadaOasis"].Status))
            {
                active = true;
                puertaReflejaScript.objetoEscenarioScript.SetVisibleOnScenery(true);
                foreach (BoxCollider2D item in puertaReflejaScript.objetoEscenario.GetComponents<BoxCollider2D>())
                {
                    item.enabled = true;
                }
                salida.enabled = true;
            }
        }
        else
        {
            // Leaves the shown state if the scenery changes or the status goes back to empty;
            // thanks to ||, the entry is read only when the scenery still matches.
            if (!Settings.scenery.Equals("Desertica/Oasis/MinisterioRiot") || "".Equals(Settings.sceneryObjects["PuertaAlzadaOasis"].Status))
            {
                active = false;
                puertaReflejaScript.objetoEscenarioScript.SetVisibleOnScenery(false);
                foreach (BoxCollider2D item in puertaReflejaScript.objetoEscenario.GetComponents<BoxCollider2D>())
                {
                    item.enabled = false;
                }
                salida.enabled = false;
            }
        }
    }

    public void Interact()
	{
		StartCoroutine(InteractSub());
	}

	private IEnumerator InteractSub()
    {
		Globals.SetIdle();
		yield return new WaitForSeconds(.5f);
		//Se muestra el espejo
		spriteRefleja.GetComponent<MeshRenderer>().enabled = true;
		puertaRefleja.GetComponent<MeshRenderer>().enabled = true;
		puertaRefleja.GetComponent<tk2dSpriteAnimator>().Play("PuertaReflejaAbierta");
		//Se oculta el ministerio
		spriteAlzada.GetComponent<MeshRenderer>().enabled = false;
		puertaAlzada.GetComponent<MeshRenderer>().enabled = false;
		//Se cambia el transistor a Ministerio Riot
		transicionOrd.enabled = false;
		transicionRiot.enabled = true;
		//Se baja sin comprobar los limites de los path
		NavegacionScript.skipPositionCheck = true;
		NavegacionScript.forcedNavigation = true;
		NavegacionScript.forceDown = true;
		yield return new WaitForSeconds(1.2f);
		NavegacionScript.forceDown = false;
		NavegacionScript.forcedNavigation = false;
		NavegacionScript.skipPositionCheck = false;
		//Se cambia el transistor a Ministerio Ord
		transicionOrd.enabled = true;
		transicionRiot.enabled = false;
		Globals.SetIdle();
		yield return new WaitForSeconds(.5f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
		Globals.caminanteAnimator.Play("SitMeditation");
		yield return new WaitForSeconds(1.6f);
		SoundManager.StartEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound);
		SoundManager.PlayOneShot(soundClose);
		puertaRefleja.GetComponent<tk2dSpriteAnimator>().Play("PuertaReflejaCerrar");
		yield return new WaitForSeconds(2f);
		// Waits until the zoom has finished before changing the sprites.
		Globals.zoomScript.Zoom(.5f, .4f);
		yield return new WaitWhile(Globals.zoomScript.IsActive);
		// The raised-door sprites are set fully faded before their renderers come back, then fade
		// in over 2 s while the reflected ones fade out.
		spriteAlzada.GetComponent<FadeOutScript>().SetInmediate();
		spriteAlzada.GetComponent<MeshRenderer>().enabled = true;
		spriteAlzada.GetComponent<FadeInScript>().duration = 2f;
		spriteAlzada.GetComponent<FadeInScript>().enabled = true;
		puertaAlzada.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaCerrada");
		puertaAlzada.GetComponent<FadeOutScript>().SetInmediate();
		puertaAlzada.GetComponent<MeshRenderer>().enabled = true;
		puertaAlzada.GetComponent<FadeInScript>().duration = 2f;
		puertaAlzada.GetComponent<FadeInScript>().enabled = true;
		spriteRefleja.GetComponent<FadeOutScript>().enabled = true;
		puertaRefleja.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(2.5f);
		// The fade-in durations go back to 0.5 s once the 2.5 s swap is over.
		spriteAlzada.GetComponent<FadeInScript>().duration = .5f;
		puertaAlzada.GetComponent<FadeInScript>().duration = .5f;
		spriteRefleja.GetComponent<MeshRenderer>().enabled = false;
		puertaRefleja.GetComponent<MeshRenderer>().enabled = false;
		Globals.zoomScript.Zoom(1f, .4f);
		yield return new WaitWhile(Globals.zoomScript.IsActive);
		SoundManager.StopEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound);
		Globals.caminanteAnimator.Play("UpFromMeditation");
		yield return new WaitForSeconds(.8f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
		yield return new WaitForSeconds(.8f);
		// The status stays non-empty, so this door remains shown after the scene.
		Settings.sceneryObjects["PuertaAlzadaOasis"].SetStatus("CERRADA", true, false);
		puertaReflejaScript.objetoEscenarioScript.doing = false;
		puertaReflejaScript.objetoEscenarioScript.ready = true;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

    public string[] GetEventosSonido()
    {
        // Returns only soundClose.
        return new string[] { soundClose };
    }
}
