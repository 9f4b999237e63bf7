/*
 * Moves the suelo slab aside to reveal tunel and starts the insect movers under insectos. Move
 * runs MoveSub, which stores RETIRADO for suelo and plays a telekinesis animation with a drag
 * sound. It fades suelo out and back in with the Llanura_Agujero2 sprite, shows tunel and sets
 * auto on every insect. Reset rebuilds either state from the stored suelo status and puts each
 * insect back at its first point.
 */
using UnityEngine;
using System.Collections;

public class SueloQuebradoScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript suelo;
	public ObjetoScript tunel;

    public GameObject insectos;

    public void RegisterStatus()
    {
		if (!Settings.sceneryObjects.ContainsKey(suelo.objectName))
        {
			Settings.sceneryObjects.Add(suelo.objectName, new ObjetoEstado(suelo.status ?? "", suelo.ignoreMementoMori));
        }
		// Both suelo and tunel are registered, because Reset indexes both entries through their
		// own RegisterStatus calls.
		if (!Settings.sceneryObjects.ContainsKey(tunel.objectName))
        {
			Settings.sceneryObjects.Add(tunel.objectName, new ObjetoEstado(tunel.status ?? "", tunel.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
		suelo.RegisterStatus();
		tunel.RegisterStatus();

		// Only RETIRADO counts as moved. Any other status restores the covered hole, with tunel
		// hidden and pathCollider off.
		if ("RETIRADO".Equals(Settings.sceneryObjects[suelo.objectName].Status))
        {
			suelo.SetInteractiveOnScenery(false);
			suelo.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Agujero2");
			suelo.pathCollider.enabled = true;
			tunel.SetInteractiveAndVisibleOnScenery(true);

            // Passing true includes inactive children, so hidden insects are reset as well. Each
            // insect needs at least one entry in points, since points[0] is read.
            foreach (PersonajeMovimientoScript insecto in insectos.GetComponentsInChildren<PersonajeMovimientoScript>(true))
            {
                insecto.Reset();
                insecto.auto = true;   
                insecto.transform.position = insecto.points[0].position;
            }
        }
        else
        {
			suelo.SetInteractiveOnScenery(true);
			suelo.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Agujero1");
			tunel.SetInteractiveAndVisibleOnScenery(false);
			suelo.pathCollider.enabled = false;

            foreach (PersonajeMovimientoScript insecto in insectos.GetComponentsInChildren<PersonajeMovimientoScript>(true))
            {
                insecto.Reset();
                insecto.auto = false;
                insecto.transform.position = insecto.points[0].position;
            }
        }
    }

    public void Move()
    {
        StartCoroutine(MoveSub());
    }

    private IEnumerator MoveSub()
    {
        Globals.SetIdleLeft();
        yield return new WaitForSeconds(0.3f);

		// The status is written after the first 0.3 s wait and before any visual change.
		Settings.sceneryObjects[suelo.objectName].SetStatus("RETIRADO", true, true);
		suelo.SetInteractiveOnScenery(false);
		suelo.pathCollider.enabled = true;
		// The walker is flipped while the RightR clip plays and flipped back before the Front
		// clip.
		Globals.FlipWanderer(true);

		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/RightR");

        yield return new WaitForSeconds(0.3f);

		tunel.SetInteractiveAndVisibleOnScenery(true);
        SoundManager.PlayOneShot("event:/FX/Escenarios/Llanura/ArrastrarLosa", true);

		// The sprite is swapped while suelo is faded out and then faded back in, 0.6 s each way.
		suelo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        // Insects start moving only once the slab has faded out. Reset keeps this, setting auto to
        // true only in the RETIRADO branch.
        foreach (PersonajeMovimientoScript insecto in insectos.GetComponentsInChildren<PersonajeMovimientoScript>(true))
        {
            insecto.auto = true;
        }

        Globals.FlipWanderer(false);
		Globals.caminanteAnimator.Play("Telekinesis/Front");
		suelo.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_Agujero2");
		suelo.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();

        // The waits total 0.3 + 0.3 + 0.6 + 0.6 = 1.8 s before interaction and navigation are
        // released.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
		suelo.objetoEscenarioScript.doing = false;
		suelo.objetoEscenarioScript.ready = true;
    }
}
