/*
 * Ties one game object to its inventory, scenery and meditation counterparts and to a named entry
 * in Settings.sceneryObjects that holds its status. RegisterStatus caches the counterpart
 * components and creates that entry if it is missing, and other scripts call it before they read
 * the status. SetReadyOnScenery shows or hides the scenery object through its fade scripts, and
 * SetReadyOnSceneryImmediate does the same by setting alpha directly. The remaining methods read
 * or set visibility through the MeshRenderer and interactivity through the Collider2D.
 */
using UnityEngine;
using System;

public class ObjetoScript : MonoBehaviour, ITexto {

	public string objectName;
	public string meditationObjectName;
	public Transform prefab;
	public GameObject objetoInventario;
	public GameObject objetoEscenario;
	public GameObject objetoMeditacion;
	public GameObject objetoDinamico;
	public Collider2D pathCollider;
	public bool interactivePathCollider;
	public string spriteInventario;
	public string inventarioTextoId;
	public string escenarioTextoId;
	public string status;
	public string escenario;
	public bool ignoreMementoMori;
	public GameObject[] extraSprites;
	public bool autoExtraSprites;

	[HideInInspector]
	public ObjetoInventarioScript objetoInventarioScript;
	[HideInInspector]
	public ObjetoEscenarioScript objetoEscenarioScript;
	[HideInInspector]
	public ObjetoMeditacionScript objetoMeditacionScript;
	[HideInInspector]
	public string[,] descriptions = null;

	/// <summary>
	/// Holds the language the cached descriptions were loaded for, so that a change of profile
	/// language makes LoadDescriptions reload them.
	/// </summary>
	string langId;

	void OnEnable() {
		RegisterStatus();
		if (autoExtraSprites) {
			foreach (GameObject o in extraSprites) {
				o.SetActive (true);
			}
		}
	}
	void OnDisable() {
		if (autoExtraSprites) {
			foreach (GameObject o in extraSprites) {
				o.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Each component lookup is cached once, and the state entry is added only when it is absent,
	/// so a status that is already stored is never overwritten by the inspector value.
	/// </summary>
	public void RegisterStatus() {
		if (objetoInventario != null && objetoInventarioScript == null) {
			objetoInventarioScript = objetoInventario.GetComponent<ObjetoInventarioScript>();
		}
		if (objetoEscenario != null && objetoEscenarioScript == null) {
			objetoEscenarioScript = objetoEscenario.GetComponent<ObjetoEscenarioScript>();
		}
		if (objetoMeditacion != null) {
			// A null or empty meditation name falls back to objectName.
			if (meditationObjectName == null || meditationObjectName.Equals ("")) {
				meditationObjectName = objectName;
			}
			if (objetoMeditacionScript == null) {
				objetoMeditacionScript = objetoMeditacion.GetComponent<ObjetoMeditacionScript>();
			}
			objetoMeditacionScript.RegisterStatus(this);
		}
		if (!Settings.sceneryObjects.ContainsKey(objectName)) {
			Settings.sceneryObjects.Add(objectName, new ObjetoEstado(status?? "", ignoreMementoMori));
		}
	}

	/// <summary>
	/// Descriptions reload on first use, when the profile language differs from langId, or when
	/// forceRefresh is set; otherwise the cached array is kept.
	/// </summary>
	public void LoadDescriptions(bool forceRefresh = false) {
		if (descriptions == null || !Settings.GetCurrentProfile().lang.Equals(langId) || forceRefresh) {
			langId = Settings.GetCurrentProfile ().lang;
			descriptions = Globals.GetObjectDescriptions (escenarioTextoId);
		}
	}

	public void SetReadyOnScenery(bool ready) {
		// Pending coroutines are stopped first, so an earlier hide of this object cannot run after
		// a new show.
		StopAllCoroutines ();

		objetoEscenario.GetComponent<FadeInScript>().enabled = ready;
		objetoEscenario.GetComponent<FadeOutScript>().enabled = !ready;
		// The effects and aura fade with the object only when the effects object is active.
		if (objetoEscenarioScript.efectos != null && objetoEscenarioScript.efectos.activeSelf) {
			objetoEscenarioScript.efectos.GetComponent<FadeInScript>().enabled = ready;
			objetoEscenarioScript.efectos.GetComponent<FadeOutScript>().enabled = !ready;
			objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = ready;
			objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = !ready;
		}
		foreach (GameObject o in extraSprites) {
			o.GetComponent<FadeInScript>().enabled = ready;
			o.GetComponent<FadeOutScript>().enabled = !ready;
		}

		if (ready) {
			objetoEscenario.SetActive(true);
			objetoEscenarioScript.ready = false;
			objetoEscenarioScript.SetReady();
		}
		else{
			objetoEscenarioScript.Disable();
			StartCoroutine(Globals.DisableSub(this.gameObject, 0.6f));
		}
	}

	public void SetReadyOnSceneryImmediate(bool ready) {
		// Cancelling coroutines and the scenery script's pending invokes keeps earlier timed calls
		// from changing the object after this point.
		StopAllCoroutines ();
		objetoEscenarioScript.CancelInvoke ();
		SetSpriteReady (objetoEscenario, ready);
		foreach (GameObject o in extraSprites) {
			SetSpriteReady (o, ready);
		}

		objetoEscenario.SetActive (ready);
		objetoEscenarioScript.ready = ready;
		if (!ready) {
			// Hiding also deactivates this whole object, not just its scenery part.
			gameObject.SetActive (false);
		}
	}

	private void SetSpriteReady(GameObject obj, bool ready) {
		float alpha;
		// Both fade scripts are disabled so that neither overrides the alpha set here; the shown
		// alpha is the FadeInScript maxAlpha, which need not be 1.
		obj.GetComponent<FadeInScript>().enabled = false;
		obj.GetComponent<FadeOutScript>().enabled = false;
		if (ready) {
			alpha = obj.GetComponent<FadeInScript>().maxAlpha;
		} else {
			alpha = 0;
		}
		Color color;
		// A tk2d sprite takes priority, and otherwise a SpriteRenderer is expected.
		if (obj.GetComponent<tk2dBaseSprite>() != null) {
			color = obj.GetComponent<tk2dBaseSprite>().color;
			color.a = alpha;
			obj.GetComponent<tk2dBaseSprite>().color = color;
		} else {
			color = obj.GetComponent<SpriteRenderer>().color;
			color.a = alpha;
			obj.GetComponent<SpriteRenderer>().color = color;
		}
	}

	public void SetInteractiveAndVisibleOnScenery(bool newInteractive) {
		objetoEscenario.GetComponent<MeshRenderer>().enabled = newInteractive;
		objetoEscenario.GetComponent<Collider2D>().enabled = newInteractive;
	}

	public void SetInteractiveOnScenery(bool interactive) {
		objetoEscenario.GetComponent<Collider2D>().enabled = interactive;
	}

	public void SetVisibleOnScenery(bool visible) {
		objetoEscenario.GetComponent<MeshRenderer>().enabled = visible;
	}

	public bool IsInteractiveAndVisibleOnScenery() {
		return objetoEscenario.GetComponent<Collider2D>().enabled && objetoEscenario.GetComponent<MeshRenderer>().enabled;
	}

	public bool IsInteractiveOnScenery() {
		return objetoEscenario.GetComponent<Collider2D>().enabled;
	}

	public bool IsVisibleOnScenery() {
		return objetoEscenario.GetComponent<MeshRenderer>().enabled;
	}

	public string[] GetTextIds()
	{
		return new string[] { escenarioTextoId, inventarioTextoId };
	}
}
