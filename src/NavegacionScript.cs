/*
 * Moves the player character across a 2D scene using painted mask textures. White pixels on the
 * path mask block movement, and its other colours select footstep effects. A second mask narrows
 * the walkable grid into object points, and an optional third mask encodes slopes by colour. Init
 * loads the walkable grid from saved scenery data, or computes and saves it, and that grid feeds
 * an A* search run on a worker thread when the player clicks or an object target is requested.
 * Update follows the resulting waypoint list, while FixedUpdate handles key or forced movement by
 * probing one physics step ahead and sliding along slopes. Much of the control state is static and
 * shared with other scripts, so Init must run before SetAuto or any search touches the static path
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// OnEnable makes each instance the active scenery in Globals, and GetStepsByColor reads the path
/// mask through that reference.
/// </summary>
public class NavegacionScript : MonoBehaviour
{
    public string identificador;
    public string escenario;
    /// <summary>
    /// Grid spacing in world units along x and y. Init also derives stepDistance and the per-axis
    /// step from it, so changing it changes both the neighbour reach of the search and the keyboard
    /// target direction.
    /// </summary>
    public Vector2 pointDistance = new Vector2(0.15f, 0.12f);
    /// <summary>
    /// The four margins are world units around the walker's position. Init truncates each to whole
    /// texture pixels (0.10 gives 10), and IsPositionAllowed scans that box on the path mask and
    /// over visible obstacles.
    /// </summary>
    public float collisionMarginLeft = 0.10f;
    public float collisionMarginRight = 0.09f;
    public float collisionMarginTop = 0.02f;
    public float collisionMarginBottom = 0.04f;
    /// <summary>
    /// Passed to SoundManager.ModeReverb each time this scenery is enabled.
    /// </summary>
    public bool reverb;

    /// <summary>
    /// Path mask. White pixels are blocked, and non-white colours are read by GetStepsByColor. Its
    /// bounds anchor the world-to-pixel mapping used by IsPositionAllowed.
    /// </summary>
    public SpriteRenderer caminos;
    /// <summary>
    /// Object mask, tested like the path mask but only to filter the walkable grid into
    /// objectPoints.
    /// </summary>
    public SpriteRenderer objetos;
    /// <summary>
    /// Optional slope mask. When it is null, GetDiagonalStep reports no slope everywhere and grid
    /// points are never re-centred.
    /// </summary>
    public SpriteRenderer diagonales;
    /// <summary>
    /// World positions appended to the grid with z set to 0 and no mask check at all.
    /// </summary>
    public Transform[] extraNavigationPoints;

    /// <summary>
    /// Read by CreateDebugPoints: one marker per grid point, tinted green when the point is also an
    /// object point and debugObjPoints is set.
    /// </summary>
    public bool debugNavPoints = false;
    public bool debugObjPoints = false;
    /// <summary>
    /// Obstacles that block only while IsVisibleOnScenery returns true. They are checked live by
    /// IsPositionAllowed, AStar and Nearest, not baked into the cached grid.
    /// </summary>
    public ObjetoScript[] pathColliders;
    /// <summary>
    /// Cached walkable grid filled by ResetNavigationPoints. Each search works on a copy that
    /// leaves out points covered by visible obstacles.
    /// </summary>
    [HideInInspector]
    public List<Vector3> navigationPoints;
    /// <summary>
    /// Subset of the grid that passes the object mask with margins. It is cached under its own key.
    /// </summary>
    [HideInInspector]
    public List<Vector3> objectPoints;
    /// <summary>
    /// Neighbour reach for the search: the grid diagonal rounded up to hundredths. With the default
    /// spacing the diagonal 0.192 becomes 0.20, so the eight surrounding grid points count as
    /// neighbours.
    /// </summary>
    [HideInInspector]
    public float stepDistance;
    /// <summary>
    /// Enables mouse clicks in Update and key movement in FixedUpdate.
    /// </summary>
    [NonSerialized]
    public static bool navigation;
    /// <summary>
    /// Scripted walking. Update follows the path without reading clicks or setting the pointer, and
    /// SetAuto(false) clears it.
    /// </summary>
    [NonSerialized]
    public static bool autoNavigation;
    /// <summary>
    /// While set, FixedUpdate moves in the directions named by the force flags instead of reading
    /// keys. It stops once movement is blocked or no direction remains, and then all five flags are
    /// cleared.
    /// </summary>
    [NonSerialized]
    public static bool forcedNavigation;
    [NonSerialized]
    public static bool forceUp;
    [NonSerialized]
    public static bool forceDown;
    [NonSerialized]
    public static bool forceLeft;
    [NonSerialized]
    public static bool forceRight;
    /// <summary>
    /// When set, the probes in FixedUpdate and the Stairs methods accept positions that the masks
    /// and obstacles reject.
    /// </summary>
    [NonSerialized]
    public static bool skipPositionCheck;
    /// <summary>
    /// When above zero, path following stops once the walker is within this distance of objectPos,
    /// even with waypoints left. SetAuto(false) resets it to 0.
    /// </summary>
    [NonSerialized]
    public static float maxDistance;
    /// <summary>
    /// One-shot flag: ReconstructPath appends objectPos after the grid goal and then clears it.
    /// </summary>
    [NonSerialized]
    public static bool accuracy;
    /// <summary>
    /// Target position for object requests, the maxDistance test and the accuracy waypoint.
    /// </summary>
    [NonSerialized]
    public static Vector3 objectPos;
    /// <summary>
    /// One-shot request consumed by the next Update that passes the navigation checks. It starts a
    /// search toward the grid point nearest objectPos.
    /// </summary>
    [NonSerialized]
    public static bool gotoObject;
    /// <summary>
    /// Waypoints still to reach, front first. The worker thread replaces the whole list in
    /// ReconstructPath, and Update removes each reached point.
    /// </summary>
    [NonSerialized]
    public static List<Vector3> path;
    /// <summary>
    /// Named surface colours, rebuilt by every Init.
    /// </summary>
    [NonSerialized]
    public static Dictionary<string, Color> colors;
    /// <summary>
    /// Colour name that GetStepsByColor treats as a match even when the pixel does not match it.
    /// </summary>
    [NonSerialized]
    public static string forceFx;
    /// <summary>
    /// Set by AStar and cleared by the worker thread when the search ends. While it is set, new
    /// searches, key movement and pointer updates are skipped.
    /// </summary>
    private static bool aStarLock;
    /// <summary>
    /// True while a path is being followed. FixedUpdate only moves or idles the walker when it is
    /// false.
    /// </summary>
    private static bool auto;
    /// <summary>
    /// Set by a double click. It keeps path following at fastSpeed until a new click or
    /// SetAuto(false).
    /// </summary>
    private static bool walkFast;
    /// <summary>
    /// Walking speeds in world units per second. fastAnim scales the clip frame rate in fast mode.
    /// </summary>
    private readonly float speed = 0.5f;
    private readonly float fastSpeed = 0.85f;
    private readonly float fastAnim = 1.33333333333333333333f;
    /// <summary>
    /// Seconds within which a second click counts as a double click.
    /// </summary>
    private readonly float doubleClick = 0.50f;
    /// <summary>
    /// Unit-like direction in hundredths, with the longer axis at 0.01. Callers multiply by 100, so
    /// with the default spacing a key move aims 1 unit on x or 0.8 on y.
    /// </summary>
    private Vector2 step;
    private Texture2D objTexture;
    private Texture2D patTexture;
    private Texture2D diagTexture;
    /// <summary>
    /// Collision margins converted to texture pixels by Init.
    /// </summary>
    private int marginLeft;
    private int marginRight;
    private int marginTop;
    private int marginBottom;
    /// <summary>
    /// 0 means no click is pending. Otherwise it holds the seconds since the first click and is
    /// advanced in Update.
    /// </summary>
    private float clickTime;

    /// <summary>
    /// Reads the mask textures, resets the static search state and derived sizes, then loads or
    /// builds the grid. Must run before anything reads path, colors or the grid.
    /// </summary>
    public void Init()
    {
        patTexture = caminos.sprite.texture;
        objTexture = objetos.sprite.texture;
        if (diagonales != null)
        {
            diagTexture = diagonales.sprite.texture;
        }
        path = new List<Vector3>();
        aStarLock = false;
        // Default spacing (0.15, 0.12): sqrt(0.0369) ≈ 0.1921, times 100 is 19.21, rounded up to
        // 20, giving 0.20.
        stepDistance = Mathf.Ceil(Mathf.Sqrt((pointDistance.x * pointDistance.x) + (pointDistance.y * pointDistance.y)) * 100.00f) / 100.00f;
        // The longer axis gets 0.01 and the other keeps the spacing ratio, for example 0.12 / 0.15
        // / 100 = 0.008.
        if (pointDistance.x > pointDistance.y)
        {
            step = new Vector2(0.01f, pointDistance.y / pointDistance.x / 100.00f);
        }
        else
        {
            step = new Vector2(pointDistance.x / pointDistance.y / 100.00f, 0.01f);
        }

        // Truncating casts. With the defaults the margin box spans 10 + 9 + 1 = 20 pixels by 4 + 2
        // + 1 = 7 pixels, so it takes 140 pixel reads.
        marginLeft = (int)(collisionMarginLeft * 100.00f);
        marginRight = (int)(collisionMarginRight * 100.00f);
        marginTop = (int)(collisionMarginTop * 100.00f);
        marginBottom = (int)(collisionMarginBottom * 100.00f);

        colors = new Dictionary<string, Color> {
            {"blue", new Color(0,0,1)},
            {"orange", new Color(1,0.50f,0)},
            {"magenta", new Color(1,0,1)},
            {"yellow", new Color(1,1,0)},
            {"green", new Color(0,1,0)},
            {"red", new Color(1,0,0)},
            {"cyan", new Color(0,1,1)}
        };
        // Runs last because computing the grid needs the margins and textures set above.
        ResetNavigationPoints();
    }

    /// <summary>
    /// Loads each list from saved scenery data keyed by identificador, or computes and saves it
    /// when nothing is stored. Object points are derived from navigationPoints, so that list is
    /// filled first. A cached grid with no cached object list yields object points taken from the
    /// cached grid.
    /// </summary>
    public void ResetNavigationPoints()
    {
        navigationPoints = new List<Vector3>();
        objectPoints = new List<Vector3>();

        List<SerializableSettings.Vector3> savedNavigationPoints = Settings.GetSceneryData("navigationMatrix_" + identificador);

        // An empty saved list counts as not cached, so a scene with no walkable points is
        // recomputed on every reset.
        if (savedNavigationPoints.Count == 0)
        {
            CalculateNavigationPoints();
        }
        else
        {
            foreach (SerializableSettings.Vector3 point in savedNavigationPoints)
            {
                navigationPoints.Add(point.ToUnityVector3());
            }
        }

        List<SerializableSettings.Vector3> savedObjectPoints = Settings.GetSceneryData("objectMatrix_" + identificador);
        if (savedObjectPoints.Count == 0)
        {
            CalculateObjectPoints();
        }
        else
        {
            foreach (SerializableSettings.Vector3 point in savedObjectPoints)
            {
                objectPoints.Add(point.ToUnityVector3());
            }
        }

        // Markers are rebuilt after both lists are ready, because the green tint needs
        // objectPoints.
        CreateDebugPoints();
    }

    /// <summary>
    /// Samples the path sprite's bounds column by column, left to right and top to bottom. It keeps
    /// the points whose margin box is clear of white pixels and ignores path colliders; AStar and
    /// Nearest filter those out when a search starts.
    /// </summary>
    public void CalculateNavigationPoints()
    {
        Debug.Log(identificador + " > Calculating navigation points");
        float minX = caminos.bounds.min.x;
        float minY = caminos.bounds.min.y;
        float maxX = caminos.bounds.max.x;
        float maxY = caminos.bounds.max.y;

        List<SerializableSettings.Vector3> pointsToSave = new List<SerializableSettings.Vector3>();

        for (float x = minX; x < maxX; x += pointDistance.x)
        {
            for (float y = maxY; y > minY; y -= pointDistance.y)
            {
                Vector3 point = new Vector3(x, y);
                if (IsPositionAllowed(point, true, true))
                {
                    // On a slope the grid point is replaced by the centre of its slope band.
                    // Several grid points can map to one centre, and Contains keeps only the
                    // first.
                    if (diagonales != null && IsDiagonalPath(point))
                    {
                        Vector3 diagPoint = GetDiagonalPoint(point);
                        if (!navigationPoints.Contains(diagPoint))
                        {
                            navigationPoints.Add(diagPoint);
                            pointsToSave.Add(new SerializableSettings.Vector3(diagPoint));
                        }
                    }
                    else
                    {
                        navigationPoints.Add(point);
                        pointsToSave.Add(new SerializableSettings.Vector3(point));
                    }
                }
            }
        }

        // Extra points skip every mask check and are saved along with the rest.
        foreach (Transform point in extraNavigationPoints)
        {
            Vector3 extraPoint = new Vector3(point.position.x, point.position.y, 0);
            navigationPoints.Add(extraPoint);
            pointsToSave.Add(new SerializableSettings.Vector3(extraPoint));
        }

        // After saving, the next ResetNavigationPoints for this identificador loads the grid
        // instead of recomputing it.
        Settings.SetSceneryData("navigationMatrix_" + identificador, pointsToSave);
        Settings.SaveSceneriesData();
    }

    /// <summary>
    /// Keeps navigation points whose margin box on the object mask has no white pixel, in grid
    /// order, and saves them under their own key.
    /// </summary>
    public void CalculateObjectPoints()
    {
        Debug.Log(identificador + " > Calculating objects points");
        List<SerializableSettings.Vector3> pointsToSave = new List<SerializableSettings.Vector3>();
        foreach (Vector3 point in navigationPoints)
        {
            if (IsObjectAllowed(point, true))
            {
                objectPoints.Add(point);
                pointsToSave.Add(new SerializableSettings.Vector3(point));
            }
        }

        Settings.SetSceneryData("objectMatrix_" + identificador, pointsToSave);
        Settings.SaveSceneriesData();
    }

    /// <summary>
    /// Every child of the path sprite is destroyed, not only earlier markers. With debugNavPoints
    /// off, the method only clears.
    /// </summary>
    public void CreateDebugPoints()
    {
        // Destroy is deferred to the end of the frame, so old children still exist while the new
        // markers are parented.
        foreach (Transform child in caminos.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        if (debugNavPoints)
        {
            foreach (Vector3 point in navigationPoints)
            {
                GameObject entity = (GameObject)Instantiate(Globals.pointPrefab);
                entity.transform.SetParent(caminos.transform, false);
                // The marker is parented without keeping its world position, then placed directly
                // on the grid point.
                entity.transform.position = point;

                if (debugObjPoints && objectPoints.Contains(point))
                {
                    entity.GetComponent<SpriteRenderer>().color = Color.green;
                }
            }
        }
    }

    /// <summary>
    /// Makes this scenery the active one for Globals and Settings, applies its reverb setting and
    /// records achievement progress for it.
    /// </summary>
    void OnEnable()
    {
        Globals.navegacionEscenarioActivo = this;
        Settings.scenery = escenario;
        SoundManager.ModeReverb(reverb);

        AchievementsManager.AddProgress("LOGRO_ESCENARIOS", EscenariosScript.dictionary[escenario].textId);
        AchievementsManager.AddProgress("LOGRO_EXPLORADOR", escenario);
        AchievementsManager.AddProgress("LOGRO_ESC_SECRETOS", escenario);
    }

    /// <summary>
    /// Handles double-click timing, click and object searches, and stepping along the path with
    /// Time.deltaTime. Key movement lives in FixedUpdate.
    /// </summary>
    void Update()
    {
        // A first click sets clickTime to that frame's deltaTime and later frames add to it. Past
        // 0.5 s the timer resets and fast walking is cancelled.
        if (clickTime > doubleClick)
        {
            clickTime = 0;
            walkFast = false;
        }
        else if (clickTime > 0)
        {
            clickTime += Time.deltaTime;
        }

        // Refreshes the walker's animator in any movement mode while the walker is not idle,
        // except in the astral plane.
        if (navigation || autoNavigation || forcedNavigation)
        {
            if (!Globals.IsIdle() && !CaminanteObjetosScript.planoAstral)
            {
                Globals.caminantePasos.SetAnimator();
            }
        }

        // Mouse handling is skipped while the pointer is over the developer panel or the top bar,
        // but autoNavigation still runs. When neither applies, the else branch ends path following
        // on every such frame.
        if ((navigation && !DevController.mouseOverDevPanel && !BarraSuperiorScript.mouseOverTopbar) || autoNavigation)
        {
            Vector3 mousePos = Globals.GetMousePosition();
            bool valid = false;

            if (!autoNavigation)
            {
                // Checks only the pixel under the pointer and the obstacles at that exact point,
                // without margins. A click can therefore land where the walker would not fit, and
                // the search then heads for the nearest grid point.
                valid = IsPositionAllowed(mousePos, false);
                // While a search runs, the waiting pointer set by AStar stays, and an object under
                // the mouse keeps its own pointer.
                if (!aStarLock && !Globals.mouseOverObject)
                {
                    if (valid)
                    {
                        Globals.punteroScript.SetPuntero("Puntero");
                    }
                    else
                    {
                        Globals.punteroScript.SetPuntero("Puntero-error");
                    }
                }
            }

            // An object request wins over a click in the same frame. If the interaction lock is
            // already held, lockInteraction is false and the worker leaves that lock as it is.
            if (gotoObject)
            {
                gotoObject = false;
                SetAuto(true);
                StartCoroutine(AStar(Nearest(Globals.caminante.transform.position, navigationPoints), Nearest(objectPos, navigationPoints), !autoNavigation && !InterfacesCaminanteScript.interactionLock));
            }
            else
            {
                if (!autoNavigation && InputManager.MouseLeftClick() && valid)
                {
                    // A first click starts a search from the grid point nearest the walker to the
                    // one nearest the pointer. If a search is already running, AStar returns at
                    // once, but the timer and auto mode are still set.
                    if (clickTime == 0)
                    {
                        clickTime = Time.deltaTime;
                        walkFast = false;
                        gotoObject = false;
                        SetAuto(true);

                        StartCoroutine(AStar(Nearest(Globals.caminante.transform.position, navigationPoints), Nearest(mousePos, navigationPoints), true));
                    }
                    else if (clickTime <= doubleClick)
                    {
                        clickTime = 0;
                        walkFast = true;
                    }
                }
            }

            // The path is empty from the moment a search starts until the worker hands over its
            // result, so the walker stands still in between.
            if (auto)
            {
                if (maxDistance > 0 && Vector2.Distance(objectPos, Globals.caminante.transform.position) <= maxDistance)
                {
                    SetAuto(false);
                    Globals.caminantePasos.StopSteps();
                    return;
                }

                if (path.Count > 0)
                {
                    Vector3 currentDir = path[0];
                    // The exact comparison works because MoveTowards returns the target itself
                    // once it is within one frame's travel.
                    if (!Globals.caminante.transform.position.Equals(currentDir))
                    {
                        string animationName;
                        string stepsDir;

                        float plainX = currentDir.x - Globals.caminante.transform.position.x;
                        float plainY = currentDir.y - Globals.caminante.transform.position.y;

                        DiagonalStep diagStep = GetDiagonalStep(Globals.caminante.transform.position);

                        // Chooses a vertical animation when there is no horizontal offset, or when
                        // the walker stands on a vertical slope and also has a vertical offset.
                        // For example, an offset of (0.1, 0.05) off any slope picks Right.
                        if (Mathf.Abs(plainX) <= 0.00001f || ((Mathf.Abs(plainY) > 0.00001f) && diagStep != null && diagStep.on && diagStep.mode == DiagonalStep.VERTICAL))
                        {
                            //MOVING UP OR DOWN
                            if (plainY > 0)
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Up";
                                stepsDir = "up";
                            }
                            else
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Down";
                                stepsDir = "down";
                            }
                        }
                        else
                        {
                            //MOVING RIGHT OR LEFT
                            if (plainX > 0)
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Right";
                                stepsDir = "right";
                            }
                            else
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Left";
                                stepsDir = "left";
                            }
                        }

                        Globals.FlipWanderer(false);

                        // Fast mode (Shift or a double click) applies to clicked paths, never to
                        // autoNavigation. It scales the clip rate by fastAnim and moves at
                        // fastSpeed.
                        if (!autoNavigation && (InputManager.Shift() || walkFast))
                        {
                            stepsDir += "_FAST";
                            if (!CaminanteObjetosScript.planoAstral)
                            {
                                Globals.caminantePasos.StartSteps(stepsDir);
                            }
                            Globals.caminanteAnimator.Play(animationName);
                            Globals.caminanteAnimator.ClipFps = Globals.caminanteAnimator.CurrentClip.fps * fastAnim;
                            Globals.caminante.transform.position = Vector3.MoveTowards(Globals.caminante.transform.position, currentDir, Time.deltaTime * fastSpeed);
                        }
                        else
                        {
                            if (!CaminanteObjetosScript.planoAstral)
                            {
                                Globals.caminantePasos.StartSteps(stepsDir);
                            }
                            Globals.caminanteAnimator.Play(animationName);
                            // Writing 0 undoes the scaled rate written by the fast branch.
                            Globals.caminanteAnimator.ClipFps = 0;
                            Globals.caminante.transform.position = Vector3.MoveTowards(Globals.caminante.transform.position, currentDir, Time.deltaTime * speed);
                        }
                    }
                    else
                    {
                        // A reached waypoint is dropped, and the next frame steers toward the
                        // following one. Emptying the list ends auto mode and the footsteps.
                        path.RemoveAt(0);
                        if (path.Count == 0)
                        {
                            SetAuto(false);
                            Globals.caminantePasos.StopSteps();
                        }
                    }
                }
            }
        }
        else
        {
            SetAuto(false);
        }
    }

    /// <summary>
    /// Key and forced movement, skipped while a search runs. Directions are read in the order left,
    /// right, up, down, and each edits dir, the target about one unit away. A blocked probe stops
    /// the later directions. Left with Up gives a diagonal target, Right overrides Left on x, and
    /// Down overrides Up on y.
    /// </summary>
    void FixedUpdate()
    {
        if (navigation || forcedNavigation)
        {
            if (!aStarLock)
            {
                Vector2 next;
                Vector2 current = (Vector2)Globals.caminante.transform.position;
                // dir starts equal to current. If no direction changes it, the walker is set idle
                // below.
                Vector2 dir = current;
                DiagonalStep diagStep = null;

                bool blocked = false;

                // Escape ends any path following unless movement is forced.
                if (InputManager.Escape() && !forcedNavigation)
                {
                    SetAuto(false);
                }

                if ((InputManager.Left() && !forcedNavigation) || forceLeft)
                {
                    SetAuto(false);
                    dir.x = current.x - step.x * 100;
                    // The probe is one physics step ahead at fastSpeed, whichever speed is then
                    // used to move.
                    next = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * fastSpeed);
                    // GetDiagonalStep never returns null, so its fields are read without a check.
                    diagStep = GetDiagonalStep(next);

                    // A horizontal slope under the probe sends Left along it. On a vertical slope,
                    // Left follows the slope only when Up or Down is also held; otherwise the
                    // plain mask check decides.
                    if (diagStep.on && diagStep.mode == DiagonalStep.HORIZONTAL)
                    {
                        StairsLeft(ref diagStep, ref dir, ref current, ref next);
                    }
                    else
                    {
                        if (diagStep.on && diagStep.mode == DiagonalStep.VERTICAL && ((InputManager.Up() && !forcedNavigation) || forceUp || (InputManager.Down() && !forcedNavigation) || forceDown))
                        {
                            if ((InputManager.Up() && !forcedNavigation) || forceUp)
                            {
                                StairsUp(ref diagStep, ref dir, ref current, ref next);
                            }
                            if ((InputManager.Down() && !forcedNavigation) || forceDown)
                            {
                                StairsDown(ref diagStep, ref dir, ref current, ref next);
                            }
                        }
                        else
                        {
                            // A failed check marks the move blocked, which skips the remaining
                            // directions and idles the walker.
                            if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                            {
                                blocked = true;
                            }
                        }
                    }
                }

                if (!blocked)
                {
                    if ((InputManager.Right() && !forcedNavigation) || forceRight)
                    {
                        SetAuto(false);
                        // Mirror of the left case for the opposite direction.
                        dir.x = current.x + step.x * 100;
                        next = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * fastSpeed);
                        diagStep = GetDiagonalStep(next);

                        if (diagStep.on && diagStep.mode == DiagonalStep.HORIZONTAL)
                        {
                            StairsRight(ref diagStep, ref dir, ref current, ref next);
                        }
                        else
                        {
                            if (diagStep.on && diagStep.mode == DiagonalStep.VERTICAL && ((InputManager.Up() && !forcedNavigation) || forceUp || (InputManager.Down() && !forcedNavigation) || forceDown))
                            {
                                if ((InputManager.Up() && !forcedNavigation) || forceUp)
                                {
                                    StairsUp(ref diagStep, ref dir, ref current, ref next);
                                }
                                if ((InputManager.Down() && !forcedNavigation) || forceDown)
                                {
                                    StairsDown(ref diagStep, ref dir, ref current, ref next);
                                }
                            }
                            else
                            {
                                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                                {
                                    blocked = true;
                                }
                            }
                        }
                    }
                }

                if (!blocked)
                {
                    if ((InputManager.Up() && !forcedNavigation) || forceUp)
                    {
                        SetAuto(false);
                        // For Up and Down the roles swap: a vertical slope redirects them, and a
                        // horizontal one does so only when Left or Right is also held.
                        dir.y = current.y + step.y * 100;
                        next = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * fastSpeed);
                        diagStep = GetDiagonalStep(next);

                        if (diagStep.on && diagStep.mode == DiagonalStep.VERTICAL)
                        {
                            StairsUp(ref diagStep, ref dir, ref current, ref next);
                        }
                        else
                        {
                            if (diagStep.on && diagStep.mode == DiagonalStep.HORIZONTAL && ((InputManager.Left() && !forcedNavigation) || forceLeft || (InputManager.Right() && !forcedNavigation) || forceRight))
                            {
                                if ((InputManager.Left() && !forcedNavigation) || forceLeft)
                                {
                                    StairsLeft(ref diagStep, ref dir, ref current, ref next);
                                }
                                if ((InputManager.Right() && !forcedNavigation) || forceRight)
                                {
                                    StairsRight(ref diagStep, ref dir, ref current, ref next);
                                }
                            }
                            else
                            {
                                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                                {
                                    blocked = true;
                                }
                            }
                        }
                    }
                }

                if (!blocked)
                {
                    if ((InputManager.Down() && !forcedNavigation) || forceDown)
                    {
                        SetAuto(false);
                        dir.y = current.y - step.y * 100;
                        next = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * fastSpeed);
                        diagStep = GetDiagonalStep(next);

                        if (diagStep.on && diagStep.mode == DiagonalStep.VERTICAL)
                        {
                            StairsDown(ref diagStep, ref dir, ref current, ref next);
                        }
                        else
                        {
                            if (diagStep.on && diagStep.mode == DiagonalStep.HORIZONTAL && ((InputManager.Left() && !forcedNavigation) || forceLeft || (InputManager.Right() && !forcedNavigation) || forceRight))
                            {
                                if ((InputManager.Left() && !forcedNavigation) || forceLeft)
                                {
                                    StairsLeft(ref diagStep, ref dir, ref current, ref next);
                                }
                                if ((InputManager.Right() && !forcedNavigation) || forceRight)
                                {
                                    StairsRight(ref diagStep, ref dir, ref current, ref next);
                                }
                            }
                            else
                            {
                                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                                {
                                    blocked = true;
                                }
                            }
                        }
                    }
                }

                // While a path is being followed, this block is skipped and Update alone moves the
                // walker. Any direction key calls SetAuto(false) first, so keys always take over.
                if (!auto)
                {
                    // A blocked probe, or no direction at all, stops the walker. It also ends
                    // forced movement by clearing every force flag.
                    if (blocked || dir.Equals(current))
                    {
                        if (forcedNavigation)
                        {
                            forceLeft = false;
                            forceRight = false;
                            forceUp = false;
                            forceDown = false;
                            forcedNavigation = false;
                        }
                        Globals.SetIdle();
                    }
                    else
                    {
                        string animationName;
                        string stepsDir;

                        float plainX = dir.x - current.x;
                        float plainY = dir.y - current.y;

                        // Same animation choice as in Update, using the slope found by the last
                        // direction probed.
                        if (Mathf.Abs(plainX) <= 0.00001f || ((Mathf.Abs(plainY) > 0.00001f) && diagStep != null && diagStep.on && diagStep.mode == DiagonalStep.VERTICAL))
                        {
                            //MOVING UP OR DOWN
                            if (plainY > 0)
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Up";
                                stepsDir = "up";
                            }
                            else
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Down";
                                stepsDir = "down";
                            }
                        }
                        else
                        {
                            //MOVING RIGHT OR LEFT
                            if (plainX > 0)
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Right";
                                stepsDir = "right";
                            }
                            else
                            {
                                animationName = (CaminanteObjetosScript.planoAstral ? "Astral" : "Walking") + "/Left";
                                stepsDir = "left";
                            }
                        }

                        Globals.FlipWanderer(false);
                        Globals.caminanteAnimator.Play(animationName);
                        // Shift selects fast walking for keys, never for forced movement.
                        if (!forcedNavigation && InputManager.Shift())
                        {
                            Globals.caminanteAnimator.ClipFps = Globals.caminanteAnimator.CurrentClip.fps * fastAnim;
                            stepsDir += "_FAST";
                            if (!CaminanteObjetosScript.planoAstral)
                            {
                                Globals.caminantePasos.StartSteps(stepsDir);
                            }
                            Globals.caminante.transform.position = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * fastSpeed);
                        }
                        else
                        {
                            Globals.caminanteAnimator.ClipFps = 0;
                            if (!CaminanteObjetosScript.planoAstral)
                            {
                                Globals.caminantePasos.StartSteps(stepsDir);
                            }
                            Globals.caminante.transform.position = Vector3.MoveTowards(Globals.caminante.transform.position, dir, Time.fixedDeltaTime * speed);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries targets in order: along the slope, a plain step left, a plain vertical step toward the
    /// slope's matching side, and finally staying put. Each try is probed one fixed step ahead.
    /// Example: slope (0.01, 0.005) rising to the right gives a first target 1 left and 0.5 down.
    /// </summary>
    private void StairsLeft(ref DiagonalStep diagStep, ref Vector2 ndir, ref Vector2 cdir, ref Vector2 next)
    {
        if (diagStep.updir == DiagonalStep.RIGHT)
        {
            ndir.x = cdir.x - (diagStep.x * 100);
            ndir.y = cdir.y - (diagStep.y * 100);
        }
        else
        {
            ndir.x = cdir.x - (diagStep.x * 100);
            ndir.y = cdir.y + (diagStep.y * 100);
        }

        next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
        if (!IsPositionAllowed(next, true) && !skipPositionCheck)
        {
            ndir.x = cdir.x - (step.x * 100);
            ndir.y = cdir.y;
            next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
            if (!IsPositionAllowed(next, true) && !skipPositionCheck)
            {
                ndir.x = cdir.x;
                if (diagStep.updir == DiagonalStep.RIGHT)
                {
                    ndir.y = cdir.y - (step.y * 100);
                }
                else
                {
                    ndir.y = cdir.y + (step.y * 100);
                }
                next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                {
                    // Staying put leaves dir equal to current, which idles the walker unless a
                    // later direction changes dir.
                    ndir = cdir;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of StairsLeft. On a slope rising to the right it goes up and to the right, then falls
    /// back to a plain step right, then a step up, then staying put.
    /// </summary>
    private void StairsRight(ref DiagonalStep diagStep, ref Vector2 ndir, ref Vector2 cdir, ref Vector2 next)
    {
        if (diagStep.updir == DiagonalStep.RIGHT)
        {
            ndir.x = cdir.x + (diagStep.x * 100);
            ndir.y = cdir.y + (diagStep.y * 100);
        }
        else
        {
            ndir.x = cdir.x + (diagStep.x * 100);
            ndir.y = cdir.y - (diagStep.y * 100);
        }
        next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
        if (!IsPositionAllowed(next, true) && !skipPositionCheck)
        {
            ndir.x = cdir.x + (step.x * 100);
            ndir.y = cdir.y;
            next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
            if (!IsPositionAllowed(next, true) && !skipPositionCheck)
            {
                ndir.x = cdir.x;
                if (diagStep.updir == DiagonalStep.RIGHT)
                {
                    ndir.y = cdir.y + (step.y * 100);
                }
                else
                {
                    ndir.y = cdir.y - (step.y * 100);
                }
                next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                {
                    ndir = cdir;
                }
            }
        }
    }

    /// <summary>
    /// Climbs a vertical slope toward its high side, then falls back to straight up, then sideways
    /// toward the high side, then staying put. Example: slope (0.005, 0.01) rising to the left
    /// gives a first target 0.5 left and 1 up.
    /// </summary>
    private void StairsUp(ref DiagonalStep diagStep, ref Vector2 ndir, ref Vector2 cdir, ref Vector2 next)
    {
        if (diagStep.updir == DiagonalStep.RIGHT)
        {
            ndir.x = cdir.x + (diagStep.x * 100);
            ndir.y = cdir.y + (diagStep.y * 100);
        }
        else
        {
            ndir.x = cdir.x - (diagStep.x * 100);
            ndir.y = cdir.y + (diagStep.y * 100);
        }

        next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
        if (!IsPositionAllowed(next, true) && !skipPositionCheck)
        {
            ndir.x = cdir.x;
            ndir.y = cdir.y + (step.y * 100);
            next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
            if (!IsPositionAllowed(next, true) && !skipPositionCheck)
            {
                ndir.y = cdir.y;
                if (diagStep.updir == DiagonalStep.RIGHT)
                {
                    ndir.x = cdir.x + (step.x * 100);
                }
                else
                {
                    ndir.x = cdir.x - (step.x * 100);
                }
                next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                {
                    ndir = cdir;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of StairsUp toward the slope's low side: along the slope, then straight down, then
    /// sideways toward the low side, then staying put.
    /// </summary>
    private void StairsDown(ref DiagonalStep diagStep, ref Vector2 ndir, ref Vector2 cdir, ref Vector2 next)
    {
        if (diagStep.updir == DiagonalStep.RIGHT)
        {
            ndir.x = cdir.x - (diagStep.x * 100);
            ndir.y = cdir.y - (diagStep.y * 100);
        }
        else
        {
            ndir.x = cdir.x + (diagStep.x * 100);
            ndir.y = cdir.y - (diagStep.y * 100);
        }

        next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
        if (!IsPositionAllowed(next, true) && !skipPositionCheck)
        {
            ndir.x = cdir.x;
            ndir.y = cdir.y - (step.y * 100);
            next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
            if (!IsPositionAllowed(next, true) && !skipPositionCheck)
            {
                ndir.y = cdir.y;
                if (diagStep.updir == DiagonalStep.RIGHT)
                {
                    ndir.x = cdir.x - (step.x * 100);
                }
                else
                {
                    ndir.x = cdir.x + (step.x * 100);
                }
                next = Vector3.MoveTowards(Globals.caminante.transform.position, ndir, Time.fixedDeltaTime * fastSpeed);
                if (!IsPositionAllowed(next, true) && !skipPositionCheck)
                {
                    ndir = cdir;
                }
            }
        }
    }

    /// <summary>
    /// Maps world to pixel by subtracting the path sprite's lower-left bound, multiplying by 100
    /// and truncating. For example, x 2.347 with min.x -1.0 gives pixel 334. Pixels outside the
    /// texture are resolved by its wrap mode.
    /// </summary>
    public bool IsPositionAllowed(Vector3 pos, bool checkMargins, bool ignorePathColliders = false)
    {
        int posX = (int)((pos.x - caminos.bounds.min.x) * 100);
        int posY = (int)((pos.y - caminos.bounds.min.y) * 100);

        // With margins, any white pixel in the margin box rejects the position. Each visible
        // obstacle is then sampled on a 0.01 grid over the same box in world space.
        if (checkMargins)
        {
            for (int x = posX - marginLeft; x <= posX + marginRight; x++)
            {
                for (int y = posY - marginBottom; y <= posY + marginTop; y++)
                {
                    if (patTexture.GetPixel(x, y) == Color.white)
                    {
                        return false;
                    }
                }
            }
            // Within this class only CalculateNavigationPoints passes true, so the baked grid
            // ignores obstacles.
            if (!ignorePathColliders)
            {
                for (int i = 0; i < pathColliders.Length; i++)
                {
                    if (pathColliders[i].IsVisibleOnScenery())
                    {
                        for (float x = pos.x - collisionMarginLeft; x <= pos.x + collisionMarginRight; x += 0.01f)
                        {
                            for (float y = pos.y - collisionMarginBottom; y <= pos.y + collisionMarginTop; y += 0.01f)
                            {
                                if (pathColliders[i].pathCollider.OverlapPoint(new Vector2(x, y)))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        else
        {
            // Without margins, only the exact point and its single pixel are tested, as used for
            // the mouse pointer.
            if (!ignorePathColliders)
            {
                for (int i = 0; i < pathColliders.Length; i++)
                {
                    if (pathColliders[i].IsVisibleOnScenery() && pathColliders[i].pathCollider.OverlapPoint((Vector2)pos))
                    {
                        return false;
                    }
                }
            }
            return (patTexture.GetPixel(posX, posY) != Color.white);
        }
    }

    /// <summary>
    /// Same pixel test as IsPositionAllowed, on the object mask and anchored to that sprite's
    /// bounds, with no obstacle check.
    /// </summary>
    public bool IsObjectAllowed(Vector3 pos, bool checkMargins)
    {
        int posX = (int)((pos.x - objetos.bounds.min.x) * 100);
        int posY = (int)((pos.y - objetos.bounds.min.y) * 100);

        if (checkMargins)
        {
            for (int x = posX - marginLeft; x <= posX + marginRight; x++)
            {
                for (int y = posY - marginBottom; y <= posY + marginTop; y++)
                {
                    if (objTexture.GetPixel(x, y) == Color.white)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        else
        {
            return (objTexture.GetPixel(posX, posY) != Color.white);
        }
    }

    /// <summary>
    /// Any non-white pixel under the point marks a slope. It relies on diagTexture, which Init sets
    /// only when the slope renderer is assigned.
    /// </summary>
    public bool IsDiagonalPath(Vector3 pos)
    {
        int posX = (int)((pos.x - diagonales.bounds.min.x) * 100);
        int posY = (int)((pos.y - diagonales.bounds.min.y) * 100);
        return (diagTexture.GetPixel(posX, posY) != Color.white);
    }

    /// <summary>
    /// Centres a point in its slope band. For AXIS_X it scans the point's pixel row left and right
    /// while pixels stay non-white, giving the first and last columns ini and end, and moves x to
    /// their midpoint. For example, ini 40 and end 60 give (60 + 40) / 200 = 0.5 past min.x. AXIS_Y
    /// does the same along the column and moves y.
    /// </summary>
    private Vector3 GetDiagonalPoint(Vector3 pos)
    {
        int posX = (int)((pos.x - diagonales.bounds.min.x) * 100);
        int posY = (int)((pos.y - diagonales.bounds.min.y) * 100);

        float ini = 0.00f;
        float end = 0.00f;

        if (GetDiagonalStep(pos).axis == DiagonalStep.AXIS_X)
        {
            for (int x = posX; x >= 0 && diagTexture.GetPixel(x, posY) != Color.white; x--)
            {
                // The caller has already found this pixel non-white, so the first iteration runs
                // and ini ends at or below posX.
                ini = x;
            }
            for (int x = posX; x < diagTexture.width && diagTexture.GetPixel(x, posY) != Color.white; x++)
            {
                end = x;
            }

            return new Vector3(((end + ini) / 200) + diagonales.bounds.min.x, pos.y, pos.z);
        }
        else
        {
            for (int y = posY; y >= 0 && diagTexture.GetPixel(posX, y) != Color.white; y--)
            {
                ini = y;
            }
            for (int y = posY; y < diagTexture.height && diagTexture.GetPixel(posX, y) != Color.white; y++)
            {
                end = y;
            }

            return new Vector3(pos.x, ((end + ini) / 200) + diagonales.bounds.min.y, pos.z);
        }
    }

    /// <summary>
    /// Reads the slope mask under a point. White, or no slope mask, gives a step with on false. Red
    /// and green set the slope: the larger channel becomes 0.01 and the other its share of it, so r
    /// 200 and g 100 give (0.01, 0.005), and equal channels give (0.01, 0.01).
    /// </summary>
    private DiagonalStep GetDiagonalStep(Vector3 pos)
    {
        DiagonalStep diagStep = new DiagonalStep();

        if (diagonales == null)
        {
            return diagStep;
        }

        int posX = (int)((pos.x - diagonales.bounds.min.x) * 100);
        int posY = (int)((pos.y - diagonales.bounds.min.y) * 100);

        Color pixel = diagTexture.GetPixel(posX, posY);

        if (pixel == Color.white)
        {
            return diagStep;
        }

        diagStep.on = true;

        float r = pixel.r * 255;
        float g = pixel.g * 255;
        // The rounded blue channel picks one of the combinations of updir, mode and axis below.
        int b = Mathf.RoundToInt(pixel.b * 255);

        if (r > g)
        {
            diagStep.x = 1f / 100f;
            diagStep.y = (g / r) / 100f;
        }
        else
        {
            diagStep.x = (r / g) / 100f;
            diagStep.y = 1f / 100f;
        }

        // A blue value outside the listed cases leaves all three flags false, which reads as
        // RIGHT, VERTICAL and AXIS_Y, the same as the last case.
        switch (b)
        {
            case 0:
                diagStep.updir = DiagonalStep.LEFT;
                diagStep.mode = DiagonalStep.HORIZONTAL;
                diagStep.axis = DiagonalStep.AXIS_X;
                break;
            case 36:
                diagStep.updir = DiagonalStep.LEFT;
                diagStep.mode = DiagonalStep.HORIZONTAL;
                diagStep.axis = DiagonalStep.AXIS_Y;
                break;
            case 72:
                diagStep.updir = DiagonalStep.LEFT;
                diagStep.mode = DiagonalStep.VERTICAL;
                diagStep.axis = DiagonalStep.AXIS_X;
                break;
            case 108:
                diagStep.updir = DiagonalStep.LEFT;
                diagStep.mode = DiagonalStep.VERTICAL;
                diagStep.axis = DiagonalStep.AXIS_Y;
                break;
            case 144:
                diagStep.updir = DiagonalStep.RIGHT;
                diagStep.mode = DiagonalStep.HORIZONTAL;
                diagStep.axis = DiagonalStep.AXIS_X;
                break;
            case 180:
                diagStep.updir = DiagonalStep.RIGHT;
                diagStep.mode = DiagonalStep.HORIZONTAL;
                diagStep.axis = DiagonalStep.AXIS_Y;
                break;
            case 216:
                diagStep.updir = DiagonalStep.RIGHT;
                diagStep.mode = DiagonalStep.VERTICAL;
                diagStep.axis = DiagonalStep.AXIS_X;
                break;
            case 255:
                diagStep.updir = DiagonalStep.RIGHT;
                diagStep.mode = DiagonalStep.VERTICAL;
                diagStep.axis = DiagonalStep.AXIS_Y;
                break;
        }

        return diagStep;
    }

    /// <summary>
    /// Prepares a search and hands it to a worker thread, doing nothing while aStarLock is set. It
    /// clears the static path at once and copies the grid without points under visible obstacles,
    /// so the worker gets only plain vectors. If the search is still running 0.1 s later, the
    /// walker is set idle and the waiting pointer shown.
    /// </summary>
    private IEnumerator AStar(Vector3 start, Vector3 goal, bool lockInteraction)
    {
        if (!aStarLock)
        {
            aStarLock = true;
            if (lockInteraction)
            {
                InterfacesCaminanteScript.interactionLock = true;
            }

            path.Clear();
            // The walker position is captured here so ReconstructPath can trim a waypoint already
            // passed.
            Vector3 caminante = Globals.caminante.transform.position;
            List<Vector3> navPoints = new List<Vector3>();

            foreach (Vector3 point in navigationPoints)
            {
                bool free = true;
                for (int i = 0; i < pathColliders.Length; i++)
                {
                    if (pathColliders[i].IsVisibleOnScenery() && pathColliders[i].pathCollider.OverlapPoint((Vector2)point))
                    {
                        free = false;
                        break;
                    }
                }
                if (free)
                {
                    navPoints.Add(point);
                }
            }

            // The thread is not joined. Completion shows only as aStarLock turning false and path
            // being replaced.
            new Thread(() => { AStarThread(start, goal, caminante, lockInteraction, navPoints); }).Start();

            yield return new WaitForSeconds(.1f);
            if (aStarLock)
            {
                Globals.SetIdle();
                Globals.punteroScript.SetPuntero("Puntero-espera");
            }
        }
    }

    /// <summary>
    /// A* over navPoints with Euclidean step cost and straight-line distance to the goal as the
    /// estimate. The sets are plain lists, so each pick scans the open set and each Neighbors call
    /// scans every point. If the open set empties first, the lock is released and path stays empty.
    /// unlockInteraction releases the interaction lock in both outcomes.
    /// </summary>
    private void AStarThread(Vector3 start, Vector3 goal, Vector3 caminante, bool unlockInteraction, List<Vector3> navPoints)
    {
        List<Vector3> closedSet = new List<Vector3>();
        List<Vector3> openSet = new List<Vector3>();
        // Hashtables keyed by boxed Vector3 compare exact values. Start, goal and every neighbour
        // come from the same grid values.
        Hashtable g = new Hashtable();
        Hashtable f = new Hashtable();

        g[start] = 0.0f;
        f[start] = (float)g[start] + Vector2.Distance(start, goal);

        openSet.Add(start);

        Hashtable cameFrom = new Hashtable();

        while (openSet.Count > 0)
        {
            Vector3 current = GetBestNode(openSet, f);

            // Goal is itself a grid point, so reaching it gives a distance of exactly 0.
            if (Vector2.Distance(current, goal) == 0)
            {
                ReconstructPath(goal, cameFrom, caminante);
                aStarLock = false;

                if (unlockInteraction)
                {
                    InterfacesCaminanteScript.interactionLock = false;
                }

                return;
            }
            else
            {
                openSet.Remove(current);
                closedSet.Add(current);

                foreach (Vector3 neighbor in Neighbors(current, navPoints))
                {
                    if (!closedSet.Contains(neighbor))
                    {
                        float actual_g = (float)g[current] + Vector2.Distance(current, neighbor);

                        // The short-circuit keeps g[neighbor] from being read before a value
                        // exists.
                        if (!openSet.Contains(neighbor) || actual_g < (float)g[neighbor])
                        {
                            cameFrom[neighbor] = current;
                            g[neighbor] = actual_g;
                            f[neighbor] = actual_g + Vector2.Distance(neighbor, goal);

                            if (!openSet.Contains(neighbor))
                            {
                                openSet.Add(neighbor);
                            }
                        }
                    }
                }
            }
        }

        aStarLock = false;
        if (unlockInteraction)
        {
            InterfacesCaminanteScript.interactionLock = false;
        }
    }

    /// <summary>
    /// Linear scan for the point closest to pos in the plane, skipping points under visible
    /// obstacles. points[0] is the starting candidate, so the list must not be empty, and ties keep
    /// the earlier point.
    /// </summary>
    public Vector3 Nearest(Vector3 pos, List<Vector3> points)
    {
        Vector3 masCercano = points[0];

        foreach (Vector3 point in points)
        {
            bool free = true;
            for (int i = 0; i < pathColliders.Length; i++)
            {
                if (pathColliders[i].IsVisibleOnScenery() && pathColliders[i].pathCollider.OverlapPoint((Vector2)point))
                {
                    free = false;
                    break;
                }
            }

            if (free && Vector2.Distance(point, pos) < Vector2.Distance(masCercano, pos))
            {
                masCercano = point;
            }
        }

        return masCercano;
    }

    /// <summary>
    /// True only marks path following as active. False ends it and resets every auto-related field,
    /// including the static path, so Init must have created that list first.
    /// </summary>
    public static void SetAuto(bool val)
    {
        if (val)
        {
            auto = true;
        }
        else
        {
            auto = false;
            gotoObject = false;
            maxDistance = 0;
            autoNavigation = false;
            path.Clear();
            walkFast = false;
        }
    }

    public static bool IsAuto()
    {
        return auto;
    }

    /// <summary>
    /// Returns the first entry with the lowest f. Every point in the list has an f value, because
    /// AStarThread sets it before adding the point.
    /// </summary>
    private Vector3 GetBestNode(List<Vector3> list, Hashtable f)
    {
        Vector3 min = list[0];
        float fmin = (float)f[min];
        foreach (Vector3 point in list)
        {
            if ((float)f[point] < fmin)
            {
                min = point;
                fmin = (float)f[point];
            }
        }
        return min;
    }

    /// <summary>
    /// Returns every point closer than stepDistance, including pos itself at distance 0, which the
    /// caller skips because it is already closed.
    /// </summary>
    private List<Vector3> Neighbors(Vector3 pos, List<Vector3> navPoints)
    {
        List<Vector3> neighbors = new List<Vector3>();

        foreach (Vector3 point in navPoints)
        {
            if (Vector2.Distance(point, pos) < stepDistance)
            {
                neighbors.Add(point);
            }
        }

        return neighbors;
    }

    /// <summary>
    /// Builds the path from the goal back to the start, then reverses it. With accuracy set,
    /// objectPos is added first, so after the reverse it becomes the final waypoint past the grid
    /// goal. The flag is then cleared. The route is built apart and handed over whole, because the
    /// main thread clears the static path (SetAuto(false)) while this thread runs.
    /// </summary>
    private void ReconstructPath(Vector3 goal, Hashtable cameFrom, Vector3 caminante)
    {
        // The local list hides the static field of the same name, hence the qualified assignment
        // at the end.
        List<Vector3> path = new List<Vector3>();
        if (accuracy)
        {
            path.Add(new Vector3(objectPos.x, objectPos.y, 0));
            accuracy = false;
        }

        Vector3 current = goal;
        path.Add(current);

        // The start node has no cameFrom entry, which ends the walk back.
        while (cameFrom.Contains(current))
        {
            current = (Vector3)cameFrom[current];
            path.Add(current);
        }

        path.Reverse();
        // Drops the first waypoint when the walker lies strictly between it and the second on
        // either axis, so it does not turn back. For example, waypoints at x 1.00 and 1.15 with
        // the walker at 1.07.
        if (path.Count > 1)
        {
            if ((path[0].x < caminante.x && caminante.x < path[1].x) ||
                (path[0].x > caminante.x && caminante.x > path[1].x) ||
                (path[0].y < caminante.y && caminante.y < path[1].y) ||
                (path[0].y > caminante.y && caminante.y > path[1].y))
            {
                path.RemoveAt(0);
            }
        }
        NavegacionScript.path = path;
    }

    /// <summary>
    /// Footstep result: a clip rectangle copied from the walker's clipped sprite with its y
    /// adjusted, a steps effect name and a sound name.
    /// </summary>
    public class Steps
    {
        public Rect clipRect;
        public string stepsFX;
        public string soundFX;
    }

    /// <summary>
    /// Takes texture pixel coordinates on the active scenery's path mask. Colours are tested in a
    /// fixed order and the first match wins. forceFx counts as a match for its own colour, so
    /// forceFx "cyan" has no effect on a blue pixel. Anything unmatched falls to the last branch.
    /// </summary>
    public static Steps GetStepsByColor(int x, int y)
    {
        Steps steps = new Steps { clipRect = Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect };

        Color pixel = Globals.navegacionEscenarioActivo.caminos.sprite.texture.GetPixel(x, y);

        if (Globals.IsColor(pixel, "blue") || "blue".Equals(forceFx))
        {
            // Blue and cyan set the clip y to 0.1, and every other branch sets it to 0.
            steps.clipRect.y = 0.1f;
            steps.stepsFX = "Agua";
            steps.soundFX = "Agua";
        }
        else if (Globals.IsColor(pixel, "orange") || "orange".Equals(forceFx))
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Madera";
            steps.soundFX = "Alfombra";
        }
        else if (Globals.IsColor(pixel, "magenta") || "magenta".Equals(forceFx))
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Madera";
            steps.soundFX = "AlfombraMadera";
        }
        else if (Globals.IsColor(pixel, "yellow") || "yellow".Equals(forceFx))
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Arena";
            steps.soundFX = "Arena";
        }
        else if (Globals.IsColor(pixel, "green") || "green".Equals(forceFx))
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Piedra";
            steps.soundFX = "Liso";
        }
        else if (Globals.IsColor(pixel, "red") || "red".Equals(forceFx))
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Madera";
            steps.soundFX = "Madera";
        }
        else if (Globals.IsColor(pixel, "cyan") || "cyan".Equals(forceFx))
        {
            steps.clipRect.y = 0.1f;
            steps.stepsFX = "Nieve";
            steps.soundFX = "Arena";
        }
        else
        {
            steps.clipRect.y = 0;
            steps.stepsFX = "Piedra";
            steps.soundFX = "Piedra";
        }

        return steps;
    }

    /// <summary>
    /// Slope data for one pixel. x and y are the move per hundredth along the slope, and on says a
    /// slope was found. The three flags are plain bools named by the constants below, so a new
    /// instance starts as RIGHT, VERTICAL and AXIS_Y.
    /// </summary>
    private class DiagonalStep
    {
        public float x;
        public float y;
        public bool on;
        public bool updir;
        public bool mode;
        public bool axis;

        public static readonly bool LEFT = true;
        public static readonly bool RIGHT = false;
        public static readonly bool HORIZONTAL = true;
        public static readonly bool VERTICAL = false;
        public static readonly bool AXIS_X = true;
        public static readonly bool AXIS_Y = false;
    }
}
