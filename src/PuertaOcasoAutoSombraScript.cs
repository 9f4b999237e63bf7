/*
 * Opens and closes a door shadow by sliding the sprite's clip rectangle y between 0 (closed) and 1
 * (open). It opens while the scenery is HabitacionOcaso and the walker is within distance of
 * hotSpot, and closes when the walker is farther away or the scenery is Exterior, playing a
 * one-shot sound at the start of each motion. When the walker reaches the door's level before it
 * is fully open, navigation and input are suspended and the current path is saved; when the
 * opening completes they are restored and the saved path resumes. OnEnable snaps fully open only
 * in HabitacionOcaso with the walker in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuertaOcasoAutoSombraScript : MonoBehaviour, IEventoSonido
{
    public GameObject hotSpot;
    public float distance;
    public float speed = 1.0F;
    public string soundEventOpen, soundEventClose;

    private Vector3[] path;
    private tk2dClippedSprite sprite;
    private bool opened;
    private bool waiting;
    private bool opening;
    private bool closing;
    private float t;

    /// <summary>
    /// Returns both event names as set, including null or blank ones.
    /// </summary>
    public string[] GetEventosSonido()
    {
        return new string[] { soundEventOpen, soundEventClose };
    }

    private void Awake()
    {
        sprite = GetComponent<tk2dClippedSprite>();
    }

    void OnEnable()
    {
        if (hotSpot.activeSelf && Settings.scenery.Equals("Antano/Palacio/HabitacionOcaso") && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance)
        {
            Rect clipRectAux = sprite.ClipRect;
            clipRectAux.y = 1.0f;
            sprite.ClipRect = clipRectAux;
            opened = true;
            opening = false;
            closing = false;
            waiting = false;
        }
        else
        {
            Rect clipRectAux = sprite.ClipRect;
            clipRectAux.y = 0.0f;
            sprite.ClipRect = clipRectAux;
            opened = false;
            opening = false;
            closing = false;
            waiting = false;
        }
    }

    void Update()
    {
        if (hotSpot.activeSelf)
        {
            // The y bound in each condition stops an already closed or already open shadow from
            // starting a motion again. opened is cleared as soon as closing starts, which lets the
            // walker be held again on a later approach.
            if (closing || (!opening && (Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) > distance || Settings.scenery.Equals("Antano/Palacio/Exterior")) && sprite.ClipRect.y > 0.0f))
            {
                if (!closing)
                {
                    t = 0;
                    closing = true;
                    opened = false;
                    // Null or blank names skip playback.
                    if(soundEventClose != null && !soundEventClose.Trim().Equals(""))
                    {
                        SoundManager.PlayOneShot(soundEventClose);
                    }
                }
                Rect clipRectAux = sprite.ClipRect;
                // At speed 2 and deltaTime 0.016, y changes by 0.032 per frame, so a full motion
                // takes about 31 frames; overshoot is clamped to 0 or 1.
                clipRectAux.y -= Time.deltaTime * speed;
                t += Time.deltaTime;
                if (clipRectAux.y <= 0.0f)
                {
                    clipRectAux.y = 0;
                    closing = false;
                }
                sprite.ClipRect = clipRectAux;
            }
            else if (opening || (!closing && Settings.scenery.Equals("Antano/Palacio/HabitacionOcaso") && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance && sprite.ClipRect.y < 1.0f))
            {
                if (!opening)
                {
                    t = 0;
                    opening = true;
                    if (soundEventOpen != null && !soundEventOpen.Trim().Equals(""))
                    {
                        SoundManager.PlayOneShot(soundEventOpen);
                    }
                }
                Rect clipRectAux = sprite.ClipRect;
                clipRectAux.y += Time.deltaTime * speed;
                t += Time.deltaTime;
                if (clipRectAux.y >= 1.0f)
                {
                    clipRectAux.y = 1.0f;
                    opening = false;
                    opened = true;
                    // Navigation and input are released only when an opening completes while the
                    // walker is held. A saved path, if any, is copied into a new list and
                    // auto-navigation resumes.
                    if (waiting)
                    {
                        waiting = false;
                        NavegacionScript.navigation = true;
                        InterfacesCaminanteScript.interactionLock = false;
                        if (path != null)
                        {
                            NavegacionScript.path = new List<Vector3>(path);
                            NavegacionScript.SetAuto(true);
                        }
                    }
                }
                sprite.ClipRect = clipRectAux;
            }
            // Holds the walker when input is unlocked, the shadow is not fully open, no hold is
            // active, the scenery is HabitacionOcaso, and the walker is within distance and within
            // 0.1 in y of hotSpot. ToArray copies the path so it can be read back later; an empty
            // path stays null, so nothing resumes. SetIdle is used when the walker is above
            // hotSpot and SetIdleUp otherwise.
            if (!InterfacesCaminanteScript.interactionLock && !opened && !waiting && Settings.scenery.Equals("Antano/Palacio/HabitacionOcaso") && Vector2.Distance(Globals.caminante.transform.position, hotSpot.transform.position) <= distance && Mathf.Abs(Globals.caminante.transform.position.y - hotSpot.transform.position.y) <= 0.1f)
            {
                waiting = true;
                path = null;
                if (NavegacionScript.path.Count > 0)
                {
                    path = NavegacionScript.path.ToArray();
                }
                NavegacionScript.navigation = false;
                InterfacesCaminanteScript.interactionLock = true;
                Globals.punteroScript.SetPuntero("Puntero-espera");
                if (Globals.caminante.transform.position.y > hotSpot.transform.position.y)
                {
                    Globals.SetIdle();
                }
                else
                {
                    Globals.SetIdleUp();
                }
            }
        }
    }
}
