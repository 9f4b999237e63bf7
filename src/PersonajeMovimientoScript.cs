/*
 * Drives a character through a scripted cycle: it plays animation sequences while standing still,
 * then gives a target point to the PersonajeNavegacionScript on the character so it walks there,
 * and repeats. Update runs the sequence one entry at a time using the timer t, the entry queue in
 * currentAnimations and the current entry's duration. It does nothing while the navigation
 * component is enabled, so walking and animating never overlap. When a sequence ends, NextPoint
 * picks the next target and enables navigation, whose own Update disables it again on arrival.
 * Loop sound events are created once in Awake and stopped whenever an entry ends or a walk starts.
 */
using FMOD.Studio;
using System.Collections.Generic;
using UnityEngine;

public class PersonajeMovimientoScript : SoundEvent3D, IEventoSonido
{
    public bool disableWhileMoving;
    public NavegacionScript navegacion;
    public Transform personaje;
    public ObjetoScript objetoScript;
    public tk2dBaseSprite sprite;
    public tk2dSpriteAnimator animator;
    /// <summary>
    /// Waypoints; point holds the index of the next one NextPoint walks to, and _NEXT entries
    /// teleport the character among them.
    /// </summary>
    public Transform[] points;
    public bool randomPoints;
    public bool loop;
    [Header("Script config")]
    public bool auto = true;
    /// <summary>
    /// Each string is one sequence of entries joined by '+', each entry being name:seconds:LOOP or
    /// SHOT:index, where only the name is needed; for example "idle:2+wave:1.5:SHOT:0" plays idle
    /// for 2 seconds, then wave for 1.5 seconds with the one-shot sound sounds[0].
    /// </summary>
    public string[] animations;
    public bool randomAnimations;
    public string[] sounds;
    public string[] loopSounds;
    [HideInInspector]
    public int point;
    private PersonajeNavegacionScript nav;
    private List<string> currentAnimations;
    private string[] currentAnim;
    /// <summary>
    /// Index of the next sequence when randomAnimations is false, wrapping to 0 past the end; with
    /// random choice it holds the last index picked.
    /// </summary>
    private int anim;
    /// <summary>
    /// Seconds spent on the current entry; zero means the next entry still has to be started in
    /// Update.
    /// </summary>
    private float t;
    private float duration;
    private bool pause;
    /// <summary>
    /// Set when a new sequence is loaded, so that only its first clip is forced to restart at frame
    /// 0.
    /// </summary>
    private bool playFromZero;
    private SoundManager.SoundEvent[] oneshotEvents;
    private SoundManager.SoundEvent[] loopEvents;

    public override string[] GetEventosSonido()
    {
        List<string> strings = new List<string>(sounds);
        strings.AddRange(sounds);
        strings.AddRange(loopSounds);
        return strings.ToArray();
    }

    private void Awake()
    {
        currentAnimations = new List<string>();
        nav = personaje.GetComponent<PersonajeNavegacionScript>();

        // One loop event per loopSounds name, placed at the character's position; LOOP entries
        // index into this array, and StopEvents stops all of them.
        loopEvents = new SoundManager.SoundEvent[loopSounds.Length];
        for (int i = 0; i < loopSounds.Length; i++)
        {
            loopEvents[i] = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, loopSounds[i], SoundManager.SoundEvent.TYPE.ENTITY, 1f);
            SoundManager.Set3DAttributes(loopEvents[i], personaje.transform.position, soundOffsetY);
        }
    }

    private void OnDisable()
    {
        StopEvents();
    }

    private void Update()
    {
        //Pause
        if (objetoScript != null)
        {
            // While the scenery object is not ready or is waiting, or a menu, meditation, memento
            // or fast-forward is active, the walk is frozen once and Update returns every frame,
            // so timers and animations do not advance.
            if (!objetoScript.objetoEscenarioScript.ready || objetoScript.objetoEscenarioScript.waiting || InterfacesCaminanteScript.actionMenu || InterfacesCaminanteScript.meditation || TimeScript.doingMemento || TimeScript.doingFastForward)
            {
                if (!pause)
                {
                    pause = true;
                    nav.SetIdle();
                    nav.enabled = false;
                }
                return;
            }
        }
        // On leaving the pause, navigation resumes only if it still has path points; otherwise it
        // stays off and the sequence logic continues.
        if (pause)
        {
            pause = false;
            if (nav.path != null && nav.path.Count > 0)
            {
                nav.enabled = true;
            }
        }
        //Pause

        if (nav.enabled)
        {
            // A walk is in progress; navigation owns the character until its own Update disables
            // it on arrival.
            return;
        }

        // Start of an entry: restore the unflipped scale and, with disableWhileMoving, make the
        // object interactive again because it is standing still.
        if (t == 0)
        {
            sprite.scale = Vector3.one;
            if (disableWhileMoving && objetoScript != null)
            {
                objetoScript.SetInteractiveOnScenery(true);
            }

            // A new sequence is loaded only when the queue is empty; random choice may pick the
            // same sequence twice in a row.
            if (currentAnimations.Count == 0)
            {
                playFromZero = true;
                if (randomAnimations)
                {
                    anim = UnityEngine.Random.Range(0, animations.Length);
                    currentAnimations.AddRange(animations[anim].Split('+'));
                }
                else
                {
                    currentAnimations.AddRange(animations[anim].Split('+'));
                    anim++;
                    if (anim >= animations.Length)
                    {
                        anim = 0;
                    }
                }

            }

            // A SKIP entry takes no time: on the same frame t (0) is not below duration (0), so
            // the next entry or NextPoint follows at once.
            if (currentAnimations[0].Equals("SKIP")) {
                duration = 0.0f;
                currentAnimations.RemoveAt(0);
            }
            else
            {
                currentAnim = currentAnimations[0].Split(':');
                // Name suffixes are stripped before playing. _ROTATE only resets the z rotation
                // and can combine with one of the others, which exclude each other through the
                // else-if chain.
                if (currentAnim[0].Contains("_ROTATE"))
                {
                    base.transform.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                    currentAnim[0] = currentAnim[0].Replace("_ROTATE", "");
                }
                // _FLIPPEDY is tested before _FLIPPED because the latter is contained in the
                // former; in the other order a vertical flip would become a horizontal one with a
                // stray Y left in the clip name.
                if (currentAnim[0].Contains("_FLIPPEDY"))
                {
                    sprite.scale = new Vector3(1, -1, 1);
                    currentAnim[0] = currentAnim[0].Replace("_FLIPPEDY", "");
                }
                else if (currentAnim[0].Contains("_FLIPPED"))
                {
                    sprite.scale = new Vector3(-1, 1, 1);
                    currentAnim[0] = currentAnim[0].Replace("_FLIPPED", "");
                }
                else if (currentAnim[0].Contains("_NEXT"))
                {
                    // _NEXT moves the character instantly: to a random waypoint at a different
                    // position, to the following index, or to index 0 when looping at the end.
                    // Without loop at the last index, the index is unchanged and the character is
                    // placed on that waypoint; if point is already past the end, it is not moved.
                    if (randomPoints)
                    {
                        Vector3 previous_pos;
                        do
                        {
                            point = UnityEngine.Random.Range(0, points.Length);
                            previous_pos = personaje.transform.position;
                        } while (previous_pos.Equals(points[point].position));
                    }
                    else if (point < points.Length - 1)
                    {
                        point++;
                    }
                    else if (loop)
                    {
                        point = 0;
                    }
                    if (point < points.Length)
                    {
                        personaje.transform.position = points[point].position;
                    }
                    currentAnim[0] = currentAnim[0].Replace("_NEXT", "");
                }

                // Only the first clip of a freshly loaded sequence is forced to frame 0; later
                // entries use Play.
                if (playFromZero)
                {
                    playFromZero = false;
                    animator.PlayFromFrame(currentAnim[0], 0);
                }
                else
                {
                    animator.Play(currentAnim[0]);
                }
                currentAnimations.RemoveAt(0);

                // An empty or missing second field falls back to the clip length, for example 12
                // frames at 8 fps gives 1.5 seconds.
                if (currentAnim.Length > 1 && !currentAnim[1].Equals(""))
                {
                    duration = float.Parse(currentAnim[1]);
                }
                else
                {
                    duration = animator.CurrentClip.frames.Length / animator.CurrentClip.fps;
                }

                // Sound fields need both type and index: LOOP restarts loopEvents[index] at the
                // current position, SHOT plays sounds[index] once there, and any other type is
                // ignored.
                if (currentAnim.Length > 3)
                {
                    string type = currentAnim[2];
                    int soundId = int.Parse(currentAnim[3]);
                    if (type.Equals("LOOP"))
                    {
                        SoundManager.Set3DAttributes(loopEvents[soundId], personaje.transform.position, soundOffsetY);
                        SoundManager.StartEvent(loopEvents[soundId], SoundManager.SoundEvent.MODE.IMMEDIATE);
                    }
                    else if (type.Equals("SHOT"))
                    {
                        SoundManager.PlayOneShot3D(sounds[soundId], personaje.transform.position, soundOffsetY);
                    }
                }
            }
        }

        // After an entry's duration, the next queued entry starts with t back at 0, or, once the
        // sequence is done, auto mode walks to the next point. Without auto, Update idles here
        // until NextPoint or Reset is called.
        if (t < duration)
        {
            t = t + Time.deltaTime;
        }
        else
        {
            if (currentAnimations.Count > 0) {
                sprite.scale = Vector3.one;
                StopEvents();
                t = 0;
            }
            else if (auto)
            {
                NextPoint();
            }
        }
    }

    /// <summary>
    /// Ends the standing phase and starts a walk: loop sounds stop, the object is made
    /// non-interactive when disableWhileMoving is set, and enabling nav with a new goal triggers
    /// its path computation in OnEnable. Sequentially, point is used and then incremented. At the
    /// end, loop resets it to 0 without walking, so the next sequence plays first; without loop,
    /// this component disables itself.
    /// </summary>
    public void NextPoint()
    {
        sprite.scale = Vector3.one;
        StopEvents();
        if (disableWhileMoving && objetoScript != null)
        {
            objetoScript.SetInteractiveOnScenery(false);
        }

        if (randomPoints) {
            t = 0;
            Vector3 previous_pos;
            do
            {
                point = UnityEngine.Random.Range(0, points.Length);
                previous_pos = personaje.transform.position;
            } while (previous_pos.Equals(points[point].position));
            nav.navegacion = navegacion;
            nav.goal = points[point].position;
            nav.enabled = true;
        }
        else if (point < points.Length)
        {
            t = 0;
            nav.navegacion = navegacion;
            nav.goal = points[point].position;
            nav.enabled = true;
            point++;
        }
        else if (loop)
        {
            t = 0;
            point = 0;
        }
        else
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Halts any walk in progress: nav is disabled and, if it still had path points, the path is
    /// cleared and the character switched to idle.
    /// </summary>
    public void Stop()
    {
        if (nav != null && nav.path != null)
        {
            nav.enabled = false;
            if (nav.path.Count > 0)
            {
                nav.path.Clear();
                nav.SetIdle();
            }
        }
    }

    /// <summary>
    /// Returns to the first waypoint and the first sequence; the null check covers a call before
    /// Awake, when the list does not exist yet.
    /// </summary>
    public void Reset() {
        t = 0;
        anim = 0;
        point = 0;
        currentAnimations?.Clear();
        Stop();
    }

    private void StopEvents()
    {
        foreach (SoundManager.SoundEvent soundEvent in loopEvents)
        {
            SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);
        }
    }
}
