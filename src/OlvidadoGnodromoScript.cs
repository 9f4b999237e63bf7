/*
 * Reveals a hidden scenery object. While its stored status is empty, it is shown only on the
 * astral plane and hidden otherwise. Reset restores that hidden state, or the revealed state once
 * a status exists. MakeVisible reveals it for good, marks it VISIBLE and grants achievement
 * progress. Talk rotates through three dialogue texts.
 */
using UnityEngine;
using System.Collections;

public class OlvidadoGnodromoScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica {	

	public ObjetoScript olvidado;
	public PersonajeScript dialogo;
	public GameObject sonido;

	/// <summary>
	/// Static, so every instance shares this dialogue position.
	/// </summary>
	static int contDial1 = 0;
	readonly string[] dialogo1 = {"text:/DOLVGNO1A", "text:/DOLVGNO1B", "text:/DOLVGNO1C"};

	/// <summary>
	/// Last seen astral-plane flag, so Update fades only when the flag changes.
	/// </summary>
	bool astral;

	public void RegisterStatus()
	{
		// Registers only once; a null status is stored as empty, meaning not yet revealed.
		if (!Settings.sceneryObjects.ContainsKey(olvidado.objectName))
			Settings.sceneryObjects.Add(olvidado.objectName, 
										new ObjetoEstado(olvidado.status ?? "", false));
	}
	
	public void Reset() {
		RegisterStatus();
		olvidado.RegisterStatus();
		if (sonido != null)
			sonido.SetActive(false);
		if (Settings.sceneryObjects[olvidado.objectName].Status.Equals("")) {
			if (sonido != null)
				sonido.SetActive(true);
			olvidado.SetInteractiveAndVisibleOnScenery(false);
			olvidado.objetoMeditacionScript.SetTipoEsencia("custom");
		} 
		else {			
			olvidado.SetInteractiveAndVisibleOnScenery(true);
			olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");			
		}
	}	

	void Update() {
		if (Settings.sceneryObjects[olvidado.objectName].Status.Equals("")) {
			if (astral&&!CaminanteObjetosScript.planoAstral) {
				astral = false;
				olvidado.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
				olvidado.SetInteractiveAndVisibleOnScenery(false);
				return;
			}
			if (!astral&&CaminanteObjetosScript.planoAstral) {
				astral = true;
				olvidado.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
				olvidado.SetInteractiveAndVisibleOnScenery(true);
			}	
		}
	}	

	public void MakeVisible() {
		if (sonido != null)
			sonido.SetActive(false);
		StartCoroutine(MakeVisibleSub());	
	}
	IEnumerator MakeVisibleSub() {				
		Globals.punteroScript.SetPuntero("Puntero-espera");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);
		olvidado.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
		olvidado.SetInteractiveAndVisibleOnScenery(true);
		olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");
		
		// A non-empty status stops the astral toggling in Update and makes Reset restore the
		// revealed state.
		Settings.sceneryObjects[olvidado.objectName].SetStatus("VISIBLE", true, true);
		Settings.sceneryObjects["ContencionOlvidado"].SetStatus("VISIBLE", true, true);
		// Achievement progress and unlocking wait until the meditation object deactivates.
		yield return new WaitWhile(() => {return olvidado.objetoMeditacion.activeSelf;});
		AchievementsManager.AddProgress("LOGRO_OLVIDADOS", "OlvidadoGnodromo");
		InterfacesCaminanteScript.interactionLock = false;
	}	

	public void Talk() {
		Globals.SetIdleRight();
		Settings.characters["OlvidadoGnodromo"].textId = dialogo1[contDial1];
		// Wraps the index, giving 0, 1, 2, 0 for three texts.
		contDial1 = (contDial1+1)%(dialogo1.Length);
		dialogo.Execute();
	}

	public bool IsEssenceActive()
	{
		return false;
	}
}
