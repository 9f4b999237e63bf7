/*
 * Implements a developer overlay drawn with Unity's immediate-mode GUI, with panels that open as
 * columns or tabs from a toolbar. Awake copies the inspector flags into static fields, gating most
 * of them on the component being enabled, and builds the GUI styles, colour textures and the table
 * of panels. Start captures the startup time settings, the sceneries, navigation points and
 * inventory item names for later editing. OnGUI first handles F1–F12 shortcuts and stops there for
 * those key events. Otherwise, while active, it draws open column panels in a scrolling strip,
 * open tab panels in a tabbed area, and the toolbar that toggles them, running each panel's
 * drawing action through ShowModule. LateUpdate then clears mouse-over flags of panels that are
 * not on screen.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Developer tools shown over the game, toggled with the F12 key.
/// </summary>
public partial class DevController : MonoBehaviour
{
    /// <summary>
    /// Whether the overlay is drawn. F12 flips it, F4 forces it on and the DevTools toolbar button
    /// clears it; the F-key shortcuts are read whatever its value.
    /// </summary>
    public bool active = false;
    /// <summary>
    /// Only the starting visibility of debugHUDObj, applied in Awake; after that F9 toggles the
    /// object directly and this field is not read again.
    /// </summary>
    public bool debugHUD = false;
    public bool errorPopup = false;

    /// <summary>
    /// Inspector switches that Awake copies into the matching static fields, each ANDed with the
    /// component's enabled state.
    /// </summary>
    public bool skipMenu = false;
    public bool skipIntro = false;
    public bool meditation = false;
    public bool memento = false;
    public bool mementoMori = false;
    public bool autoInventory = false;

    public Font consoleFont;
    public GameObject debugHUDObj;

    /// <summary>
    /// Mirrors the component's enabled state at Awake time; being static, it can be read without a
    /// reference to this instance.
    /// </summary>
    public static bool _enabled;

    /// <summary>
    /// Unlike the flags below it, this copy is not gated on the component being enabled.
    /// </summary>
    public static bool _errorPopup;

    public static bool _skipMenu;

    public static bool _skipIntro;

    public static bool _meditation;

    public static bool _memento;

    public static bool _mementoMori;

    public static bool _autoInventory;

    public static bool mouseOverDevPanel;

    /// <summary>
    /// Euclid's algorithm by recursion: the remainder becomes the new divisor until it is zero.
    /// Example: GCD(12, 8) calls GCD(8, 4), then GCD(4, 0), which returns 4.
    /// </summary>
    public static int GCD(int a, int b) { return b == 0 ? a : GCD(b, a % b); }

    private string scale = "";
    /// <summary>
    /// Text buffers for the day length and the start and end of the game, filled in Start from
    /// TimeScript as strings; the Default twins keep the startup values.
    /// </summary>
    private string dayLength;
    private string defaultDayLength;
    private string inicioJuego;
    private string inicioJuegoDefault;
    private string finJuego;
    private string finJuegoDefault;

    /// <summary>
    /// Aux data to set air time.
    /// </summary>
    private Dictionary<string, TimePeriod> timePeriods;

    /// <summary>
    /// Captured in Awake and restored after each toolbar button is tinted, so the tint of one panel
    /// does not spill onto the next control.
    /// </summary>
    private Color backgroundColor;
    private GUIStyle toolbar;
    private GUIStyle topbar;
    private GUIStyle vpanel;
    private GUIStyle hpanel;
    private GUIStyle epanel;
    private GUIStyle label;
    private GUIStyle title;
    private GUIStyle console;
    private GUIStyle richText;
    /// <summary>
    /// These three stay null until the first active OnGUI pass, because they are built from
    /// GUI.skin, which Unity only allows to be read inside OnGUI.
    /// </summary>
    private GUIStyle toolButton;
    private GUIStyle boldButton;
    private GUIStyle box;
    private GUIStyle colorPicker;
    private GUIStyle thumb;
    private GUIStyle clock;
    private GUIStyle clockThumb;

    /// <summary>
    /// Dev Tool panels by panel ID.
    /// </summary>
    private Dictionary<string, Panel> panels;

    /// <summary>
    /// Horizontal scroll position of the strip that holds the open column panels.
    /// </summary>
    private Vector2 scrollPanels;
    /// <summary>
    /// Keys of panels open as columns, in the order they were opened; the last one is pushed to the
    /// right edge by ShowVerticalPanels.
    /// </summary>
    private List<string> verticalPanels;
    private List<string> horizontalPanels;
    /// <summary>
    /// Snapshots of the two open lists taken at the start of each active OnGUI pass; drawing
    /// enumerates these, so toggling a panel during drawing does not alter the list being iterated.
    /// </summary>
    private List<string> auxVerticalPanels;
    private List<string> auxHorizontalPanels;
    /// <summary>
    /// Key of the tab whose body is shown; the empty string means none. ShowHorizontalPanels
    /// replaces a stale value with the first open tab.
    /// </summary>
    private string currentHorizontalPanel = "";
    /// <summary>
    /// Window state of the tabbed area: maximized gives it nearly the full screen height and hides
    /// the column strip while a tab is open, topFixed draws it above the strip instead of below.
    /// </summary>
    private bool maximized = false;
    private bool topFixed = false;

    /// <summary>
    /// Named colours in three families: plain names tint toolbar buttons, "_bg" names are
    /// half-transparent panel backgrounds, "_fg" names colour text. Panel colours name a plain key
    /// and the drawing code appends "_bg", so each panel colour needs both entries.
    /// </summary>
    private Dictionary<string, Color> colors;
    /// <summary>
    /// Holds one texture per colour key plus a few special ones, all built in Awake.
    /// </summary>
    private Dictionary<string, Texture2D> textures;
    private Dictionary<string, Vector3> auxHSVColors;
    private Color currentColor;
    private string[] auxColor32;

    /// <summary>
    /// Both are fetched from the same GameObject in Awake; screenRecorder is dereferenced in Awake
    /// and on F3, so that component must be present.
    /// </summary>
    private FullscreenController fullscreen;
    private ScreenRecorder screenRecorder;

    private string speed = "1.0";
    private string hour = "00:00";
    private bool refreshTimeTextures = false;
    private bool refreshGamePeriods = false;

    /// <summary>
    /// The aux seconds, to launch the execution of pending events.
    /// </summary>
    private float auxSeconds;

    /// <summary>
    /// The navigations.
    /// </summary>
    private List<NavegacionScript> navigations;

    /// <summary>
    /// The navigations tree.
    /// </summary>
    private readonly Tree<NavegacionScript> navigationsTree = new Tree<NavegacionScript>("/");

    /// <summary>
    /// The cinematic characters.
    /// </summary>
    public CinematicCharacter[] cinematicCharacters;

    /// <summary>
    /// The logos.
    /// </summary>
    public Logotype[] logos;

    #region Console

    private string log = "";
    private string command = "";
    private readonly List<string> history = new List<string>();
    private int historyIndex = 0;

    private string script = ""; //Current script case or pending script
    private Vector2 logScroll;
    private Vector2 scriptScroll;
    private bool moveTextEnd;
    /// <summary>
    /// Set whenever the console tab is opened or becomes the current tab by fallback.
    /// </summary>
    private bool autofocus;
    private bool waiting;
    private bool locked = false;
    private readonly ExecMonitor exec = new ExecMonitor();
    private bool viewScript = false;

    /// <summary>
    /// Command words offered by the console, filled and sorted in Awake.
    /// </summary>
    private readonly List<string> commandsList = new List<string>();

    /// <summary>
    /// Win32 mouse_event flag values for pressing and releasing the left button.
    /// </summary>
    private const int MOUSEEVENTF_LEFTDOWN = 0x02;
    private const int MOUSEEVENTF_LEFTUP = 0x04;

    #endregion Console

    //Items
    private Dictionary<string, int> inventoryObjects; //Objeto<contador>

    //Debug
    /// <summary>
    /// Value indicating whether show depth lines in camera (to help see what is behind foregrounds).
    /// </summary>
    public static bool showDepthLines = false;

    /// <summary>
    /// Value indicating whether show in game game navigation points.
    /// </summary>
    public static bool showObjNavPoints = false;

    /// <summary>
    /// Value indicating whether show path textures (bitmaps).
    /// </summary>
    public static bool showPathsTex = false;

    /// <summary>
    /// Value indicating whether show object textures (icons, pictures or thumbnails).
    /// </summary>
    public static bool showObjectsTex = false;

    /// <summary>
    /// Scenery names sorted in Start and also inserted into sceneriesTree, whose root label is "/".
    /// </summary>
    private List<string> sceneries;
    private readonly Tree<string> sceneriesTree = new Tree<string>("/");
    private string currentLayer;
    private string currentPeriod;

    public GameObject animatorPreview;

    /// <summary>
    /// The sound panels.
    /// </summary>
    private readonly Dictionary<string, bool> soundPanels = new Dictionary<string, bool> {
        { "outdated", false },
        { "violation", false },
        { "track", false },
        { "missingnotnull", false },
        { "missingnotnulltracked", false },
        { "missingparams", false },
        { "untracked", false },
        { "scenery", false },
        { "noscenery", false },
        { "2D", false },
        { "3D", false },
        { "2D3D", false },
        { "loop", false },
        { "oneshot", false },
        { "loop_oneshot", false },
        { "timeline", false },
        { "place", false },
        { "ambience", false },
        { "environment", false },
        { "noplace", false },
        { "music", false },
        { "vocals", false },
        { "speech", false },
        { "effect", false },
        { "sfx", false },
        { "story", false },
        { "interaction", false },
        { "obstacle", false },
        { "status", false }
    };

    /// <summary>
    /// Lists the same keys as the panel table built in Awake, in the same order.
    /// </summary>
    private readonly string[] tools = new string[] {
        "toolbar",
        "game_config",
        "advtime",
        "timeline",
        "progress",
        "sceneries",
        "inventory",
        "essences_inv",
        "essences",
        "formulas",
        "interaction",
        "camera",
        "scenery_graphics",
        "scenery_layers",
        "scenery_objects",
        "sound",
        "sound_current_event",
        "sound_current_call",
        "sound_stats",
        "sound_log",
        "stats",
        "keys",
        "console",
        "recorder",
    };

    //Debug sound log

    private static string soundLog = "";
    private static Vector2 scrollSoundLog;

    #region FMOD data

    private bool playing = false;

    private bool filterScenery;
    private bool filter2D;
    private bool filter3D;
    private bool filter2D3D;
    private bool filterLoop;
    private bool filterOneshot;
    private bool filterLoopOneshot;
    private Tree<FMODEvents.FMODEvent> pendingTree;
    private Tree<FMODEvents.FMODEvent> fmodTree;
    private Tree<FMODEvents.FMODEvent.EventCall> callsTree;
    private string currentScenery = "";
    private string currentSceneryText;
    private FMODEvents.FMODEvent currentEvent;
    private string currentEventText;
    private FMODEvents.FMODEvent.EventCall currentCall;
    private XmlDocument xml;
    private string currentCallText;
    private string lastId;
    private SoundEvent3D current3DEvent;
    private Vector3 current3DEventPosition;

    /// <summary>
    /// Win32 import that moves the system cursor to screen coordinates; it resolves only on
    /// Windows.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool SetCursorPos(int X, int Y);

    /// <summary>
    /// Win32 import that synthesizes mouse input; with the two flag constants above it can press
    /// and release the left button.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

    #endregion FMOD data

    #region Animator preview

    private string animatorPreviewScale = "1";

    #endregion Animator preview

    #region Stats

    private List<string> stat_scripts = new List<string>();

    private int stat_codeLines;
    private int stat_gameObjects;
    private int stat_components;

    private readonly Dictionary<string, int> stat_banks = new Dictionary<string, int>();

    private readonly List<string> stat_totalSounds = new List<string>();

    private readonly List<string> stat_usedSounds = new List<string>();

    private readonly List<string> stat_unusedSounds = new List<string>();

    private readonly List<string> sound_errors = new List<string>();

    private readonly List<string> stat_eventCalls = new List<string>();

    private readonly List<string> stat_eventDescs = new List<string>();

    /// <summary>
    /// Starts with both counters, words and length, at zero.
    /// </summary>
    private readonly Dictionary<string, int> stat_wordsCount = new Dictionary<string, int>
    {
        { "words", 0 },
        { "length", 0 }
    };

    //Texts stats by languages / text types
    private readonly Dictionary<string, int[]> stat_textTypes = new Dictionary<string, int[]>();

    //Texts stats by scenes / text types
    private readonly SortedDictionary<string, Dictionary<string, List<string>[]>> stat_texts = new SortedDictionary<string, Dictionary<string, List<string>[]>>();

    private readonly List<string> stat_totalTexts = new List<string>();

    private readonly List<string> stat_usedTexts = new List<string>();

    private readonly List<string[]> stat_refTexts = new List<string[]>();

    private readonly List<string> text_errors = new List<string>();

    private readonly List<string> text_dupes = new List<string>();

    private bool findDupes = false;
    private bool excludeRules = false;

    #endregion Stats

    /// <summary>
    /// Manages the Awake event.
    /// </summary>
    private void Awake()
    {
        // Awake runs even when this component is disabled, so gating on enabled makes every gated
        // static flag false in that case.
        DevController._enabled = this.enabled;
        DevController._errorPopup = this.errorPopup;
        DevController._skipMenu = this.skipMenu && this.enabled;
        DevController._skipIntro = this.skipIntro && this.enabled;
        DevController._meditation = this.meditation && this.enabled;
        DevController._memento = this.memento && this.enabled;
        DevController._mementoMori = this.mementoMori && this.enabled;
        DevController._autoInventory = this.autoInventory && this.enabled;

        // debugHUDObj must be assigned in the inspector; this sets its starting visibility.
        this.debugHUDObj.SetActive(this.debugHUD);

        this.fullscreen = this.GetComponent<FullscreenController>();

        this.screenRecorder = this.GetComponent<ScreenRecorder>();

        //
        // Skin related.
        //

        this.backgroundColor = GUI.backgroundColor;
        this.currentColor = Color.black;

        // RectOffset arguments are left, right, top and bottom padding in pixels.
        this.toolbar = new GUIStyle { padding = new RectOffset(10, 10, 5, 5) };
        this.topbar = new GUIStyle { padding = new RectOffset(10, 10, 10, 10) };
        this.vpanel = new GUIStyle { padding = new RectOffset(15, 25, 10, 15) };
        this.hpanel = new GUIStyle { padding = new RectOffset(15, 25, 0, 10) };
        this.epanel = new GUIStyle { padding = new RectOffset(15, 15, 10, 15) };
        this.label = new GUIStyle { padding = new RectOffset(0, 0, 5, 5) };
        this.title = new GUIStyle { padding = new RectOffset(0, 0, 4, 0) };
        // Rich text is turned on so colour and style markup in console text renders instead of
        // showing as tags.
        this.console = new GUIStyle { font = this.consoleFont, fontSize = 14, padding = new RectOffset(10, 10, 5, 5), richText = true };
        this.richText = new GUIStyle { padding = new RectOffset(5, 5, 5, 5), richText = true, wordWrap = true };
        this.colorPicker = new GUIStyle { };
        this.thumb = new GUIStyle { padding = new RectOffset(1, 1, 1, 1) };
        this.clock = new GUIStyle { };
        this.clockThumb = new GUIStyle { padding = new RectOffset(2, 2, 0, 0) };

        this.colors = new Dictionary<string, Color> {
            { "black", new Color(0.2f, 0.2f, 0.2f, 1.0f) },
            { "magenta", new Color(1.0f, 0.0f, 1.0f, 1.0f) },
            { "blue", new Color(0.0f, 0.0f, 1.0f, 1.0f) },
            { "cyan", new Color(0.0f, 1.0f, 1.0f, 1.0f) },
            { "green", new Color(0.0f, 1.0f, 0.0f, 1.0f) },
            { "yellow", new Color(1.0f, 1.0f, 0.0f, 1.0f) },
            { "orange", new Color(1.0f, 0.5f, 0.0f, 1.0f) },
            { "red", new Color(1.0f, 0.0f, 0.0f, 1.0f) },
            { "black_bg", new Color(0.0f, 0.0f, 0.0f, 0.5f) },
            { "magenta_bg", new Color(0.2f, 0.0f, 0.2f, 0.5f) },
            { "blue_bg", new Color(0.0f, 0.0f, 0.2f, 0.5f) },
            { "cyan_bg", new Color(0.0f, 0.2f, 0.2f, 0.5f) },
            { "green_bg", new Color(0.0f, 0.2f, 0.0f, 0.5f) },
            { "yellow_bg", new Color(0.2f, 0.2f, 0.0f, 0.5f) },
            { "orange_bg", new Color(0.2f, 0.1f, 0.0f, 0.5f) },
            { "red_bg", new Color(0.2f, 0.0f, 0.0f, 0.5f) },
            { "pink_fg", new Color(1.0f, 0.6f, 0.9f, 1.0f) },
            { "yellow_fg", new Color(1.0f, 0.9f, 0.6f, 1.0f) },
            { "orange_fg", new Color(1.0f, 0.7f, 0.5f, 1.0f) },
            { "red_fg", new Color(1.0f, 0.3f, 0.3f, 1.0f) }
        };

        // The special textures are added first and the colour textures after them under the colour
        // names, so a colour named like a special key would make Add throw.
        this.textures = new Dictionary<string, Texture2D> {
            { "current", MakeTex(this.currentColor) },
            { "hue", MakeHueTex() },
            { "thumb", MakeThumbTex() },
            { "clock_thumb", MakeClockThumbTex() }
        };
        foreach (String key in this.colors.Keys)
        {
            this.textures.Add(key, MakeBackground(colors[key]));
        }

        this.auxHSVColors = new Dictionary<string, Vector3> { { "aux", new Vector3(-1, -1, -1) } };
        this.auxColor32 = new string[3];

        //
        // Tools set.
        //

        this.panels = new Dictionary<string, Panel> {
            {"toolbar", new Panel("DevTools", "", "black", true, null)},
            {"game_config", new Panel("Config", "tool|vertical", "black", false, () => { GameConfigOptions(); })},
            {"advtime", new Panel("", "", "black", false, null)},
            {"timeline", new Panel("Timeline", "tool|horizontal", "black", false, () => { Clocks(); })},
            {"progress", new Panel("Progress", "tool|vertical", "black", false, () => { GameProgressOptions(); })},
            {"sceneries", new Panel("Sceneries", "tool|vertical", "magenta", false, () => { Sceneries(); })},
            {"inventory", new Panel("Inventory", "tool|vertical", "blue", false, () => { Inventory(); })},
            {"essences_inv", new Panel("Essences", "tool|vertical", "blue", false, () => { EssencesInventory(); })},
            {"essences", new Panel("", "", "blue", false, null)},
            {"formulas", new Panel("", "", "blue", false, null)},
            {"interaction", new Panel("Interaction", "tool|vertical", "cyan", false, () => { Interaction(); })},
            {"camera", new Panel("Camera/Screen", "tool|vertical", "green", false, () => { CameraOptions(); })},
            {"scenery_graphics", new Panel("Graphics", "tool|vertical", "green", false, () => { SceneryGraphics(); })},
            {"scenery_layers", new Panel("", "", "green", false, null)},
            {"scenery_objects", new Panel("", "", "green", false, null)},
            {"sound", new Panel("Sound", "tool|vertical", "yellow", false, () => { SoundModule(); })},
            {"sound_current_event", new Panel("Current event", "vertical", "yellow", false, () => { SoundCurrentEvent(); })},
            {"sound_current_call", new Panel("Current event call", "vertical", "yellow", false, () => { SoundCurrentCall(); })},
            {"sound_stats", new Panel("Sound stats", "vertical", "yellow", true, () => { SoundModuleStats(); })},
            {"sound_log", new Panel("Sound log", "horizontal", "yellow", true, () => { SoundLog(); })},
            {"stats", new Panel("Stats", "", "orange", true, () => { Stats(); })},
            {"keys", new Panel("Shortcuts", "tool|vertical", "red", true, () => { Keys(); })},
            {"console", new Panel("Console", "tool|horizontal", "red", true, () => { Console(); })},
            {"recorder", new Panel("Recorder", "", "red", true, () => { ScreenRecorder(); })}
        };

        // Panel types are substring flags: "tool" gives the panel a toolbar button, "vertical"
        // opens it as a column and "horizontal" as a tab; an empty type gets no button. The
        // recorder only gets a button when the ScreenRecorder component is enabled.
        this.panels["recorder"].type = this.screenRecorder.enabled ? "tool|vertical" : "";

        // All four lists start empty, so no panel is open until the user opens one.
        this.verticalPanels = new List<string>();
        this.horizontalPanels = new List<string>();
        this.auxVerticalPanels = new List<string>();
        this.auxHorizontalPanels = new List<string>();

        // The console's command words, as in the switch of Execute.
        this.commandsList.AddRange(new[] { "help", "abortdiag", "cameraloc", "cameramov", "cinematic", "clear", "fade", "fastfw",
            "history", "inventory", "invessences", "lists", "list", "locate", "lock", "logo", "getobj", "getchr", "getess", "goto",
            "mouseto", "pause", "progrep", "record", "sculpt", "setobj", "setchr", "setess", "text", "time", "wait", "walk",
            "wanderer", "weather", "zoom" });
        // Sorted so the command words come out in alphabetical order regardless of the order
        // listed above.
        this.commandsList.Sort();
    }

    /// <summary>
    /// Manages the Start event.
    /// </summary>
    void Start()
    {
        //Override day length time in time logic.
        this.dayLength = this.defaultDayLength = TimeScript.dayLength.ToString();
        // Each pair starts equal; the Default copy keeps the startup value while the other is
        // edited.
        this.inicioJuego = this.inicioJuegoDefault = TimeScript.inicioJuego.ToString();
        this.finJuego = this.finJuegoDefault = TimeScript.finJuego.ToString();

        // Only periods that are not read-only are kept, each stored twice: under its own name and
        // under name + "Default". If periods named "Day" and "DayDefault" both existed,
        // "DayDefault" would be added twice and Add would throw.
        this.timePeriods = new Dictionary<string, TimePeriod>();
        foreach (String key in TimeScript.timePeriods.Keys)
        {
            if (!TimeScript.timePeriods[key].readOnly)
            {
                this.timePeriods.Add(key, TimeScript.timePeriods[key].Clone());
                this.timePeriods.Add(key + "Default", TimeScript.timePeriods[key].Clone());
            }
        }

        // Sorting first means sceneries enter the tree in alphabetical order; the tree is then
        // opened at its root.
        this.sceneries = new List<string>(EscenariosScript.dictionary.Keys);
        this.sceneries.Sort();
        foreach (String key in this.sceneries)
        {
            this.sceneriesTree.CreateNodes(this.sceneriesTree, key, key);
        }
        this.sceneriesTree.opened = true;

        // Navigation scripts, including those on inactive children, are keyed by identificador in
        // a SortedDictionary, so the list and the tree come out in identifier order; two scripts
        // with the same identificador make Add throw.
        SortedDictionary<string, NavegacionScript> auxDictionary = new SortedDictionary<string, NavegacionScript>();
        foreach (NavegacionScript navigation in Globals.escenarios.GetComponentsInChildren<NavegacionScript>(true))
        {
            auxDictionary.Add(navigation.identificador, navigation);
        }
        this.navigations = new List<NavegacionScript>(auxDictionary.Values);
        foreach (String key in auxDictionary.Keys)
        {
            this.navigationsTree.CreateNodes(this.navigationsTree, key, auxDictionary[key]);
        }

        // Item names are keys, so two inventory objects with the same objectName make Add throw.
        this.inventoryObjects = new Dictionary<string, int>();
        foreach (ObjetoScript item in Globals.objetos.GetComponent<ObjetosScript>().inventoryObjects)
        {
            this.inventoryObjects.Add(item.objectName, 0);
        }
    }

    #region Commands

    /// <summary>
    /// Manages the OnGUI event.
    /// </summary>
    void OnGUI()
    {
        // Only key-down events for F1 to F12 enter this block; the range test relies on those
        // KeyCode values being consecutive.
        if (Event.current.isKey &&
            Event.current.type == EventType.KeyDown &&
            (int)Event.current.keyCode >= (int)KeyCode.F1 &&
            (int)Event.current.keyCode <= (int)KeyCode.F12)
        {
            // Shortcuts that act on the game (F1, F2, F5, F6, F7, F8) run only when
            // IsGameStatusSafe allows; F3, F4, F9 and F12 below work in any state.
            if (this.IsGameStatusSafe())
            {
                if (Event.current.keyCode.Equals(KeyCode.F1))
                {
                    Zoom();
                }
                else if (Event.current.keyCode.Equals(KeyCode.F2))
                {
                    RestoreZoom();
                }
                else if (Event.current.keyCode.Equals(KeyCode.F5))
                {
                    NewGame();
                }
                else if (Event.current.keyCode.Equals(KeyCode.F6))
                {
                    // Save keys are sorted and reversed so the greatest key comes first. Example:
                    // keys "s1", "s3", "s2" become "s3", "s2", "s1"; if the autosave id compares
                    // greater than "s3", or there are no saves, the autosave is loaded with null,
                    // otherwise "s3".
                    List<string> saveDataKeys = new List<string>(Settings.GetCurrentProfile().gameStore.Keys);
                    saveDataKeys.Sort();
                    saveDataKeys.Reverse();
                    if (saveDataKeys.Count == 0 || Settings.GetCurrentProfile().autosaved.id.CompareTo(saveDataKeys[0]) > 0)
                    {
                        LoadGame(null);
                    }
                    else
                    {
                        LoadGame(saveDataKeys[0]);
                    }
                }
                else if (Event.current.keyCode.Equals(KeyCode.F7))
                {
                    // F7 flips the astral plane mode and tells the sound manager; entering it
                    // shows a notification, resets the walker's clip rectangle to start at y 0 and
                    // makes it 70% opaque, leaving it hides the notification and restores full
                    // opacity.
                    CaminanteObjetosScript.planoAstral = !CaminanteObjetosScript.planoAstral;
                    SoundManager.ModeGhost(CaminanteObjetosScript.planoAstral);
                    if (CaminanteObjetosScript.planoAstral)
                    {
                        Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_ESPECTRO", 78, 12);
                        // Rect is a struct, so it is read out, changed and assigned back; changing
                        // the copy alone would have no effect on the sprite.
                        Rect aux = Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect;
                        aux.y = 0;
                        Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect = aux;
                        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().color = new Color(1, 1, 1, 0.7f);
                    }
                    else
                    {
                        Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_ESPECTRO");
                        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().color = new Color(1, 1, 1, 1);
                    }
                }
                else if (Event.current.keyCode.Equals(KeyCode.F8))
                {
                    SaveGame();
                }
            }

            // F3 toggles recording only when the recorder component is enabled; otherwise the key
            // does nothing.
            if (Event.current.keyCode.Equals(KeyCode.F3) && this.screenRecorder.enabled)
            {
                this.screenRecorder.ToggleRecording(null);
            }
            else if (Event.current.keyCode.Equals(KeyCode.F4))
            {
                // F4 always makes the overlay visible and toggles the console tab; opening it also
                // makes it current and asks for focus.
                this.active = true;
                if (this.horizontalPanels.Contains("console"))
                {
                    this.horizontalPanels.Remove("console");
                }
                else
                {
                    this.autofocus = true;
                    this.horizontalPanels.Add("console");
                    this.currentHorizontalPanel = "console";
                }
            }
            else if (Event.current.keyCode.Equals(KeyCode.F9))
            {
                this.debugHUDObj.SetActive(!this.debugHUDObj.activeSelf);
            }
            else if (Event.current.keyCode.Equals(KeyCode.F12))
            {
                this.active = !this.active;
            }

            // Ends the pass for any F1–F12 key-down, so none of the overlay is drawn during that
            // event.
            return;
        }

        if (this.active)
        {
            // Snapshots of the open lists for this pass.
            this.auxVerticalPanels.Clear();
            this.auxVerticalPanels.AddRange(this.verticalPanels);

            this.auxHorizontalPanels.Clear();
            this.auxHorizontalPanels.AddRange(this.horizontalPanels);

            // Style backgrounds are reassigned on every active pass rather than once.
            this.toolbar.normal.background = this.textures["black_bg"];
            this.console.normal.background = this.textures["black_bg"];
            this.richText.normal.background = this.textures["black_bg"];

            this.thumb.normal.background = this.textures["thumb"];
            this.clockThumb.normal.background = this.textures["clock_thumb"];

            // Created once from the skin, but the bold style's font and orange text colour are
            // reapplied each pass.
            this.toolButton = this.toolButton ?? new GUIStyle(GUI.skin.button);
            this.boldButton = this.boldButton ?? new GUIStyle(GUI.skin.button);
            this.boldButton.fontStyle = FontStyle.Bold;
            this.boldButton.normal.textColor = this.colors["orange_fg"];
            this.box = this.box ?? new GUIStyle(GUI.skin.box);

            // Everything is stacked in one full-screen column: tabs on top when pinned or
            // maximized, then the column strip, then tabs at the bottom otherwise, and the toolbar
            // last.
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginVertical();

            if (this.topFixed || this.maximized)
            {
                this.ShowHorizontalPanels();
            }

            // The column strip is hidden only while maximized with at least one tab open;
            // maximized with no tabs still shows it.
            if (!this.maximized || this.horizontalPanels.Count == 0)
            {
                this.scrollPanels = GUILayout.BeginScrollView(this.scrollPanels, false, false,
                    GUI.skin.horizontalScrollbar, GUIStyle.none, GUILayout.Width(Screen.width));
                GUILayout.BeginHorizontal();

                this.ShowVerticalPanels();

                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndScrollView();
            }

            if (!this.topFixed && !this.maximized)
            {
                this.ShowHorizontalPanels();
            }

            // With the HUD visible, the toolbar ends 100 px left of the HUD's x position;
            // otherwise it spans the whole screen width.
            GUILayout.BeginHorizontal(this.toolbar, GUILayout.Width(this.debugHUDObj.activeSelf ? debugHUDObj.GetComponent<RectTransform>().position.x - 100.0f : Screen.width));

            if (this.Button("DevTools", this.boldButton, GUILayout.Width(100)))
            {
                this.active = false;
            }

            GUILayout.Space(10);

            // Buttons appear in the dictionary's enumeration order, each tinted with its panel's
            // plain colour.
            foreach (String key in this.panels.Keys)
            {
                GUI.backgroundColor = this.colors[this.panels[key].color];

                if (this.panels[key].type.Contains("tool"))
                {
                    // While maximized with a tab open, only tab-type tools keep their buttons;
                    // open panels get the bold style.
                    if (!this.maximized || this.horizontalPanels.Count == 0 || (this.panels[key].type.Contains("horizontal")))
                    {
                        if (this.Button(this.panels[key].label,
                            ((this.verticalPanels.Contains(key) || this.horizontalPanels.Contains(key)) ? this.boldButton : this.toolButton)))
                        {
                            // The vertical test comes first, and both are substring tests, so
                            // "tool|vertical" counts as vertical. A click removes the key if
                            // present and adds it otherwise.
                            if (this.panels[key].type.Contains("vertical"))
                            {
                                if (this.verticalPanels.Contains(key))
                                {
                                    this.verticalPanels.Remove(key);
                                }
                                else
                                {
                                    this.verticalPanels.Add(key);
                                }
                            }
                            else if (this.panels[key].type.Contains("horizontal"))
                            {
                                if (this.horizontalPanels.Contains(key))
                                {
                                    this.horizontalPanels.Remove(key);
                                }
                                else
                                {
                                    if (key.Equals("console"))
                                    {
                                        this.autofocus = true;
                                    }
                                    // A newly opened tab becomes the current one at once.
                                    this.horizontalPanels.Add(key);
                                    this.currentHorizontalPanel = key;
                                }
                            }
                        }
                    }
                }

                GUI.backgroundColor = this.backgroundColor;
            }

            GUILayout.EndHorizontal();

            // Measured only on Repaint, where layout rectangles and the mouse position are final.
            // The toolbar counts as hovered when the mouse is within margin pixels of the bottom,
            // GUI y growing downward: 46 normally, 31 when maximized with tabs, 443 when tabs sit
            // below. Example: at 1080 px high with bottom tabs, y above 637 counts.
            if (Event.current.type == EventType.Repaint)
            {
                int margin = 46;

                if (this.maximized && this.horizontalPanels.Count > 0)
                {
                    margin = 31;
                }
                else if (!this.topFixed && this.horizontalPanels.Count > 0)
                {
                    margin = 443;
                }

                this.panels["toolbar"].mouseover = Event.current.mousePosition.y > Screen.height - margin;
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Manages the LateUpdate event.
    /// </summary>
    void LateUpdate()
    {
        // The toolbar key is never in verticalPanels nor a tab, so the hover flag OnGUI sets for
        // it at Repaint is cleared here on every frame as well.
        foreach (String key in this.panels.Keys)
        {
            // Panels that are neither open vertically nor the current horizontal tab lose their
            // mouse-over flag every frame. currentHorizontalPanel starts as "" for this.
            if (!this.verticalPanels.Contains(key) && !this.currentHorizontalPanel.Equals(key))
            {
                this.panels[key].mouseover = false;
            }
        }
    }

    /// <summary>
    /// Invokes the button method, and remove the focus if clicked.
    /// </summary>
    /// <param name="text">Button label.</param>
    /// <returns>True if clicked, false otherwise.</returns>
    private bool Button(string text)
    {
        try
        {
            bool clicked = GUILayout.Button(text);

            if (clicked)
            {
                // Passing null removes keyboard focus from whatever control held it, such as a
                // text field.
                GUI.FocusControl(null);
            }

            return clicked;
        }
        catch (ArgumentException)
        {
            //Handles a known exception when layout repaint and the button hasn't been layouted yet.
            return false;
        }
    }

    /// <summary>
    /// Invokes the button method, and remove the focus if clicked.
    /// </summary>
    /// <param name="text">Button label.</param>
    /// <param name="style">Applied style..</param>
    /// <param name="options">An optional list of layout options that specify extra layouting properties. Any values passed in here will override settings defined by the style.</param>
    /// <returns>True if clicked, false otherwise.</returns>
    private bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        try
        {
            bool clicked = GUILayout.Button(text, style, options);

            if (clicked)
            {
                GUI.FocusControl(null);
            }

            return clicked;
        }
        catch (ArgumentException)
        {
            //Handles a known exception when layout repaint and the button hasn't been layouted yet.
            return false;
        }
    }

    /// <summary>
    /// Invokes the vertical panels methods.
    /// </summary>
    private void ShowVerticalPanels()
    {
        // Enumerates the snapshot, while the tests below read the live list.
        foreach (String key in this.auxVerticalPanels)
        {
            // With more than one column open, a flexible space is placed before the most recently
            // opened one, pushing it to the right edge. Example: opening Config then Sound puts
            // Sound at the far right.
            if (this.verticalPanels.Count > 1 && this.verticalPanels[this.verticalPanels.Count - 1].Equals(key))
            {
                GUILayout.FlexibleSpace();
            }

            // The current sound event panel gets its own padding and no scroll view; every other
            // column is a 320 px wide scroll view.
            if (!key.Equals("sound_current_event"))
            {
                this.vpanel.normal.background = this.textures[this.panels[key].color + "_bg"];
                this.panels[key].scrollV = GUILayout.BeginScrollView(this.panels[key].scrollV, false, false,
                    GUIStyle.none, GUI.skin.verticalScrollbar, GUILayout.Width(320));
                GUILayout.BeginVertical(this.vpanel, GUILayout.Width(320));
            }
            else
            {
                this.epanel.normal.background = this.textures[this.panels[key].color + "_bg"];
                GUILayout.BeginVertical(this.epanel, GUILayout.Width(320));
            }

            ShowModule(key);

            GUILayout.EndVertical();

            // The hover flag comes from the rectangle of the column's vertical group just closed,
            // measured only on Repaint.
            if (Event.current.type == EventType.Repaint)
            {
                this.panels[key].mouseover = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);
            }

            // Closes the scroll view only for panels that opened one above, keeping Begin and End
            // calls paired.
            if (!key.Equals("sound_current_event"))
            {
                GUILayout.EndScrollView();
            }
        }
    }

    /// <summary>
    /// Invokes the horizontal panels methods.
    /// </summary>
    private void ShowHorizontalPanels()
    {
        // Falls back to the first open tab when the current key is empty or no longer open, or to
        // the empty string when no tab is open.
        if (this.currentHorizontalPanel.Equals("") || !this.horizontalPanels.Contains(this.currentHorizontalPanel))
        {
            if (this.horizontalPanels.Count > 0)
            {
                if (this.horizontalPanels[0].Equals("console"))
                {
                    this.autofocus = true;
                }
                this.currentHorizontalPanel = this.horizontalPanels[0];
            }
            else
            {
                this.currentHorizontalPanel = "";
            }
        }

        if (!this.currentHorizontalPanel.Equals(""))
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();

            //TAB-bar
            foreach (String key in this.auxHorizontalPanels)
            {
                this.topbar.normal.background = this.textures[this.panels[key].color + "_bg"];
                // Tabs share the width left after 86 px, by integer division. Example: 1920 px
                // wide with 3 tabs gives (1920 - 86) / 3 = 611 px each.
                GUILayout.BeginHorizontal(this.topbar, GUILayout.Width((Screen.width - 86) / this.horizontalPanels.Count));
                this.Titlebar(key);
                GUILayout.EndHorizontal();
            }

            //Window buttons
            this.topbar.normal.background = this.textures["black_bg"];
            GUILayout.BeginHorizontal(this.topbar);
            // The three buttons change the window state: "▄" returns the tabs to the bottom, "▀"
            // pins them to the top and "█" maximizes. Each is shown only when it would change the
            // state, so two are visible at a time.
            if (this.maximized || this.topFixed)
            {
                if (this.Button(" ▄", this.boldButton, GUILayout.Width(32), GUILayout.Height(31)))
                {
                    this.maximized = false;
                    this.topFixed = false;
                }
            }
            if (this.maximized || !this.topFixed)
            {
                if (this.Button(" ▀", this.boldButton, GUILayout.Width(32), GUILayout.Height(31)))
                {
                    this.maximized = false;
                    this.topFixed = true;
                }
            }
            if (!this.maximized)
            {
                if (this.Button(" █", this.boldButton, GUILayout.Width(32), GUILayout.Height(31)))
                {
                    this.maximized = true;
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndHorizontal();

            // The body takes the background of the current tab's colour.
            this.hpanel.normal.background = this.textures[this.panels[this.currentHorizontalPanel].color + "_bg"];

            // The body is 346 px high normally, or the screen height less 82 px when maximized.
            this.panels[this.currentHorizontalPanel].scrollV = GUILayout.BeginScrollView(this.panels[this.currentHorizontalPanel].scrollV,
                false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, this.hpanel,
                GUILayout.Height(maximized ? (Screen.height - 82) : 346));

            GUILayout.BeginVertical(GUILayout.Width(Screen.width - 40));

            this.ShowModule(this.currentHorizontalPanel);

            GUILayout.EndVertical();

            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            // Only the current tab's hover flag is set here, from the outer vertical group that
            // holds tabs and body.
            if (Event.current.type == EventType.Repaint)
            {
                this.panels[this.currentHorizontalPanel].mouseover = GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition);
            }
        }
    }

    /// <summary>
    /// Shows a panel based on its key.
    /// </summary>
    /// <param name="key">Panel name.</param>
    private void ShowModule(string key)
    {
        // Columns draw their title bar here; tabs already drew theirs in the tab bar.
        if (this.panels[key].type.Contains("vertical"))
        {
            this.Titlebar(key);
        }

        // Panels without an action draw nothing beyond a possible title bar. A panel marked safe
        // runs whatever the game status; others show a notice instead while the status is unsafe.
        if (this.panels[key].action != null)
        {
            if (this.panels[key].safe || this.IsGameStatusSafe())
            {
                this.panels[key].action();
            }
            else
            {
                GUILayout.Label("Unsafe game status, module not available");
            }
        }
    }

    #endregion Commands
}
