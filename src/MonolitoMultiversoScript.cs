/*
 * Drives an animated overlay panel. AbrirInterfaz starts a one-second fade-in: the frame grows and
 * the background darkens, then the map, the section sprite, the button texts and the child images
 * fade in. When it ends, button interaction is enabled and the panel waits for input. Clicking
 * outside the background or pressing Escape calls CerrarInterfaz, which runs the mirrored
 * fade-out, deactivates the panel and restores navigation. Update checks the flags fadeIn, fadeOut
 * and waitingInput in that order, and each transition resets the shared timer t.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MonolitoMultiversoScript : MonoBehaviour {

    public GameObject interfaz;
    public ObjetoScript monolito;
    public SpriteRenderer fondo;
    /// <summary>
    /// Final alpha of the black background after fade-in; the fade-out starts from this value.
    /// </summary>
    public float fondoAlpha;
    public tk2dBaseSprite marco;
    public tk2dBaseSprite mapa, seccion;
    public GameObject botones;
    private bool fadeIn, fadeOut;
    private bool waitingInput;
    /// <summary>
    /// Seconds since the current fade began; both fades split it into phases of 0 to 0.5 and 0.5 to
    /// 1.
    /// </summary>
    private float t;

	private void Update () {
        if (fadeIn) {
            t += Time.deltaTime;
            // First half-second: the frame grows in steps of 10 units up to 450x240. For example,
            // t=0.25 gives Lerp values 22.5 and 12, which become 230x120 after Ceil and scaling.
            if (t < 0.5f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0f, 45f, t / (0.5f))) * 10f, Mathf.Ceil(Mathf.Lerp(0f, 24f, t / (0.5f))) * 10f);
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fondoAlpha), (t / 0.5f));
                marco.color = new Color(1f, 1f, 1f, (t / 0.5f));
            } else if (t >= 0.5f && t < 1f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(450f, 240f);
                fondo.color = new Color(0f, 0f, 0f, fondoAlpha);
                marco.color = Color.white;
                // Second half-second: the frame is fixed and the contents' alpha ramps from 0 to 1
                // as (t-0.5)/0.5.
                seccion.color = new Color(1f, 1f, 1f, (t - 0.5f) / (0.5f));
                mapa.color = new Color(1f, 1f, 1f, (t - 0.5f) / (0.5f));
                Text[] txts = botones.GetComponentsInChildren<Text>();
                foreach (Text txt in txts) {
                    txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, (t - 0.5f) / (0.5f));
                    // Replaces every two hex digits that precede a '>' with the current alpha as
                    // two uppercase hex digits. For example, t=0.75 gives 0.5*255=127.5, which
                    // rounds to 128 and is written as "80>".
                    txt.text = Regex.Replace(txt.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt(((t - 0.5f) / (0.5f) * 255f)).ToString("X2") + ">");
                }
                Image[] imgs = GetComponentsInChildren<Image>();
                foreach (Image img in imgs) {
                    // Child images only reach a quarter of full opacity.
                    img.color = new Color(img.color.r, img.color.g, img.color.b, ((t - 0.5f) / (0.5f) / 4f));
                }
            } else {
                // Snaps every value to its final state, since the last frame can overshoot t=1
                // without landing on exact values.
                seccion.color = Color.white;
                mapa.color = Color.white;
                Text[] txts = botones.GetComponentsInChildren<Text>();
                foreach (Text txt in txts) {
                    txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1f);
                    txt.text = Regex.Replace(txt.text, "[0-9a-fA-F]{2}>", "ff>");
                }
                Image[] imgs = GetComponentsInChildren<Image>();
                foreach (Image img in imgs) {
                    img.color = new Color(img.color.r, img.color.g, img.color.b, 0.25f);
                }
                // Clearing fadeIn and setting waitingInput sends the next frame into the input
                // branch.
                fadeIn = false;
                ButtonEvents.interaction = true;
                Globals.punteroScript.SetPuntero("Puntero");
                waitingInput = true;
            }
        } else if (fadeOut) {
            t += Time.deltaTime;
            // The fade-out reverses the order: the contents fade during the first half, then the
            // frame shrinks.
            if (t < 0.5f) {
                Text[] txts = botones.GetComponentsInChildren<Text>();
                foreach (Text txt in txts) {
                    txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1f - t / (0.5f));
                    txt.text = Regex.Replace(txt.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt(((1f - t / (0.5f)) * 255f)).ToString("X2") + ">");
                }
                Image[] imgs = GetComponentsInChildren<Image>();
                foreach (Image img in imgs) {
                    // Images fade from 0.25 down to 0, matching the cap used in the fade-in.
                    img.color = new Color(img.color.r, img.color.g, img.color.b, 1f / 4f - t / (0.5f) / 4f);
                }
                seccion.color = new Color(1f, 1f, 1f, 1f - t / (0.5f));
                mapa.color = new Color(1f, 1f, 1f, 1f - t / (0.5f));

            } else if (t >= 0.5f && t < 1f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(45f, 0f, ((t - 0.5f) / (0.5f)))) * 10f, Mathf.Ceil(Mathf.Lerp(24f, 0f, ((t - 0.5f) / (0.5f)))) * 10f);
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, fondoAlpha), new Color(0f, 0f, 0f, 0f), (t - 0.5f) / (0.5f));
                marco.color = new Color(1f, 1f, 1f, 1f - (t - 0.5f) / (0.5f));
                // Forces the contents to zero in case the first phase ended before its alpha
                // reached 0.
                seccion.color = new Color(1f, 1f, 1f, 0f);
                mapa.color = new Color(1f, 1f, 1f, 0f);
                Text[] txts = botones.GetComponentsInChildren<Text>();
                foreach (Text txt in txts) {
                    txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0f);
                    txt.text = Regex.Replace(txt.text, "[0-9a-fA-F]{2}>", "00>");
                }
                Image[] imgs = GetComponentsInChildren<Image>();
                foreach (Image img in imgs) {
                    img.color = new Color(img.color.r, img.color.g, img.color.b, 0f);
                }
            } else {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(0f, 0f);
                fondo.color = new Color(0f, 0f, 0f, 0f);
                marco.color = new Color(1f, 1f, 1f, 0f);
                // Teardown: hides the panel, re-enables navigation, releases the interaction lock
                // and marks the object's scenario script ready again.
                fadeOut = false;
                botones.SetActive(false);
                interfaz.SetActive(false);
                NavegacionScript.navigation = true;
                InterfacesCaminanteScript.interactionLock = false;
                monolito.objetoEscenarioScript.doing = false;
                monolito.objetoEscenarioScript.ready = true;
            }
        } else if (waitingInput) {
            // Inside the background bounds the normal pointer is restored unless the
            // "Puntero-detecta" clip is playing. Outside, the close pointer is shown and a left
            // click closes the panel.
            Bounds fondoBounds = Globals.Get2DBounds(fondo.bounds);
            Vector3 mousePosition = Globals.GetMousePosition();
            if (fondoBounds.Contains(mousePosition)) {
                if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta")) {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            } else {
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick()) {
                    CerrarInterfaz();
                }
            }

            // Escape closes the panel wherever the pointer is.
            if (InputManager.Escape()) {
                CerrarInterfaz();
            }
        }
	}

    /// <summary>
    /// Texts are set to "00&gt;" first so they start invisible before the fade-in's first frame.
    /// </summary>
    public void AbrirInterfaz() {
        Globals.SetIdleUp();
        t = 0f;
        fadeIn = true;
        interfaz.SetActive(true);
        botones.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
        Text[] txts = botones.GetComponentsInChildren<Text>();
        foreach (Text txt in txts) {
            txt.text = Regex.Replace(txt.text, "[0-9a-fA-F]{2}>", "00>");
        }
    }

    /// <summary>
    /// Clearing waitingInput and setting fadeOut moves Update to the fade-out branch. Button
    /// interaction stays off and the waiting pointer shows until the teardown finishes.
    /// </summary>
    private void CerrarInterfaz() {
        waitingInput = false;
        t = 0f;
        fadeOut = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
        ButtonEvents.interaction = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    /// <summary>
    /// Only enables the renderer and swaps the sprite by name; the section's alpha is still
    /// controlled by the fades.
    /// </summary>
    public void MostrarSeccion(string sprite) {
        seccion.GetComponent<MeshRenderer>().enabled = true;
        seccion.SetSprite(sprite);
    }

    public void OcultarSeccion() {
        seccion.GetComponent<MeshRenderer>().enabled = false;
    }
}
