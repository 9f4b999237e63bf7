/*
 * Keeps a cabinet and the objects inside it in Settings.sceneryObjects and applies that saved
 * state to the scene. Three keys track it: whether it is closed or open, whether the spirit
 * dialogue has played, and whether the huella has been revealed. Reset reads them to set
 * visibility, the "usar" action, the astral flag and the essence type. AbrirAstral moves the
 * cabinet from closed to open. MakeVisible reveals the huella, and Abrir plays the attempt
 * animation and the first-time dialogue. Every coroutine here ends by releasing the interaction
 * lock.
 */
using System.Collections;
using UnityEngine;

public class ArmarioMortuorioScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
	public ObjetoScript armario;

	public ObjetoEscenarioScript armarioAstral;

	public ObjetoMeditacionScript armarioAstralMed;

	public MeshRenderer huella;

	public ObjetoScript[] objetosArmario;

	/// <summary>
	/// Only missing keys are added, so calling this again, as Reset does, leaves saved progress
	/// untouched. The dialogue key is created with the ignore flag true; the other two are created
	/// with it false.
	/// </summary>
	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("ArmarioMortuorio"))
		{
			Settings.sceneryObjects.Add("ArmarioMortuorio", new ObjetoEstado("CERRADO", newIgnoreMementoMori: false));
		}
		if (!Settings.sceneryObjects.ContainsKey("ArmarioMortuorioSonador"))
		{
			Settings.sceneryObjects.Add("ArmarioMortuorioSonador", new ObjetoEstado("INICIO", newIgnoreMementoMori: true));
		}
		if (!Settings.sceneryObjects.ContainsKey("ArmarioMortuorioHuella"))
		{
			Settings.sceneryObjects.Add("ArmarioMortuorioHuella", new ObjetoEstado("", newIgnoreMementoMori: false));
		}
		ObjetoScript[] array = objetosArmario;
		foreach (ObjetoScript objetoScript in array)
		{
			if (!Settings.sceneryObjects.ContainsKey(objetoScript.objectName))
			{
				// A null status on an inner object is stored as an empty string, so the status
				// lookups in Reset compare against a non-null value.
				Settings.sceneryObjects.Add(objetoScript.objectName, new ObjetoEstado(objetoScript.status ?? "", objetoScript.ignoreMementoMori));
			}
		}
	}

	public void Reset()
	{
		// Both registrations run first, so the dictionary lookups below find their keys.
		RegisterStatus();
		armario.RegisterStatus();
		// Only "CERRADO" and "ABIERTO" are handled; any other status leaves the scene objects as
		// they were.
		if (Settings.sceneryObjects["ArmarioMortuorio"].Status.Equals("CERRADO"))
		{
			armario.objetoEscenarioScript.AddAction("usar");
			// While the cabinet is closed, it is hidden but still interactive through "usar", and
			// its astral counterpart is flagged astral.
			armario.SetVisibleOnScenery(visible: false);
			armario.SetInteractiveOnScenery(interactive: true);
			armarioAstral.objetoAstral = true;
			// The essence type records whether the huella was already revealed: "abierta" after
			// MakeVisible has run, "custom" before.
			if (Settings.sceneryObjects["ArmarioMortuorioHuella"].Status.Equals("VISIBLE"))
			{
				armarioAstralMed.SetTipoEsencia("abierta");
				huella.enabled = true;
			}
			else
			{
				armarioAstralMed.SetTipoEsencia("custom");
				huella.enabled = false;
			}
			ObjetoScript[] array = objetosArmario;
			foreach (ObjetoScript objetoScript in array)
			{
				objetoScript.SetInteractiveAndVisibleOnScenery(newInteractive: false);
			}
		}
		else if (Settings.sceneryObjects["ArmarioMortuorio"].Status.Equals("ABIERTO"))
		{
			armario.objetoEscenarioScript.RemoveAction("usar");
			armario.SetVisibleOnScenery(visible: true);
			armario.SetInteractiveOnScenery(interactive: false);
			armarioAstral.objetoAstral = false;
			armarioAstralMed.SetTipoEsencia("abierta");
			huella.enabled = false;
			ObjetoScript[] array2 = objetosArmario;
			foreach (ObjetoScript objetoScript2 in array2)
			{
				// Items marked "RECOGIDO" are set non-interactive when the scene is rebuilt, so
				// picked-up items are not offered again; the rest become interactive.
				if ("RECOGIDO".Equals(Settings.sceneryObjects[objetoScript2.objectName].Status))
				{
					objetoScript2.SetInteractiveAndVisibleOnScenery(newInteractive: false);
				}
				else
				{
					objetoScript2.SetInteractiveAndVisibleOnScenery(newInteractive: true);
				}
			}
		}
	}

	public void Abrir()
	{
		StartCoroutine(AbrirSub());
	}

	private IEnumerator AbrirSub()
	{
		Globals.SetIdleLeft();
		yield return new WaitForSeconds(0.3f);
		Globals.caminanteAnimator.Play("Taking/Error");
		yield return new WaitForSeconds(1.6f);
		Globals.SetIdle();
		// The spirit dialogue runs only on the first attempt. The status is switched and autosaved
		// before the dialogue starts, so it is not replayed later.
		if (Settings.sceneryObjects["ArmarioMortuorioSonador"].Status.Equals("INICIO"))
		{
			Settings.sceneryObjects["ArmarioMortuorioSonador"].SetStatus("INICIADO", newStatus: true, autosave: true);
			Globals.caminanteScript.sonadorNino.SetActive(value: true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(0.5f);
			Globals.caminanteAnimator.Play("Look/Down/Front");
			yield return new WaitForSeconds(0.5f);
			PersonajeScript component = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			// The text id is set before Execute, which selects what the character says.
			Settings.characters["SonadorNino"].textId = "text:/DSONCARR2";
			component.Execute();
			// Waits for the dialogue interface to close before the spirit fades out.
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
			yield return new WaitForSeconds(1f);
			Globals.caminanteScript.sonadorNino.SetActive(value: false);
		}
		// Both paths reach these releases, whether or not the dialogue ran.
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		armario.objetoEscenarioScript.doing = false;
		armario.objetoEscenarioScript.ready = true;
	}

	public void AbrirAstral()
	{
		StartCoroutine(AbrirAstralSub());
	}

	private IEnumerator AbrirAstralSub()
	{
		Globals.SetIdleUp();
		yield return new WaitForSeconds(0.5f);
		huella.enabled = false;
		armarioAstral.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto");
		yield return new WaitForSeconds(0.6f);
		// The fade-out is applied immediately before the cabinet is shown, so the fade-in that
		// follows starts from a faded sprite.
		armario.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
		armario.SetVisibleOnScenery(visible: true);
		armario.SetInteractiveOnScenery(interactive: false);
		armario.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/AbrirArmario");
		ObjetoScript[] array = objetosArmario;
		foreach (ObjetoScript objetoScript in array)
		{
			objetoScript.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
			objetoScript.SetInteractiveAndVisibleOnScenery(newInteractive: true);
			objetoScript.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		}
		yield return new WaitForSeconds(0.6f);
		// The open state is saved only after the fades have had 0.6 s. The action, astral flag and
		// essence type then match what Reset applies for "ABIERTO".
		Settings.sceneryObjects["ArmarioMortuorio"].SetStatus("ABIERTO", newStatus: true, autosave: true);
		armario.objetoEscenarioScript.RemoveAction("usar");
		armarioAstral.objetoAstral = false;
		armarioAstralMed.SetTipoEsencia("abierta");
		Settings.SaveAchievement("LOGRO_ARMARIO_CARROMATO");
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		// This path clears the astral object's doing and ready flags, whereas Abrir clears the
		// cabinet's own.
		armarioAstral.doing = false;
		armarioAstral.ready = true;
	}

	public void MakeVisible()
	{
		StartCoroutine(MakeVisibleSub());
	}

	private IEnumerator MakeVisibleSub()
	{
		// The waiting pointer stays up until the meditation object deactivates.
		Globals.punteroScript.SetPuntero("Puntero-espera");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto");
		armarioAstralMed.SetTipoEsencia("abierta");
		huella.enabled = true;
		Settings.sceneryObjects["ArmarioMortuorioHuella"].SetStatus("VISIBLE", newStatus: true, autosave: true);
		// The interaction lock is released only after the meditation object's GameObject becomes
		// inactive; navigation is not restored here.
		yield return new WaitWhile(() => armarioAstralMed.gameObject.activeSelf);
		InterfacesCaminanteScript.interactionLock = false;
	}

	/// <summary>
	/// Returns false unconditionally.
	/// </summary>
	public bool IsEssenceActive()
	{
		return false;
	}
}
