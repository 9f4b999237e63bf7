/*
 * Sets up process-wide state when the scene starts and shows a popup for runtime errors. Awake
 * publishes the demo flag as a static, forces the invariant culture and, in demo builds, applies
 * demo-only text groups and shows the notebook demo note. Start hooks the Unity log only when the
 * dev controller's error popup option is on. LogCallback turns each error, exception or assert
 * into rich text in the shared errorMsg, and OnGUI draws that text in a box in the middle of the
 * screen until it is closed. LateUpdate shows the cursor only while it is over that box or over an
 * active dev panel.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using FMODUnity;
using UnityEngine;

public class AppInit : MonoBehaviour
{
    /// <summary>
    /// Inspector switch that Awake copies into the static _buildDemo, so other classes can read it
    /// without a reference to this component.
    /// </summary>
    public bool buildDemo;
    public bool startDebugHUD;
    /// <summary>
    /// Used only in demo builds, where Awake activates it, so it must be assigned whenever
    /// buildDemo is set or that SetActive call fails.
    /// </summary>
    public GameObject notebookDemoInfo;
    [HideInInspector] public string buildType;

    /// <summary>
    /// Fetched from the same GameObject in Awake. LateUpdate dereferences it every frame, so a
    /// DevController component must be present.
    /// </summary>
    private DevController devpanel;
    /// <summary>
    /// Rich-text style for the error text. It is built in Start only when the error popup is
    /// enabled.
    /// </summary>
    private GUIStyle richText;
    /// <summary>
    /// Scroll offset of the error view. It is kept between OnGUI calls so the scroll position
    /// survives each repaint.
    /// </summary>
    private Vector2 errorScroll;

    /// <summary>
    /// Static copy of buildDemo, valid only after this component's Awake has run.
    /// </summary>
    public static bool _buildDemo;
    /// <summary>
    /// Latest error text for OnGUI, where null means no popup. A new error replaces the previous
    /// one; errors are not queued.
    /// </summary>
    public static string errorMsg = null;

    /// <summary>
    /// Static list of ids. Because it is readonly the field cannot be reassigned, but the list
    /// itself can still be modified.
    /// </summary>
    public static readonly List<string> demoIds = new List<string>() {
      "DALGANY1A",
      "DALGANY1B",
      "DALGANY1C",
      "DALGANY1D",
      "DCANANT1",
      "DCANANT1B",
      "DCANANT2A",
      "DCANANT2B",
      "DCANANT2C",
      "DCANANT3",
      "DDORJMAR1",
      "DDORJMAR10",
      "DDORJMAR11",
      "DDORJMAR12",
      "DDORJMAR13",
      "DDORJMAR14",
      "DDORJMAR15",
      "DDORJMAR16",
      "DDORJMAR17",
      "DDORJMAR18",
      "DDORJMAR19",
      "DDORJMAR2",
      "DDORJMAR20",
      "DDORJMAR21",
      "DDORJMAR22",
      "DDORJMAR24",
      "DDORJMAR26",
      "DDORJMAR27",
      "DDORJMAR28A",
      "DDORJMAR4",
      "DDORJMAR5",
      "DDORJMAR6",
      "DDORJMAR7",
      "DDORJMAR8",
      "DDORNMAR1",
      "DDORNMAR10",
      "DDORNMAR11",
      "DDORNMAR12",
      "DDORNMAR13",
      "DDORNMAR14",
      "DDORNMAR15",
      "DDORNMAR16",
      "DDORNMAR17",
      "DDORNMAR18",
      "DDORNMAR19",
      "DDORNMAR2",
      "DDORNMAR20",
      "DDORNMAR21",
      "DDORNMAR22",
      "DDORNMAR22A",
      "DDORNMAR22B",
      "DDORNMAR23",
      "DDORNMAR24",
      "DDORNMAR24A",
      "DDORNMAR24B",
      "DDORNMAR3",
      "DDORNMAR4",
      "DDORNMAR5",
      "DDORNMAR6",
      "DDORNMAR7",
      "DDORNMAR8",
      "DDORNMAR8A",
      "DDORNMAR9",
      "DDORVMAR1",
      "DDORVMAR10",
      "DDORVMAR12",
      "DDORVMAR13",
      "DDORVMAR14",
      "DDORVMAR15",
      "DDORVMAR16",
      "DDORVMAR17",
      "DDORVMAR18",
      "DDORVMAR19",
      "DDORVMAR2",
      "DDORVMAR20",
      "DDORVMAR21",
      "DDORVMAR22",
      "DDORVMAR23",
      "DDORVMAR24",
      "DDORVMAR25",
      "DDORVMAR26",
      "DDORVMAR27",
      "DDORVMAR28",
      "DDORVMAR29",
      "DDORVMAR3",
      "DDORVMAR32",
      "DDORVMAR34",
      "DDORVMAR35",
      "DDORVMAR36A",
      "DDORVMAR36B",
      "DDORVMAR5",
      "DDORVMAR6",
      "DDORVMAR7",
      "DDORVMAR9",
      "DENSMARA1",
      "DENSMARA2",
      "DENSMARA3",
      "DENSMARB1",
      "DENSMARB2",
      "DENSMARB3",
      "DENSMARC1",
      "DENSMARC2",
      "DENSMARC3",
      "DLUMMAR1",
      "DLUMMAR10",
      "DLUMMAR11",
      "DLUMMAR2",
      "DLUMMAR3",
      "DLUMMAR4",
      "DLUMMAR5",
      "DLUMMAR7",
      "DLUMMAR8",
      "DLUMMAR8C",
      "DLUMMAR9",
      "DOLVASMAR1",
      "DOLVASMAR2",
      "DOLVMAR1",
      "DOLVMAR2",
      "DOLVMAR3",
      "DSONNANT1A",
      "DSONNANT1B",
      "DSONNANT1C",
      "DSONNANT1D",
      "DSONNANT1E",
      "DSONNANT2",
      "DSONNANT3",
      "DSONNANT4",
      "DSONNANT5",
      "DSONNANT5B",
      "DSONNANT6",
      "DSONNANT7",
      "DSONNANY13",
      "DSONNANY7",
      "DSONNMAR1",
      "DSONNMAR2A",
      "DSONNMAR2B",
      "DSONNMAR3",
      "DSONNMAR4",
      "DSONNMAR5",
      "DSONNMAR6",
      "DSONNMAR7",
      "DTARMAR1",
      "DTARMAR2A",
      "DTARMAR2B",
      "DTARMAR2C",
      "LOGRO_4ESTATUAS",
      "LOGRO_4SENDAS",
      "LOGRO_6MANDATOS",
      "LOGRO_ACELERAR",
      "LOGRO_ARCON",
      "LOGRO_BIBTIEMPO",
      "LOGRO_DIALOGOS",
      "LOGRO_ENSUENOS",
      "LOGRO_ESENCIAS",
      "LOGRO_GRABADOS",
      "LOGRO_LUMENICO",
      "LOGRO_MADRUGADA",
      "LOGRO_MANFORJA",
      "LOGRO_MONOLITOS",
      "LOGRO_MUERTES",
      "LOGRO_OLV_MARANA",
      "LOGRO_PALACIO",
      "LOGRO_PRIMAVERBA",
      "LOGRO_PUERTAS",
      "LOGRO_RESETEAR",
      "LOGRO_SALMODIA",
      "LOGRO_SELLO_ALQUIMICO",
      "LOGRO_TEXTOS",
      "LOGRO_TRANSPORTE",
      "LOGRO_TRONOS",
      "T01ANT",
      "T02ANT",
      "T10ANT",
      "T10BMAR",
      "T10CMAR",
      "T10DMAR",
      "T10EMAR",
      "T10FMAR",
      "T10MAR",
      "T2MAR",
      "T3MAR",
      "T4AMAR",
      "T4MAR",
      "T58ANT",
      "T59ANT",
      "T60ANT",
      "T63ANT",
      "T64ANT",
      "T71ANT",
      "T76ANT",
      "T8AANT",
      "TPV_01ANT",
      "TPV_05ANT",
      "TPV_07ANT",
      "TPV_09ANT",
      "TPV_11ANT",
      "TPV_13ANT",
      "TPV_15ANT",
      "TPV_19ANT",
      "TPV_21ANT",
      "TPV_23ANT",
      "TSR_01ANT",
      "TSR_03ANT",
      "T_CARTEL_BUHONERO1",
      "T_MANUAL_FORJA1",
      "T_SENDA_ESPEJOS"
      };

    private void Awake()
    {
        // Set before the culture and demo steps, so it holds even if a later step throws.
        _buildDemo = buildDemo;
        
        // Redefinir culture de la aplicacion:
    	//	El Culture en Unity define propiedades que afectan a nivel global como la recolecta de datos o la escritura.
    	//	El problema: Unity define el CurrentCulture de la Aplicacion segun el sistema operativo donde se encuentre.
		
        // Establecer la cultura de Unity a InvariantCulture
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        
        // Establecer la cultura de la aplicacion a InvariantCulture
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;



        devpanel = GetComponent<DevController>();

        if (_buildDemo)
        {
            // Indexes all achievements and world achievements by id. Dictionary.Add throws
            // ArgumentException on a repeated id, including an id shared between the two lists,
            // and that would stop Awake before the text groups and the notebook note below are
            // set.
            var achievementDictionary = new Dictionary<string, AchievementsManager.Achievement>();
            foreach (var a in GetComponent<AchievementsManager>().achievements)
            {
                achievementDictionary.Add(a.id, a);
            }

            foreach (var awa in GetComponent<AchievementsManager>().worldAchievements)
            {
                achievementDictionary.Add(awa.id, awa);
            }

            // Overwrites the entries for these two keys, so in demo builds these lists replace any
            // group set elsewhere.
            LogroGrupoTextos.groups["LOGRO_PRIMAVERBA"] = new string[] { "TPV_01ANT", "TPV_05ANT", "TPV_07ANT", "TPV_09ANT", "TPV_11ANT", "TPV_13ANT", "TPV_15ANT", "TPV_19ANT", "TPV_21ANT", "TPV_23ANT", "T3MAR", "T4MAR" }; //ANT y MAR del mismo texto no estan conectados en demo
            LogroGrupoTextos.groups["LOGRO_SALMODIA"] = new string[] { "TSR_01ANT", "TSR_03ANT" };

            notebookDemoInfo.SetActive(true);
        }
    }

    private void Start()
    {
        // The log hook and the text style are created only if the option is on when Start runs;
        // changing it later has no effect on this component.
        if (DevController._errorPopup)
        {
            // Unity calls LogCallback for every message logged on the main thread, and the
            // filtering by type happens inside the callback.
            Application.logMessageReceived += LogCallback;

            richText = new GUIStyle()
            {
                padding = new RectOffset(10, 10, 5, 5),
                richText = true,
                wordWrap = true,
            };
            richText.normal.textColor = Color.white;
        }
    }

    private void OnGUI()
    {
        // errorMsg is static, so any code that assigns it opens the popup.
        if (errorMsg != null)
        {
            // A matching message is dropped without being drawn. Returning here also skips
            // BeginArea, so the layout begin and end calls stay balanced.
            if (IgnoreError())
            {
                errorMsg = null;
                return;
            }

            // The box covers the middle half of the screen: for 1920x1080 it is Rect(480, 270,
            // 960, 540), and integer division rounds odd sizes down. LateUpdate tests the same
            // area for the cursor.
            GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2), GUI.skin.box);

            // errorScroll is fed back in so the scroll position persists between frames.
            errorScroll = GUILayout.BeginScrollView(errorScroll, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            GUILayout.TextArea(errorMsg, richText, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            GUILayout.EndScrollView();

            // Clearing errorMsg hides the popup from the next OnGUI call. EndArea still runs this
            // time, so the area is closed.
            if (GUILayout.Button("Close", GUILayout.ExpandWidth(true)))
            {
                errorMsg = null;
            }
            GUILayout.EndArea();
        }
    }

    private void LateUpdate()
    {
        // The checks run in order: dev panel first, then the error box, and otherwise the cursor
        // is hidden, so it is invisible everywhere else.
        if (devpanel.active && devpanel.IsMouseOver())
        {
            Cursor.visible = true;
            // The same flag is also set over the error box, so code that checks it, such as
            // ZoomScript's scroll zoom, ignores the mouse there too.
            DevController.mouseOverDevPanel = true;
        }
        else if (errorMsg != null
            && Input.mousePosition.x >= Screen.width / 4 && Input.mousePosition.x <= Screen.width - Screen.width / 4
            && Input.mousePosition.y >= Screen.height / 4 && Input.mousePosition.y <= Screen.height - Screen.height / 4)
        {
            // This bound matches the OnGUI box. Input.mousePosition counts y from the bottom and
            // GUI counts it from the top, but the band from a quarter to three quarters of the
            // height is symmetric, so one test fits both.
            Cursor.visible = true;
            DevController.mouseOverDevPanel = true;
        }
        else
        {
            Cursor.visible = false;
            DevController.mouseOverDevPanel = false;
        }
    }

    /// <summary>
    /// Only exceptions, errors and asserts become popup text, and each one overwrites errorMsg.
    /// </summary>
    public void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (type.Equals(LogType.Exception) || type.Equals(LogType.Error) || type.Equals(LogType.Assert))
        {
            // The first replace turns each " (at file:line)" tail into a new indented magenta "at
            // file:line" line. The second colours every remaining bracketed span yellow, such as a
            // parameter list. Because '.' stops at newlines, each greedy match stays within one
            // line. For example, "A.B () (at Assets/X.cs:5)" splits into "A.B ()" with "()" in
            // yellow, plus a magenta line for the location.
            stackTrace = Regex.Replace(stackTrace, " \\(at(.*)\\)", "\n\t<color=#ff66ffff>at $1</color>");
            stackTrace = Regex.Replace(stackTrace, "\\(.*\\)", "<color=#ffff66ff>$0</color>");

            // A cyan header, then the message in red, then the coloured trace. The tags only
            // render because richText has rich text enabled.
            errorMsg = "<color=#00ffffff>UNEXPECTED ERROR</color>\n\n<color=#ff6666ff>" + condition + "</color>\n\n" + stackTrace;
        }
    }

    /// <summary>
    /// True only when all three fragments appear, which matches Unity's IMGUI layout
    /// ArgumentException about a control's position during repaint. That message is suppressed and
    /// not shown.
    /// </summary>
    private bool IgnoreError()
    {
        return errorMsg.Contains("ArgumentException: Getting control") && errorMsg.Contains("'s position in a group with only") && errorMsg.Contains("controls when doing repaint");
    }
}
