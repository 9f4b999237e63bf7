/*
 * Moves a character along a list of points, choosing a walking animation and a footstep direction
 * from the direction of travel and keeping a movement sound placed on it. Enabling the component
 * computes the route. With pathFinding, A* runs on a background thread over the navigation points
 * of navegacion and writes path when done, while aStarLock keeps the component alive. Otherwise
 * the path is just the goal. Update consumes path one point at a time and disables the component
 * once it is empty and no search is running, which is how callers detect arrival.
 */
using FMOD.Studio;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class PersonajeNavegacionScript : SoundEvent3D, IEventoSonido
{
    [Header("Script config")]
    public bool pathFinding;
    public tk2dBaseSprite sprite;
    public tk2dSpriteAnimator animator;
    /// <summary>
    /// Clip names per direction; a _ROTATE, _FLIPPEDY or _FLIPPED suffix is stripped and turned
    /// into a rotation or a sprite mirror in Update.
    /// </summary>
    public string up;
    public string down;
    public string left;
    public string right;
    public string idle;
    public float speed;
    public GameObject pasosObj;
    public string sonidoMovimiento;
    [HideInInspector]
    public NavegacionScript navegacion;
    [HideInInspector]
    public Vector3 goal;
    [HideInInspector]
    public List<Vector3> path; //Si pathFinding es false, se considera solamente el destino
    private IPersonajePasos pasos;
    private Vector3 start;
    private SoundManager.SoundEvent soundEvent;
    private PLAYBACK_STATE state;
    /// <summary>
    /// True while an A* search runs; it stops Update from treating the still empty path as arrival.
    /// </summary>
    private bool aStarLock;

    public override string[] GetEventosSonido() {
        return new string[] { sonidoMovimiento };
    }

    private void Awake()
    {
        aStarLock = false;
        if (pasosObj != null)
        {
            pasos = pasosObj.GetComponent<IPersonajePasos>();
        }
        // No movement sound is created for a null or blank name, so every later use checks
        // soundEvent for null.
        if (sonidoMovimiento != null && !sonidoMovimiento.Trim().Equals(""))
        {
            soundEvent = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, sonidoMovimiento, SoundManager.SoundEvent.TYPE.ENTITY, 1f);
            SoundManager.Set3DAttributes(soundEvent, this.transform.position, soundOffsetY);
        }
    }

    private void OnEnable()
    {
        // Start and goal are snapped to their nearest navigation points because the search only
        // ends on a goal that matches a node exactly.
        if (pathFinding) {
            start = navegacion.Nearest(this.transform.position, navegacion.navigationPoints);
            goal = navegacion.Nearest(goal, navegacion.navigationPoints);
            AStar(start, goal);
        }
        else
        {
            // Without path finding, the character walks in a straight line to goal, stored as a
            // one-element path.
            path.Clear();
            this.path = new List<Vector3> { goal };
        }
    }

    private void OnDisable()
    {
        if (soundEvent != null)
        {
            SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);
        }
        if (pasos != null)
        {
            pasos.StopSteps();
        }
    }

    private void Update()
    {
        if (path.Count > 0)
        {
            // Footstep animation is synchronised only while the animator is playing.
            if (animator.Playing && pasos != null) {
                pasos.SetAnimator();
            }
            Vector3 move = path[0];
            // A point counts as reached within 0.001 units in 2D; until then the character steps
            // toward it, and afterwards the point is dropped so the next one is used.
            if (Vector2.Distance((Vector2)transform.position, (Vector2)move) > 0.001f)
            {
                string str;
                float diffX = move.x - transform.position.x;
                float diffY = move.y - transform.position.y;
                // Any horizontal difference selects left or right, so up and down are used only
                // for nearly vertical moves (x within 0.00001); diagonal moves animate as sideways
                // walking.
                if (Mathf.Abs(diffX) > 0.00001f)
                {
                    if (diffX > 0)
                    {
                        str = right;
                        if (pasos != null)
                        {
                            pasos.StartSteps("right");
                        }
                    }
                    else
                    {
                        str = left;
                        if (pasos != null)
                        {
                            pasos.StartSteps("left");
                        }
                    }
                }
                else
                {
                    if (diffY > 0)
                    {
                        str = up;
                        if (pasos != null)
                        {
                            pasos.StartSteps("up");
                        }
                    }
                    else
                    {
                        str = down;
                        if (pasos != null)
                        {
                            pasos.StartSteps("down");
                        }
                    }
                }
                // Rotation is reset every frame and applied again only for _ROTATE clips.
                base.transform.localRotation = Quaternion.identity;
                if (str.Contains("_ROTATE"))
                {
                    str = str.Replace("_ROTATE", "");
                    // The angle is the slope of the move in degrees (57.29578 converts radians),
                    // signed by quadrant, plus -90 when moving right and 90 when moving left;
                    // diffX 1 and diffY 1 give 45 - 90 = -45, and diffX -1 and diffY 1 give -45 +
                    // 90 = 45.
                    float rotZ = (diffX > 0 ? 1 : -1) * (diffY > 0 ? 1 : -1) * Mathf.Atan2(Mathf.Abs(diffY), Mathf.Abs(diffX)) * 57.29578f + (diffX > 0 ? -90 : 90);
                    base.transform.localRotation = Quaternion.AngleAxis(rotZ, Vector3.forward);
                }else if (str.Contains("_FLIPPEDY"))
                {
                    str = str.Replace("_FLIPPEDY", "");
                    sprite.scale = new Vector3(1, -1, 1);
                }
                else if (str.Contains("_FLIPPED"))
                {
                    str = str.Replace("_FLIPPED", "");
                    sprite.scale = new Vector3(-1, 1, 1);
                }
                else {
                    sprite.scale = Vector3.one;
                }
                animator.Play(str);
                // Moves at most speed units per second and never overshoots the point.
                transform.position = Vector3.MoveTowards(transform.position, move, Time.deltaTime * speed);
                if (soundEvent != null)
                {
                    SoundManager.Set3DAttributes(soundEvent, this.transform.position, soundOffsetY);
                    // The sound is started only if it is not already playing, so it is not
                    // restarted every frame.
                    soundEvent.fmodEvent.getPlaybackState(out state);
                    if (!state.Equals(PLAYBACK_STATE.PLAYING))
                    {
                        SoundManager.StartEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);
                    }
                }
            }
            else
            {
                path.RemoveAt(0);
            }
        }
        else if (!aStarLock)
        {
            // Arrival or no route: steps and the movement sound stop and the component disables
            // itself, which PersonajeMovimientoScript reads through nav.enabled as the end of the
            // walk.
            if (pasos != null)
            {
                pasos.StopSteps();
            }
            if (soundEvent != null)
            {
                soundEvent.fmodEvent.getPlaybackState(out state);
                if (state.Equals(PLAYBACK_STATE.PLAYING))
                {
                    SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);
                }
            }
            this.enabled = false;
        }
    }

    //AStar-start
    private void AStar(Vector3 start, Vector3 goal)
    {
        // A search already running is not restarted. The path is cleared first, so Update waits on
        // the lock instead of walking an old route, and the position is copied because transform
        // can only be read on the main thread.
        if (!aStarLock) {
            aStarLock = true;
            path.Clear();
            Vector3 position = transform.position;
            new Thread(() =>
            {
                AStarThread(start, goal, position);
            }).Start();
        }
    }

    /// <summary>
    /// A* with 2D straight-line distance as both edge cost and heuristic: g_score holds the cost
    /// from start, f_score that cost plus the estimate to goal, and came_from the best predecessor
    /// of each node. Nodes are Vector3 keys matched by exact value.
    /// </summary>
    private void AStarThread(Vector3 start, Vector3 goal, Vector3 position)
    {
        List<Vector3> closedset = new List<Vector3>();
        List<Vector3> openset = new List<Vector3>();
        Hashtable g_score = new Hashtable();
        Hashtable f_score = new Hashtable();
        g_score[start] = 0.0f;
        f_score[start] = (float)g_score[start] + Vector2.Distance(start, goal);
        openset.Add(start);
        Hashtable came_from = new Hashtable();
        while (openset.Count > 0)
        {
            Vector3 current = GetBestNode(openset, f_score);
            // The goal counts as reached only on an exact 2D match, which holds because the goal
            // was snapped to a grid node. If no route exists the path stays empty and the lock is released.
            if (Vector2.Distance(current, goal) == 0f)
            {
                ReconstructPath(goal, came_from, position);
                aStarLock = false;
                return;
            }
            openset.Remove(current);
            closedset.Add(current);
            foreach (Vector3 neighbor in Neighbors(current))
            {
                if (closedset.Contains(neighbor))
                    continue;
                float tg = (float)g_score[current] + Vector2.Distance(current, neighbor);
                // A neighbor is updated when it is first seen or when this route to it is cheaper
                // than the recorded one.
                if (!openset.Contains(neighbor) || tg < (float)g_score[neighbor])
                {
                    came_from[neighbor] = current;
                    g_score[neighbor] = tg;
                    f_score[neighbor] = tg + Vector2.Distance(neighbor, goal);
                    if (!openset.Contains(neighbor))
                    {
                        openset.Add(neighbor);
                    }
                }
            }
        }
        // The open set ran out without reaching goal, so path stays empty and Update stops the
        // character on its next frame.
        aStarLock = false;
    }

    /// <summary>
    /// Returns the open node with the lowest f score by a linear scan; on ties, the earliest node
    /// in the list wins.
    /// </summary>
    private Vector3 GetBestNode(List<Vector3> list, Hashtable f)
    {
        Vector3 best = list[0];
        float bestF = (float)f[best];
        foreach (Vector3 current in list)
        {
            if ((float)f[current] < bestF)
            {
                best = current;
                bestF = (float)f[current];
            }
        }
        return best;
    }

    /// <summary>
    /// Every navigation point closer than stepDistance counts as adjacent, including pos itself,
    /// which the closed set then skips; each call scans all points.
    /// </summary>
    private List<Vector3> Neighbors(Vector3 pos)
    {
        List<Vector3> neighbors = new List<Vector3>();
        foreach (Vector3 node in navegacion.navigationPoints)
        {
            if (Vector2.Distance(node, pos) < navegacion.stepDistance)
            {
                neighbors.Add(node);
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Follows came_from back from goal to start and reverses the list into walking order.
    /// </summary>
    private void ReconstructPath(Vector3 goal, Hashtable cameFrom, Vector3 position)
    {
        List<Vector3> path = new List<Vector3>();
        Vector3 current = goal;
        path.Add(current);
        while (cameFrom.Contains(current))
        {
            current = (Vector3)cameFrom[current];
            path.Add(current);
        }
        path.Reverse();
        if (path.Count > 1)
        {
            // If the character already stands strictly between the first two nodes along x or y,
            // the first node is dropped so it does not walk back; for nodes (0,0) and (1,0) and
            // position (0.4,0), node (0,0) is removed.
            if ((path[0].x < position.x && position.x < path[1].x) || (path[0].x > position.x && position.x > path[1].x) || (path[0].y < position.y && position.y < path[1].y) || (path[0].y > position.y && position.y > path[1].y))
            {
                path.RemoveAt(0);
            }
        }
        // Assigning the finished list at the end leaves Update with either the cleared list or the
        // complete route.
        this.path = path;
    }
    //AStar-end

    public void SetIdle()
    {
        // Puts the character at rest: the mirror and, for _ROTATE idles, the rotation are reset,
        // the idle clip plays, and footsteps and the movement sound stop. It neither disables the
        // component nor clears path, so callers do that.
        sprite.scale = Vector3.one;
        if (idle.Contains("_ROTATE"))
        {
            base.transform.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
            animator.Play(idle.Replace("_ROTATE", ""));
        }
        else {
            animator.Play(idle);
        }
        if (pasos != null)
        {
            pasos.StopSteps();
        }
        if (soundEvent != null)
        {
            soundEvent.fmodEvent.getPlaybackState(out state);
            if (state.Equals(PLAYBACK_STATE.PLAYING))
            {
                SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);
            }
        }
    }
}
