/*
 * Runs the transport panel by hand in Update, using one timer t and three exclusive modes: fading
 * in, fading out, and waiting for input. AbrirInterfaz shows the logos, sets the title from the
 * platform object's current description and starts the fade-in. For the first half second the
 * frame grows and the background darkens; for the second half second the title, links, areas,
 * icons, paths and logos fade in. The platform is then initialised and the buttons are enabled.
 * CerrarInterfaz reverses this in two half-second phases and then deactivates the object,
 * releasing navigation and the scene object only when exit is true.
 */
using System;
using UnityEngine;

public class InterfazTransportesScript : MonoBehaviour {
	public SpriteRenderer fondo;
	public float fondoAlpha;
	public tk2dBaseSprite marco;
	public tk2dSprite titulo;
	public tk2dSprite enlacesDirectos;
	public GameObject areas;
	public GameObject iconos;
	public GameObject caminos;
	public GameObject botones;
	/// <summary>
	/// Must be set before AbrirInterfaz, because Update, SetDefaultText and SetText all dereference
	/// it.
	/// </summary>
	public static PlataformaSendaScript plataforma;

	/// <summary>
	/// Static and assigned in Awake, so the static text setters work only after an instance has
	/// awoken.
	/// </summary>
	private static TextMesh texto;

	private bool fadeIn;
	private bool fadeOut;
	private bool waitingInput;
	private bool exit;
	/// <summary>
	/// Seconds since the current fade started; AbrirInterfaz and CerrarInterfaz reset it to 0.
	/// </summary>
	private float t;

	void Awake () {
		texto = titulo.GetComponentInChildren<TextMesh>();
		texto.GetComponent<MeshRenderer>().sortingLayerID = titulo.GetComponent<MeshRenderer>().sortingLayerID;
		texto.GetComponent<MeshRenderer>().sortingOrder = titulo.GetComponent<MeshRenderer>().sortingOrder + 1;
	}

	void Update () {
		if (fadeIn) {
			t += Time.deltaTime;
			// The frame grows in steps of 10 units; for example, t = 0.25 gives Lerp values 17.5
			// and 11, which ceil to 18 and 11 for a 180 by 110 frame, reaching 350 by 220.
			if (t < 0.5f) {
				((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0f, 35f, t / 0.5f)) * 10f, Mathf.Ceil(Mathf.Lerp(0f, 22f, t / 0.5f)) * 10f);
				fondo.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fondoAlpha), t / 0.5f);
				marco.color = new Color(1f, 1f, 1f, t / 0.5f);
			} else if (t >= 0.5f && t < 1f) {
				((tk2dSlicedSprite)marco).dimensions = new Vector2(35f * 10f, 22f * 10f);
				fondo.color = new Color(0f, 0f, 0f, fondoAlpha);
				marco.color = Color.white;
				titulo.color = new Color(1f, 1f, 1f, (t - 0.5f) / 0.5f);
				texto.color = new Color(1f, 1f, 1f, (t - 0.5f) / 0.5f);
				// Every two hex digits followed by ">" in the title are replaced with the current
				// alpha; for example, t = 0.75 gives 0.5 × 255 = 127.5, which rounds to 128 and
				// becomes "80>".
				texto.text = System.Text.RegularExpressions.Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((t - 0.5f) / 0.5f * 255f).ToString("X2") + ">");
				enlacesDirectos.color = new Color(0f, 0f, 0f, (t - 0.5f) / 0.5f);
				foreach (tk2dSprite obj in areas.GetComponentsInChildren<tk2dSprite>()) {
					// Areas fade only up to 0.5 alpha and paths up to 0.33, and each keeps its own
					// RGB.
					obj.color = Color.Lerp(new Color(obj.color.r, obj.color.g, obj.color.b, 0f), new Color(obj.color.r, obj.color.g, obj.color.b, 0.5f), (t - 0.5f) / 0.5f);
				}
				foreach (tk2dSprite obj in iconos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, (t - 0.5f) / 0.5f);
				}
				foreach (tk2dSprite obj in caminos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = Color.Lerp(new Color(obj.color.r, obj.color.g, obj.color.b, 0f), new Color(obj.color.r, obj.color.g, obj.color.b, 0.33f), (t - 0.5f) / 0.5f);
				}
				plataforma.logotipos.color = new Color(1f, 1f, 1f, (t - 0.5f) / 0.5f);
			} else {
				// Final values are set explicitly because the last frame before t reaches 1 can
				// leave the alphas short of full.
				titulo.color = Color.white;
				texto.color = Color.white;
				texto.text = System.Text.RegularExpressions.Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "ff" + ">");
				enlacesDirectos.color = new Color(0f, 0f, 0f, 1f);
				foreach (tk2dSprite obj in areas.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0.5f);
				}
				foreach (tk2dSprite obj in iconos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f);
				}
				foreach (tk2dSprite obj in caminos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0.33f);
				}
				plataforma.logotipos.color = Color.white;
				fadeIn = false;
				// The platform is initialised and the buttons become interactive only after the
				// fade-in has fully completed.
				plataforma.Init();
				botones.SetActive(true);
				BotonTransporte.interaction = true;
				Globals.punteroScript.SetPuntero("Puntero");
				waitingInput = true;
			}
		} else if (fadeOut) {
			t += Time.deltaTime;
			// Fading out runs in reverse order: the content fades first, then the frame and
			// background.
			if (t < 0.5f) {
				titulo.color = new Color(titulo.color.r, titulo.color.g, titulo.color.b, 1f - t / 0.5f);
				texto.color = new Color(texto.color.r, texto.color.g, texto.color.b, 1f - t / 0.5f);
				texto.text = System.Text.RegularExpressions.Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((1f - t / 0.5f) * 255f).ToString("X2") + ">");
				enlacesDirectos.color = new Color(0f, 0f, 0f, 1f - t / 0.5f);
				foreach (tk2dSprite obj in areas.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = Color.Lerp(new Color(obj.color.r, obj.color.g, obj.color.b, 0.5f), new Color(obj.color.r, obj.color.g, obj.color.b, 0f), t / 0.5f);
				}
				foreach (tk2dSprite obj in iconos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f - t / 0.5f);
				}
				foreach (tk2dSprite obj in caminos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = Color.Lerp(new Color(obj.color.r, obj.color.g, obj.color.b, 0.33f), new Color(obj.color.r, obj.color.g, obj.color.b, 0f), t / 0.5f);
				}
				plataforma.logotipos.color = new Color(1f, 1f, 1f, 1f - t / 0.5f);
			} else if (t >= 0.5f && t < 1f) {
				((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(35f, 0f, (t - 0.5f) / 0.5f)) * 10f, Mathf.Ceil(Mathf.Lerp(22f, 0f, (t - 0.5f) / 0.5f)) * 10f);
				fondo.color = Color.Lerp(new Color(0f, 0f, 0f, fondoAlpha), new Color(0f, 0f, 0f, 0f), (t - 0.5f) / 0.5f);
				marco.color = new Color(1f, 1f, 1f, 1f - (t - 0.5f) / 0.5f);
				titulo.color = new Color(1f, 1f, 1f, 0f);
				texto.color = new Color(1f, 1f, 1f, 0f);
				texto.text = System.Text.RegularExpressions.Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "00" + ">");
				enlacesDirectos.color = new Color(0f, 0f, 0f, 0f);
				foreach (tk2dSprite obj in areas.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0f);
				}
				foreach (tk2dSprite obj in iconos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0f);
				}
				foreach (tk2dSprite obj in caminos.GetComponentsInChildren<tk2dSprite>()) {
					obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0f);
				}
				plataforma.logotipos.color = new Color(1f, 1f, 1f, 0f);
				plataforma.logotipos.gameObject.SetActive(false);
				// The title text is cleared here; AbrirInterfaz refills it through SetDefaultText.
				texto.text = "";
			} else {
				((tk2dSlicedSprite)marco).dimensions = new Vector2(0f, 0f);
				fondo.color = new Color(0f, 0f, 0f, 0f);
				marco.color = new Color(1f, 1f, 1f, 0f);
				fadeOut = false;
				// With exit false, navigation, the interaction lock and the scene object are left
				// unchanged.
				if (exit) {
					NavegacionScript.navigation = true;
					InterfacesCaminanteScript.interactionLock = false;
					plataforma.objetoEscenario.doing = false;
					plataforma.objetoEscenario.ready = true;
				}
				gameObject.SetActive(false);
			}
		} else if (waitingInput) {
			// While waiting for input, a click outside the background bounds or Escape closes the
			// panel with exit true.
			if (!Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition())) {
				Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
				if (InputManager.MouseLeftClick()) {
					CerrarInterfaz(true);
				}
			} else {
				// The default pointer is restored unless the detect or error clip is playing, so
				// that feedback is not overwritten.
				if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta") && !Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-error")) {
					Globals.punteroScript.SetPuntero("Puntero");
				}
			}
			if (InputManager.Escape()) {
				CerrarInterfaz(true);
			}
		}
	}

	public void AbrirInterfaz () {
		Globals.SetIdleUp();
		plataforma.logotipos.gameObject.SetActive(true);
		SetDefaultText();
		t = 0f;
		fadeIn = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
	}

	/// <summary>
	/// Stops waiting for input, disables the platform and buttons, and starts the fade-out from t =
	/// 0.
	/// </summary>
	public void CerrarInterfaz (bool exit) {
		waitingInput = false;
		t = 0f;
		plataforma.Disable();
		fadeOut = true;
		this.exit = exit;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
		BotonTransporte.interaction = false;
		botones.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
	}

	public static void SetDefaultText () {
		// The row is chosen by the scenery object's saved currentDescription, looked up by the
		// platform's objectName, and column 0 is used; the trailing newline puts any SetText
		// addition on its own line.
		texto.text = plataforma.objetoEscenario.objScript.descriptions[Settings.sceneryObjects[plataforma.objectName].currentDescription, 0] + "\n";
	}

	public static void SetText (string text) {
		texto.text = plataforma.objetoEscenario.objScript.descriptions[Settings.sceneryObjects[plataforma.objectName].currentDescription, 0] + "\n" + text;
	}
}
