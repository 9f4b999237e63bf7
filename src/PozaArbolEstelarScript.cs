/*
 * Drives a two-stage scenery puzzle in which a light seed planted in each pool grows a tree and
 * clears one darkness. Progress lives in the shared Settings.sceneryObjects entry
 * "PozaArbolEstelar", whose status goes from empty to "PRIMERO" and then to "SEGUNDO". Reset
 * rebuilds the whole scene at once from that status. The two UsarSemilla coroutines animate the
 * same transitions step by step and end on the layout Reset would produce for the new status. Each
 * stage swaps the lighting filter and the active navigation and path, then hands the pool to
 * umbra.DialogoPoza.
 */
using System.Collections;
using UnityEngine;

public class PozaArbolEstelarScript: MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript poza1;
	public ObjetoScript poza2;
	public ObjetoScript arbol1;
	public ObjetoScript arbol2;
	public ObjetoScript oscuridadObj1;
	public ObjetoScript oscuridadObj2;
	public GameObject oscuridad1;
	public GameObject oscuridad2;
	public GameObject filtroInicial;
	public GameObject filtroIntermedio;
	public GameObject filtroFinal;
	public ConfiguracionEscenario configuracion;
	public GameObject navegacionInicial;
	public GameObject navegacionIntermedia;
	public GameObject navegacionFinal;
	public GameObject caminoInicial;
	public GameObject caminoIntermedio;
	public GameObject caminoFinal;
	public GameObject[] efectos1;
	public GameObject[] efectos2;
	public GameObject agua1;
	public GameObject agua2;
	public GameObject flores1;
	public GameObject flores2;
	public GameObject semillaLuz1;
	public GameObject semillaLuz2;
	public UmbraGuaridaScript umbra;

	/// <summary>
	/// Creates the progress entry with an empty status only when it is missing, so existing
	/// progress is kept; Reset relies on this because it reads the entry by indexer.
	/// </summary>
	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("PozaArbolEstelar"))
		{
			Settings.sceneryObjects.Add("PozaArbolEstelar", new ObjetoEstado("", false));
		}
	}

	/// <summary>
	/// Applies one of three fixed layouts with immediate fades; any status other than the three
	/// handled leaves every object as it was. Only configuracion's navigation and path references
	/// are set here; the navigation and path GameObjects themselves are not toggled.
	/// </summary>
	public void Reset()
	{
		RegisterStatus();
		// Each pool registers its own entry before its usable object is set below.
		poza1.RegisterStatus();
		poza2.RegisterStatus();

		// Initial layout: both pools accept SemillaLuz, no tree is shown, only the first darkness
		// object is interactive and the initial filter is on.
		if (Settings.sceneryObjects["PozaArbolEstelar"].Status.Equals(""))
		{
			poza1.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");
			poza2.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");
			arbol1.SetInteractiveAndVisibleOnScenery(false);
			arbol2.SetInteractiveAndVisibleOnScenery(false);
			oscuridadObj1.SetInteractiveAndVisibleOnScenery(true);
			oscuridadObj2.SetInteractiveAndVisibleOnScenery(false);
			agua1.GetComponent<MeshRenderer>().enabled = false;
			agua1.GetComponent<tk2dSpriteAnimator>().Stop();
			agua2.GetComponent<MeshRenderer>().enabled = false;
			agua2.GetComponent<tk2dSpriteAnimator>().Stop();
			flores1.SetActive(false);
			flores2.SetActive(false);
			// Visible objects get FadeInScript.SetInmediate and hidden ones get
			// FadeOutScript.SetInmediate before SetActive, a pairing that every branch follows.
			oscuridad1.GetComponent<FadeInScript>().SetInmediate();
			oscuridad1.SetActive(true);
			oscuridad2.GetComponent<FadeInScript>().SetInmediate();
			oscuridad2.SetActive(true);
			filtroInicial.GetComponent<FadeInScript>().SetInmediate();
			filtroInicial.SetActive(true);
			filtroIntermedio.GetComponent<FadeOutScript>().SetInmediate();
			filtroIntermedio.SetActive(false);
			filtroFinal.GetComponent<FadeOutScript>().SetInmediate();
			filtroFinal.SetActive(false);
			configuracion.navegacionActiva = navegacionInicial;
			configuracion.caminoActivo = caminoInicial;
		}
		else if (Settings.sceneryObjects["PozaArbolEstelar"].Status.Equals("PRIMERO"))
		{
			// First seed planted: pool 1 no longer takes an object, tree 1 shows with its water
			// and flowers, darkness moves to the second object and the intermediate filter is on.
			poza1.objetoEscenarioScript.SetUsableWithObject(null);
			poza2.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");
			arbol1.SetInteractiveAndVisibleOnScenery(true);
			arbol2.SetInteractiveAndVisibleOnScenery(false);
			oscuridadObj1.SetInteractiveAndVisibleOnScenery(false);
			oscuridadObj2.SetInteractiveAndVisibleOnScenery(true);
			agua1.GetComponent<MeshRenderer>().enabled = true;
			agua1.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
			agua2.GetComponent<MeshRenderer>().enabled = false;
			agua2.GetComponent<tk2dSpriteAnimator>().Stop();
			flores1.SetActive(true);
			flores2.SetActive(false);
			oscuridad1.GetComponent<FadeOutScript>().SetInmediate();
			oscuridad1.SetActive(false);
			oscuridad2.GetComponent<FadeInScript>().SetInmediate();
			oscuridad2.SetActive(true);
			filtroInicial.GetComponent<FadeOutScript>().SetInmediate();
			filtroInicial.SetActive(false);
			filtroIntermedio.GetComponent<FadeInScript>().SetInmediate();
			filtroIntermedio.SetActive(true);
			filtroFinal.GetComponent<FadeOutScript>().SetInmediate();
			filtroFinal.SetActive(false);
			configuracion.navegacionActiva = navegacionIntermedia;
			configuracion.caminoActivo = caminoIntermedio;
		}
		else if (Settings.sceneryObjects["PozaArbolEstelar"].Status.Equals("SEGUNDO"))
		{
			// Both seeds planted: neither pool takes an object, both trees and waters show, no
			// darkness remains and the final filter and navigation are active.
			poza1.objetoEscenarioScript.SetUsableWithObject(null);
			poza2.objetoEscenarioScript.SetUsableWithObject(null);
			arbol1.SetInteractiveAndVisibleOnScenery(true);
			arbol2.SetInteractiveAndVisibleOnScenery(true);
			oscuridadObj1.SetInteractiveAndVisibleOnScenery(false);
			oscuridadObj2.SetInteractiveAndVisibleOnScenery(false);
			agua1.GetComponent<MeshRenderer>().enabled = true;
			agua1.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
			agua2.GetComponent<MeshRenderer>().enabled = true;
			agua2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
			flores1.SetActive(true);
			flores2.SetActive(true);
			oscuridad1.GetComponent<FadeOutScript>().SetInmediate();
			oscuridad1.SetActive(false);
			oscuridad2.GetComponent<FadeOutScript>().SetInmediate();
			oscuridad2.SetActive(false);
			filtroInicial.GetComponent<FadeOutScript>().SetInmediate();
			filtroInicial.SetActive(false);
			filtroIntermedio.GetComponent<FadeOutScript>().SetInmediate();
			filtroIntermedio.SetActive(false);
			filtroFinal.GetComponent<FadeInScript>().SetInmediate();
			filtroFinal.SetActive(true);
			configuracion.navegacionActiva = navegacionFinal;
			configuracion.caminoActivo = caminoFinal;
		}
	}

	/// <summary>
	/// Runs the first-seed sequence as a coroutine so its waits do not block the caller.
	/// </summary>
	public void UsarSemillaArbol1()
	{
		StartCoroutine(UsarSemillaArbol1Sub());
	}

	private IEnumerator UsarSemillaArbol1Sub()
	{
		// The status is saved before any animation, so a Reset during the sequence already shows
		// the PRIMERO layout; the seed also leaves the inventory at once.
		Settings.sceneryObjects["PozaArbolEstelar"].SetStatus("PRIMERO", true, true);
		Settings.inventoryObjects.Remove("SemillaLuz");
		Globals.SetIdleLeft();
		// The telekinesis cast spans 0.5 + 0.5 + 0.6 + 1.6 = 3.2 s before its sound fades and the
		// walker returns to idle.
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);
		semillaLuz1.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
		semillaLuz1.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		SoundManager.PlayOneShot("event:/FX/Objetos/SemillaLuz", true);
		semillaLuz1.GetComponent<tk2dSpriteAnimator>().Play();
		yield return new WaitForSeconds(1.6f);
		semillaLuz1.SetActive(false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Globals.SetIdle();
		SoundManager.PlayOneShot("event:/FX/Escenarios/GuaridaMiedo/ArbolCrece", true);

		// Effects fade in one after another, 0.25 s apart, so four effects take 1.0 s. efectos1
		// needs at least one element because its last index is used below.
		for (int i = 0; i<efectos1.Length; i++)
		{
			efectos1[i].GetComponent<FadeOutScript>().SetInmediate();
			efectos1[i].GetComponent<FadeInScript>().enabled = true;
			efectos1[i].SetActive(true);
			yield return new WaitForSeconds(0.25f);
		}

		// The tree is set to its faded-out state, made visible and interactive, and then faded in,
		// matching the SetInmediate pairing Reset uses.
		arbol1.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
		arbol1.SetInteractiveAndVisibleOnScenery(true);
		arbol1.objetoEscenario.GetComponent<FadeInScript>().enabled = true;

		// Every effect except the last starts fading out now; the last one fades 0.5 s later,
		// together with the darkness and the initial filter.
		for (int i=0; i<efectos1.Length-1; i++)
		{
			efectos1[i].GetComponent<FadeOutScript>().enabled = true;
		}

		yield return new WaitForSeconds(0.5f);
		oscuridadObj1.SetInteractiveAndVisibleOnScenery(false);
		oscuridadObj2.SetInteractiveAndVisibleOnScenery(true);
		agua1.GetComponent<MeshRenderer>().enabled = true;
		agua1.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
		flores1.SetActive(true);
		efectos1[efectos1.Length-1].GetComponent<FadeOutScript>().enabled = true;
		oscuridad1.GetComponent<FadeOutScript>().enabled = true;
		filtroInicial.GetComponent<FadeOutScript>().enabled = true;
		filtroIntermedio.GetComponent<FadeInScript>().enabled = true;
		filtroIntermedio.SetActive(true);
		// The objects whose fades started above are deactivated only after this 0.6 s wait.
		yield return new WaitForSeconds(0.6f);

		for (int i=0; i<efectos1.Length; i++)
		{
			efectos1[i].SetActive(false);
		}

		oscuridad1.SetActive(false);
		filtroInicial.SetActive(false);
		// Unlike Reset, the sequence toggles the navigation and path GameObjects as well as
		// updating configuracion's references.
		navegacionInicial.SetActive(false);
		caminoInicial.SetActive(false);
		navegacionIntermedia.SetActive(true);
		caminoIntermedio.SetActive(true);
		configuracion.navegacionActiva = navegacionIntermedia;
		configuracion.caminoActivo = caminoIntermedio;
		// The dialogue starts last, once the scene matches the PRIMERO layout.
		umbra.DialogoPoza(poza1);
	}

	/// <summary>
	/// Runs the second-seed sequence with the same timing as the first, using the set-2 objects and
	/// ending in the SEGUNDO layout.
	/// </summary>
	public void UsarSemillaArbol2()
	{
		StartCoroutine(UsarSemillaArbol2Sub());
	}

	private IEnumerator UsarSemillaArbol2Sub()
	{
		// Unlike the first sequence, both darkness objects end non-interactive, and it is the
		// intermediate filter, not the initial one, that fades out.
		Settings.sceneryObjects["PozaArbolEstelar"].SetStatus("SEGUNDO", true, true);
		Settings.inventoryObjects.Remove("SemillaLuz");
		Globals.SetIdleLeft();
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);
		semillaLuz2.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
		semillaLuz2.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		SoundManager.PlayOneShot("event:/FX/Objetos/SemillaLuz", true);
		semillaLuz2.GetComponent<tk2dSpriteAnimator>().Play();
		yield return new WaitForSeconds(1.6f);
		semillaLuz2.SetActive(false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Globals.SetIdle();
		SoundManager.PlayOneShot("event:/FX/Escenarios/GuaridaMiedo/ArbolCrece", true);

		// efectos2 must also hold at least one element, since its last index is read after this
		// loop.
		for (int i=0; i<efectos2.Length; i++)
		{
			efectos2[i].GetComponent<FadeOutScript>().SetInmediate();
			efectos2[i].GetComponent<FadeInScript>().enabled = true;
			efectos2[i].SetActive(true);
			yield return new WaitForSeconds(0.25f);
		}

		arbol2.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
		arbol2.SetInteractiveAndVisibleOnScenery(true);
		arbol2.objetoEscenario.GetComponent<FadeInScript>().enabled = true;

		for (int i=0; i<efectos2.Length-1; i++)
		{
			efectos2[i].GetComponent<FadeOutScript>().enabled = true;
		}

		yield return new WaitForSeconds(0.5f);
		oscuridadObj1.SetInteractiveAndVisibleOnScenery(false);
		oscuridadObj2.SetInteractiveAndVisibleOnScenery(false);
		agua2.GetComponent<MeshRenderer>().enabled = true;
		agua2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
		flores2.SetActive(true);
		efectos2[efectos2.Length-1].GetComponent<FadeOutScript>().enabled = true;
		oscuridad2.GetComponent<FadeOutScript>().enabled = true;
		filtroIntermedio.GetComponent<FadeOutScript>().enabled = true;
		filtroFinal.GetComponent<FadeInScript>().enabled = true;
		filtroFinal.SetActive(true);
		yield return new WaitForSeconds(0.6f);

		for (int i = 0; i<efectos2.Length; i++)
		{
			efectos2[i].SetActive(false);
		}

		oscuridad2.SetActive(false);
		filtroIntermedio.SetActive(false);
		navegacionIntermedia.SetActive(false);
		caminoIntermedio.SetActive(false);
		navegacionFinal.SetActive(true);
		caminoFinal.SetActive(true);
		configuracion.navegacionActiva = navegacionFinal;
		configuracion.caminoActivo = caminoFinal;
		// Pool 2 goes to the dialogue after navigation has switched to the final set.
		umbra.DialogoPoza(poza2);
	}
}
