/*
 * Shows a paged text panel and records what the player has read. Enabling the object resets to the
 * first page and starts Open, which locks navigation and interaction, plays the opening animation,
 * waits, then fades in the first entry of descriptions and records that page. When a scene object
 * is attached, Open also saves a text record to both the current profile and the global settings.
 * Update reacts only once the panel is opened and not turning a page: Escape or a left click
 * outside the panel starts Close. PageUp and PageDown move currentDesc and run PageChange, which
 * records and cross-fades the new page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class InterfazTextosScript : MonoBehaviour {
	public GameObject texto;
	public GameObject fondo;
	public GameObject pagina;
	[HideInInspector] public string textId;
	/// <summary>
	/// Each row is one page; only column 0 is read as the page text, and the row count decides
	/// whether the page counter and page-hint notification appear.
	/// </summary>
	[HideInInspector] public string[,] descriptions;
	[HideInInspector] public int currentDesc;
	/// <summary>
	/// Optional: when null, Open saves no text record and Close leaves no scene object to release.
	/// </summary>
	[HideInInspector] public ObjetoEscenarioScript objetoEscenarioScript;
	/// <summary>
	/// True for the whole of PageChange; it blocks Update input and further page turns until the
	/// cross-fade ends.
	/// </summary>
	[HideInInspector] public bool paging;
	[HideInInspector] public bool opened;
	/// <summary>
	/// When it has persistent listeners, Close invokes it instead of restoring navigation,
	/// interaction, the scene object and the pointer itself.
	/// </summary>
	[HideInInspector] public UnityEvent callback;

	private tk2dSpriteAnimator anim;

	void Awake () {
		anim = GetComponent<tk2dSpriteAnimator>();
		// The text and page counter use the panel's sorting layer one order higher so they draw on
		// top of it.
		texto.GetComponent<MeshRenderer>().sortingLayerID = GetComponent<MeshRenderer>().sortingLayerID;
		texto.GetComponent<MeshRenderer>().sortingOrder = GetComponent<MeshRenderer>().sortingOrder + 1;
		pagina.GetComponent<MeshRenderer>().sortingLayerID = GetComponent<MeshRenderer>().sortingLayerID;
		pagina.GetComponent<MeshRenderer>().sortingOrder = GetComponent<MeshRenderer>().sortingOrder + 1;
	}

	void OnEnable () {
		currentDesc = 0;
		StartCoroutine("Open");
	}

	void Update () {
		if (opened && !paging) {
			if (InputManager.Escape()) {
				StartCoroutine(Close());
			} else {
				// Panel bounds are converted to screen pixels so they can be compared with the
				// mouse position; outside this rectangle the pointer shows the close cursor.
				Vector2 min = Globals.cam.WorldToScreenPoint(GetComponent<MeshRenderer>().bounds.min);
				Vector2 max = Globals.cam.WorldToScreenPoint(GetComponent<MeshRenderer>().bounds.max);
				if (InputManager.GetMousePosition().x < min.x || InputManager.GetMousePosition().x > max.x || InputManager.GetMousePosition().y < min.y || InputManager.GetMousePosition().y > max.y) {
					Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
					if (InputManager.MouseLeftClick()) {
						SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
						StartCoroutine(Close());
					}
				} else {
					// The pointer is reset only if it still shows the close cursor, so other
					// cursor states are kept.
					if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar")) {
						Globals.punteroScript.SetPuntero("Puntero");
					}
				}
			}
		}
	}

	IEnumerator Open () {
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.punteroScript.SetPuntero("Puntero-espera");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
		anim.Play("InterfazTextos/Abrir");
		// The counter appears only with more than one page; for example, three rows give "1/3",
		// and one row leaves it empty.
		if (descriptions.GetLength(0) > 1) {
			pagina.GetComponent<TextMesh>().text = String.Format("{0}/{1}", 1, descriptions.GetLength(0));
			Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_TEXTOS", 70, 30);
		} else {
			pagina.GetComponent<TextMesh>().text = "";
		}
		yield return new WaitForSeconds(1.2f);
		// The prefix is stripped so read-page keys take the form "ref:<id>:<page>" with pages
		// counted from 1; for example, "text:/ABC" gives "ref:ABC:1".
		textId = textId.Replace("text:/", "");
		string refId = "ref:" + textId + ":1";
		if (!Settings.GetCurrentProfile().textRefs.Contains(refId)) {
			Settings.GetCurrentProfile().textRefs.Add(refId);
		}
		if (!Settings.textRefs.Contains(refId)) {
			Settings.textRefs.Add(refId);
		}
		texto.GetComponent<TextMesh>().text = descriptions[0, 0];
		texto.SetActive(true);
		texto.GetComponent<FadeInTextScript>().enabled = true;
		pagina.SetActive(true);
		pagina.GetComponent<FadeInTextScript>().enabled = true;
		Globals.punteroScript.SetPuntero("Puntero");

		if (objetoEscenarioScript != null) {
			SerializableSettings.Text text = new SerializableSettings.Text
			{
				objectName = objetoEscenarioScript.objScript.objectName,
				descId = objetoEscenarioScript.objScript.escenarioTextoId,
				scenery = EscenariosScript.dictionary[Settings.scenery].textId,
				textId = textId,
				color = new SerializableSettings.Vector3(new Vector3(1f, 1f, 1f))
			};
			if (!Settings.GetCurrentProfile().texts.Exists(x => x.Equals(text))) {
				Settings.GetCurrentProfile().texts.Add(text);
			}
			if (!Settings.texts.Exists(x => x.Equals(text))) {
				// Autosave is requested only when no global record has this textId yet; the
				// achievement checks run whenever any new global record is added.
				if (!Settings.texts.Exists(x => x.textId.Equals(textId))) {
					Settings.autosave = true;
				}
				Settings.texts.Add(text);
				LogroGrupoTextos.Check();
				LogroGrupoTextos.CheckAllTexts();
			}
		}
		// Set only at the end, so Update ignores input during the whole opening sequence.
		opened = true;
	}

	IEnumerator Close () {
		opened = false;
		Globals.punteroScript.SetPuntero("Puntero-espera");
		texto.GetComponent<FadeOutTextScript>().enabled = true;
		pagina.GetComponent<FadeOutTextScript>().enabled = true;
		// Waits for the text fade-out before hiding the text and fading the background.
		yield return new WaitForSeconds(0.6f);
		texto.SetActive(false);
		pagina.SetActive(false);
		fondo.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
		anim.Play("InterfazTextos/Cerrar");
		if (descriptions.GetLength(0) > 1) {
			Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_TEXTOS");
		}
		yield return new WaitForSeconds(1.1f);
		Globals.SetIdle();
		// GetPersistentEventCount counts only listeners stored on the event, not ones added with
		// AddListener.
		if (callback.GetPersistentEventCount() == 0) {
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
			if (objetoEscenarioScript != null) {
				objetoEscenarioScript.doing = false;
				objetoEscenarioScript.ready = true;
			}
			Globals.punteroScript.SetPuntero("Puntero");
		} else {
			callback.Invoke();
		}
		gameObject.SetActive(false);
	}

	public void PageDown () {
		// Keeps currentDesc within 0 to rows minus 1, and the call is ignored while a page turn is
		// running.
		if (!paging && currentDesc < descriptions.GetLength(0) - 1) {
			currentDesc++;
			StartCoroutine(PageChange());
		}
	}

	public void PageUp () {
		if (!paging && currentDesc > 0) {
			currentDesc--;
			StartCoroutine(PageChange());
		}
	}

	IEnumerator PageChange () {
		paging = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
		yield return new WaitForSeconds(0.1f);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		// Uses currentDesc + 1, matching the 1-based page key written by Open.
		string refId = "ref:" + textId + ":" + (currentDesc + 1);
		if (!Settings.GetCurrentProfile().textRefs.Contains(refId)) {
			Settings.GetCurrentProfile().textRefs.Add(refId);
		}
		if (!Settings.textRefs.Contains(refId)) {
			Settings.textRefs.Add(refId);
		}
		texto.GetComponent<FadeOutTextScript>().enabled = true;
		pagina.GetComponent<FadeOutTextScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		// The text is swapped only after the fade-out wait, so the change is not visible.
		texto.GetComponent<TextMesh>().text = descriptions[currentDesc, 0];
		texto.GetComponent<FadeInTextScript>().enabled = true;
		if (descriptions.GetLength(0) > 1) {
			pagina.GetComponent<TextMesh>().text = String.Format("{0}/{1}", currentDesc + 1, descriptions.GetLength(0));
		} else {
			pagina.GetComponent<TextMesh>().text = "";
		}
		pagina.GetComponent<FadeInTextScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		Globals.punteroScript.SetPuntero("Puntero");
		paging = false;
	}
}
