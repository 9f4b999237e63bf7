using System.Collections;
using UnityEngine;

/// <summary>
/// Clase donde está la lógica sobre la alcantarilla
/// en el escenario del observatorio
/// </summary>
public class AlcantarillaSubmarinoScript : MonoBehaviour, IObjetoDinamico
{
	/// <summary>
	/// Referencia a la alcantarilla
	/// </summary>
	public ObjetoScript alcantarilla;
	/// <summary>
	/// Referencia al túnel
	/// </summary>
	public ObjetoScript tunel;

	/// <summary>
	/// Este método trata de registrar los objetos del módulo, si
	/// ya están registrados continua
	/// </summary>
	public void RegisterStatus()
	{
		// Entries that already exist keep their saved status. Only missing ones are added.
		if (!Settings.sceneryObjects.ContainsKey(alcantarilla.objectName)) {
			Settings.sceneryObjects.Add(alcantarilla.objectName, new ObjetoEstado(alcantarilla.status ?? "", alcantarilla.ignoreMementoMori));
		}
		if (!Settings.sceneryObjects.ContainsKey(tunel.objectName)) {
			Settings.sceneryObjects.Add(tunel.objectName, new ObjetoEstado(tunel.status ?? "", tunel.ignoreMementoMori));
		}
	}
	/// <summary>
	/// Este método resetea los estados del módulo
	/// </summary>
	public void Reset() {
		RegisterStatus ();
		alcantarilla.RegisterStatus();
		tunel.RegisterStatus();

		// Only "RETIRADO" counts as removed. Any other status, including the empty default, puts
		// the grate back and hides the tunnel.
		if (Settings.sceneryObjects[alcantarilla.objectName].Status.Equals("RETIRADO")) {
			alcantarilla.SetInteractiveOnScenery(false);
			alcantarilla.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("AlcantarillaRetirada");
			tunel.SetInteractiveAndVisibleOnScenery(true);
		} else {
			alcantarilla.SetInteractiveOnScenery(true);
			alcantarilla.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Alcantarilla");
			tunel.SetInteractiveAndVisibleOnScenery(false);
		}
	}

	/// <summary>
	/// Inicia la cadena de eventos y acciones
	/// necesaria para retirar la alcantarilla
	/// </summary>
	public void Move() {
		StartCoroutine(MoveSub());
	}

	/// <summary>
	/// SubFunción encargada de realizar la acción de retirar
	/// la alcantarilla
	/// </summary>
	/// <returns></returns>
	private IEnumerator MoveSub() {
		// Esperamos a que el usuario termine de hacer la animación
		// de mirar
		Globals.SetIdleUp();
		yield return new WaitForSeconds(0.3f);
		
		// Marcamos la alcantarilla como retirada
		Settings.sceneryObjects[alcantarilla.objectName].SetStatus("RETIRADO", true, true);
		// Hacemos que el usuario no pueda interactuar con la alcantarilla
		alcantarilla.SetInteractiveOnScenery(false);
		// The status has already been saved as removed at this point, so Reset shows the removed
		// grate even if the rest of the sequence never runs.
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		// Iniciamos la animación de telequinesis
		Globals.caminanteAnimator.Play("Telekinesis/Back");
		yield return new WaitForSeconds(0.3f);

		// Disponemos como visible e interactuable el túnel
		tunel.SetInteractiveAndVisibleOnScenery(true);
		// Iniciamos un evento para simular el retirado de la alcantarilla
		SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/RetirarRejilla", true);
		// Ocultamos la alcantarilla
		alcantarilla.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
		// The sprite is swapped after the 0.6 s fade-out, so the grate comes back in its removed
		// form through the fade-in.
		yield return new WaitForSeconds(0.6f);

		// Ejecutamos la parte final de la animación para mostrar el
		// interior del túnel y la alcantarilla retirada
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		alcantarilla.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("AlcantarillaRetirada");
		alcantarilla.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		// Paramos el sonido que estaba constantemente
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		// Indicamos que se continuan aceptando interacciones por
		// parte del usuario
		Globals.SetIdle();
		// Input, navigation and the grate's doing flag are only released here, after about 1.8 s
		// of waits in total.
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		alcantarilla.objetoEscenarioScript.doing = false;
		alcantarilla.objetoEscenarioScript.ready = true;
	}
}
