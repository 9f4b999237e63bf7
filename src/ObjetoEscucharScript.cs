/*
 * Plays the listening action: idles the character toward the listen point, fades in the aura,
 * plays each sound for its paired duration, then fades out and marks the object as listened. It
 * records the object's formula and releases the flags and lock that ObjetoEscenarioScript set when
 * the action began.
 */
using System.Collections;
using UnityEngine;

public class ObjetoEscucharScript : MonoBehaviour, IEventoSonido
{
	public string[] sonidos;
	/// <summary>
	/// Seconds waited after the sound with the same index; it needs at least as many entries as
	/// sonidos.
	/// </summary>
	public float[] duraciones;
	/// <summary>
	/// Key into Settings.formulas; it is ignored when empty or already in Settings.forgedObjects.
	/// </summary>
	public string formula;
	public Transform listenPoint;
	
	ObjetoEscenarioScript objetoEscenarioScript;

	public string[] GetEventosSonido()
	{
		return sonidos;
	}

	void Start()
	{
		objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
	}

	public void Execute()
	{
		StartCoroutine(ExecuteSub());
	}

	IEnumerator ExecuteSub()
	{	
		if (listenPoint != null)
		{
			Globals.SetIdleAuto(listenPoint);
		}
		else
		{
			Globals.SetIdleAuto(this.transform);
		}
		
		// Mostrar aura
		objetoEscenarioScript.aura.SetActive(true);
		objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		// Mostrar efecto y reproducir sonido(s)
		objetoEscenarioScript.efectos.SetActive(true);
		objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoTercerOido");

		for (int i = 0; i < sonidos.Length; i++)
		{
			SoundManager.PlayOneShot(sonidos[i], true);
			yield return new WaitForSeconds(duraciones[i]);
		}

		// Ocultar efecto
		objetoEscenarioScript.efectos.SetActive(false);
		objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		// Ocultar aura
		objetoEscenarioScript.aura.SetActive(false);

		Settings.sceneryObjects[objetoEscenarioScript.objScript.objectName].listened = true;

		//Inserción de la información de la fórmula con la que se ha forjado el objeto			
		if (formula != null && !formula.Equals("") && !Settings.forgedObjects.Contains(formula))
		{
			ObjetoScript objScript = GetComponent<ObjetoEscenarioScript>().objScript;
			string meditationObj = string.IsNullOrEmpty(objScript.meditationObjectName) ? objScript.objectName : objScript.meditationObjectName;
			
			if (Settings.formulas.ContainsKey(formula))
			{
				// An existing key is overwritten without autosave; a new key is added and triggers
				// autosave. The value is objectName#meditation name#escenarioTextoId#scenery.
				Settings.formulas[formula] = objScript.objectName + "#" + meditationObj + "#"
				+ objScript.escenarioTextoId + "#" + Settings.scenery;					
			}
			else
			{
				Settings.formulas.Add(formula, objScript.objectName + "#" + meditationObj + "#"
				+ objScript.escenarioTextoId + "#" + Settings.scenery);
				Settings.autosave = true;
			}
		}

		// Desbloquear el juego
		objetoEscenarioScript.doing = false;
		objetoEscenarioScript.ready = true;
		// Gives control back, ending the lock taken by DoAction or DoDefaultAction.
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
	}
}
