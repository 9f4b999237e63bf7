/*
 * Shows and hides a door by animating the vertical offset (`ClipRect.y`) of a clipped sprite
 * between 0 (closed) and 1 (open), depending on the wanderer's distance to `hotSpot`. If the
 * wanderer reaches the hotspot level while the door isn't open, input and navigation are locked
 * and any pending path is saved. When the door finishes opening, they are released and the saved
 * path resumes automatically. The `opening` and `closing` flags and the timer `t` keep a started
 * movement going for `duration` seconds.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class PuertaAutoSombraScript : MonoBehaviour, IEventoSonido
{
    
    public GameObject hotSpot;
    public float distance;
    public float speed = 1;
    /// <summary>
    /// Seconds a movement phase stays active. The offset changes by `speed` per second and is
    /// clamped, so `speed` 2 reaches the limit after 0.5 s.
    /// </summary>
    public float duration;
    public string soundEventOpen;
    public string soundEventClose;

    Vector3[] path;
    tk2dClippedSprite sprite;
    /// <summary>
    /// `waiting` marks that navigation was taken away and must be given back when the door is fully
    /// open.
    /// </summary>
    bool opened, waiting, opening, closing;
    float t;

    public string[] GetEventosSonido() {
        // Both names are returned as stored, even if they are null or empty.
        return new string[] { soundEventOpen, soundEventClose };
    }

    void Awake() {
        sprite = GetComponent<tk2dClippedSprite>();
    }

    void OnEnable() {
        // Snaps the offset to 1 or 0 without sound and clears every flag.
        if (hotSpot.activeSelf && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance) {
            Rect aux = sprite.ClipRect;
            aux.y = 1;
            sprite.ClipRect = aux;
            opened = true;
            opening = false;
            closing = false;
            waiting = false;
        } else {
            Rect aux = sprite.ClipRect;
            aux.y = 0;
            sprite.ClipRect = aux;
            opened = false;
            opening = false;
            closing = false;
            waiting = false;
        }
    }

    void Update() {
        if (hotSpot.activeSelf) {
            // The `y > 0` test keeps an already closed door from starting a new closing phase and
            // replaying its sound.
            if (closing || (!opening && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) > distance && sprite.ClipRect.y > 0)) {
                if (!closing) {
                    t = 0;
                    closing = true;
                    opened = false;
                    // Whitespace-only sound names are skipped.
                    if(soundEventClose != null && !soundEventClose.Trim().Equals("")) {
                        SoundManager.PlayOneShot(soundEventClose, true);
                    }
                }
                Rect aux = sprite.ClipRect;
                aux.y -= Time.deltaTime * speed;
                t += Time.deltaTime;
                if (aux.y <= 0) {
                    aux.y = 0;
                }
                sprite.ClipRect = aux;
                // The phase ends by time, not by position. If `speed * duration` is below 1, a
                // later frame can start a new phase from the partial offset.
                if(t >= duration) {
                    closing = false;
                }
            } else if (opening || (!closing && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance && sprite.ClipRect.y < 1)) {
                if (!opening) {
                    t = 0;
                    opening = true;
                    if (soundEventOpen != null && !soundEventOpen.Trim().Equals("")) {
                        SoundManager.PlayOneShot(soundEventOpen, true);
                    }
                }
                Rect aux = sprite.ClipRect;
                aux.y += Time.deltaTime * speed;
                t += Time.deltaTime;
                // Full opening is the only place where a waiting wanderer is released.
                if (aux.y >= 1) {
                    aux.y = 1;
                    opened = true;
                    if (waiting) {
                        waiting = false;
                        NavegacionScript.navigation = true;
                        InterfacesCaminanteScript.interactionLock = false;
                        if (path != null) {
                            // A new list is built from the saved array, and automatic navigation
                            // resumes along it.
                            NavegacionScript.path = new List<Vector3>(path);
                            NavegacionScript.SetAuto(true);
                        }
                    }
                }
                sprite.ClipRect = aux;
                if (t >= duration) {
                    opening = false;
                }
            }
            // Triggers only once per wait: no interaction lock, the door not open, not already
            // waiting, within `distance`, and less than 0.1 apart vertically.
            if (!InterfacesCaminanteScript.interactionLock && !opened && !waiting && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance && Mathf.Abs(Globals.caminante.transform.position.y - hotSpot.transform.position.y) <= .1f) {
                waiting = true;
                path = null;
                // The current path is copied before navigation is disabled. An empty path leaves
                // `path` null, so nothing resumes later.
                if (NavegacionScript.path.Count > 0) {
                    path = NavegacionScript.path.ToArray();
                }
                NavegacionScript.navigation = false;
                InterfacesCaminanteScript.interactionLock = true;
                Globals.punteroScript.SetPuntero("Puntero-espera");
                // Chooses the idle pose from whether the wanderer stands above or below the
                // hotspot.
                if (Globals.caminante.transform.position.y > hotSpot.transform.position.y) Globals.SetIdle(); else Globals.SetIdleUp();
            }
        }
    }

}
