/*
 * Keeps an editable catalog of sound events in two lists, pending and FMOD, and records for each
 * event the scene objects and scripts (calls) that trigger it. Calls are built by reading the C#
 * sources under the Scripts folder of Application.dataPath for "event:/" strings, then walking the
 * active scene hierarchy for components that use those events. Calls are pruned when their script
 * or reference is gone. Each event can be checked into severity-prefixed error strings, compared
 * field by field with another copy, and written to a text report that is opened after saving. The
 * scanning methods share the gameScripts and soundScripts fields, so scripts must be read before
 * calls are removed or searched.
 */
using FMOD.Studio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FMODEvents : MonoBehaviour
{
    /// <summary>
    /// Serializable so Unity stores and edits entries inside the events and pending arrays.
    /// eventPath is kept without the "event:/" prefix; every lookup strips that prefix before
    /// comparing.
    /// </summary>
    [Serializable]
    public class FMODEvent
    {
        public string eventPath;
        public bool event3D;
        public float minDistance;
        public float maxDistance;
        /// <summary>
        /// Compared as plain strings. GetErrors requires a non-empty playMode, and requires
        /// stealing to be "None" below 65 instances and empty at exactly 65.
        /// </summary>
        public string playMode;
        public float length;
        /// <summary>
        /// ExportToString prints 65 or more as "Infinite", and GetErrors reports 0 as not
        /// configured.
        /// </summary>
        public int maxInstances;
        public string stealing;
        /// <summary>
        /// May be null until the first call is added. Adding or removing calls always assigns a new
        /// array rather than changing this one in place.
        /// </summary>
        public EventCall[] calls;

        /// <summary>
        /// Hidden in the Inspector and left out of Equals, Diff and the exports, so only the
        /// serialized settings and calls take part in comparison.
        /// </summary>
        [HideInInspector] public FMOD.Studio.EventDescription eventDescription;
        [HideInInspector] public FMOD.Studio.EventInstance fmodEvent;

        /// <summary>
        /// Filled only by GetErrors(true). HasErrors and GetErrors(false) read whatever the last
        /// refresh left, which is empty before the first refresh.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        /// <summary>
        /// One trigger of the event: the object, the script that names the event by its type name,
        /// the scenery it belongs to, and optional animation data used to check clip length.
        /// </summary>
        [Serializable]
        public class EventCall
        {
            public string objectPath;
            public string scenery;
            public string script;
            public GameObject gameObject;
            public ObjetoScript objectScript;
            public SoundEvent3D soundEvent3D;
            public tk2dSpriteAnimation tk2dSpriteAnimation;
            public string animation;
            /// <summary>
            /// SearchForSoundComponents sets this from the clip's frame count and fps, or to 0 when
            /// no sprite animation and clip name are set.
            /// </summary>
            public float clipTime;
            [TextArea]
            public string notes;

            /// <summary>
            /// Two nulls count as equal and reference fields use their own Equals. objectPath is
            /// not compared, so two calls that differ only in stored path are equal.
            /// </summary>
            public bool Equals(EventCall call)
            {
                return (this.scenery == null && call.scenery == null || this.scenery != null && this.scenery.Equals(call.scenery)) &&
                    (this.script == null && call.script == null || this.script != null && this.script.Equals(call.script)) &&
                    (this.gameObject == null && call.gameObject == null || this.gameObject != null && this.gameObject.Equals(call.gameObject)) &&
                    (this.objectScript == null && call.objectScript == null || this.objectScript != null && this.objectScript.Equals(call.objectScript)) &&
                    (this.soundEvent3D == null && call.soundEvent3D == null || this.soundEvent3D != null && this.soundEvent3D.Equals(call.soundEvent3D)) &&
                    (this.tk2dSpriteAnimation == null && call.tk2dSpriteAnimation == null || this.tk2dSpriteAnimation != null && this.tk2dSpriteAnimation.Equals(call.tk2dSpriteAnimation)) &&
                    (this.animation == null && call.animation == null || this.animation != null && this.animation.Equals(call.animation)) &&
                    this.clipTime.Equals(call.clipTime) &&
                    (this.notes == null && call.notes == null || this.notes != null && this.notes.Equals(call.notes));
            }

            /// <summary>
            /// Returns the name of each differing field on its own line. It uses the exact negation
            /// of the Equals test over the same fields, so the result is empty exactly when Equals
            /// is true. Example: if only scenery and notes differ, the result is "scenery", then
            /// "notes".
            /// </summary>
            public string Diff(EventCall call)
            {
                var sb = new StringBuilder();

                if (this.scenery != null || call.scenery != null)
                    if (this.scenery == null || !this.scenery.Equals(call.scenery))
                        sb.AppendLine("scenery");
                if (this.script != null || call.script != null)
                    if (this.script == null || !this.script.Equals(call.script))
                        sb.AppendLine("script");
                if (this.gameObject != null || call.gameObject != null)
                    if (this.gameObject == null || !this.gameObject.Equals(call.gameObject))
                        sb.AppendLine("gameObject");
                if (this.objectScript != null || call.objectScript != null)
                    if (this.objectScript == null || !this.objectScript.Equals(call.objectScript))
                        sb.AppendLine("objectScript");
                if (this.soundEvent3D != null || call.soundEvent3D != null)
                    if (this.soundEvent3D == null || !this.soundEvent3D.Equals(call.soundEvent3D))
                        sb.AppendLine("soundEvent3D");
                if (this.tk2dSpriteAnimation != null || call.tk2dSpriteAnimation != null)
                    if (this.tk2dSpriteAnimation == null || !this.tk2dSpriteAnimation.Equals(call.tk2dSpriteAnimation))
                        sb.AppendLine("tk2dSpriteAnimation");
                if (this.animation != null || call.animation != null)
                    if (this.animation == null || !this.animation.Equals(call.animation))
                        sb.AppendLine("animation");
                if (!this.clipTime.Equals(call.clipTime))
                    sb.AppendLine("clipTime");
                if (this.notes != null || call.notes != null)
                    if (this.notes == null || !this.notes.Equals(call.notes))
                        sb.AppendLine("notes");

                return sb.ToString();
            }
        }

        /// <summary>
        /// A call is identified by the hierarchy path of its object, as given by
        /// Globals.GetGameObjectPath, plus the script name. A different object at the same path
        /// therefore matches, and the first match wins.
        /// </summary>
        public EventCall GetCall(GameObject obj, string script)
        {
            if (this.calls == null)
                return null;

            foreach (var call in this.calls)
            {
                if (Globals.GetGameObjectPath(obj).Equals(Globals.GetGameObjectPath(call.gameObject)) && script.Equals(call.script))
                    return call;
            }
            return null;
        }

        /// <summary>
        /// Matches on scenery alone, whatever the script or object. CreateCalls uses this to skip
        /// adding an EnvironmentSoundManager call when any call already has that scenery.
        /// </summary>
        public EventCall GetCall(string scenery)
        {
            if (this.calls == null)
                return null;

            foreach (var call in this.calls)
            {
                if (scenery.Equals(call.scenery))
                    return call;
            }
            return null;
        }

        /// <summary>
        /// Compares calls pairwise in array order, so the same calls in a different order make the
        /// events unequal. SortAlphabetically gives both sides a common order.
        /// </summary>
        public bool Equals(FMODEvent ev)
        {
            if (!this.eventPath.Equals(ev.eventPath))
                return false;
            if (this.calls.Length != ev.calls.Length)
                return false;

            for (var i = 0; i < this.calls.Length; i++)
            {
                if (!this.calls[i].Equals(ev.calls[i]))
                    return false;
            }

            return this.event3D.Equals(ev.event3D) &&
                this.minDistance.Equals(ev.minDistance) &&
                this.maxDistance.Equals(ev.maxDistance) &&
                this.playMode.Equals(ev.playMode) &&
                this.length.Equals(ev.length) &&
                this.maxInstances.Equals(ev.maxInstances) &&
                this.stealing.Equals(ev.stealing);
        }

        /// <summary>
        /// eventPath is not compared. Calls are compared only up to the shorter list, and "Number
        /// of calls" flags a length mismatch. Example: three calls against two, with call 1
        /// differing only in notes, gives "Number of calls", "Call 1", "notes".
        /// </summary>
        public string Diff(FMODEvent ev)
        {
            var sb = new StringBuilder();

            if (!this.event3D.Equals(ev.event3D))
                sb.AppendLine("event3D");
            if (!this.minDistance.Equals(ev.minDistance))
                sb.AppendLine("minDistance");
            if (!this.maxDistance.Equals(ev.maxDistance))
                sb.AppendLine("maxDistance");
            if (!this.playMode.Equals(ev.playMode))
                sb.AppendLine("playMode");
            if (!this.length.Equals(ev.length))
                sb.AppendLine("length");
            if (!this.maxInstances.Equals(ev.maxInstances))
                sb.AppendLine("maxInstances");
            if (!this.stealing.Equals(ev.stealing))
                sb.AppendLine("stealing");
            if (this.calls.Length != ev.calls.Length)
                sb.AppendLine("Number of calls");

            for (var i = 0; i < this.calls.Length && i < ev.calls.Length; i++)
            {
                if (!this.calls[i].Equals(ev.calls[i]))
                {
                    sb.AppendLine("Call " + i);
                    sb.Append(this.calls[i].Diff(ev.calls[i]));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each message starts with a severity prefix "N#" that HasErrors reads: 1 for bad
        /// configuration or missing data, 2 for missing scenery, 3 for timing mismatches and 4 for
        /// empty notes. Without refresh, the cached list is returned unchanged.
        /// </summary>
        public List<string> GetErrors(bool refresh = false)
        {
            if (!refresh)
                return this.errors;

            this.errors.Clear();

            if (string.IsNullOrEmpty(this.eventPath))
                this.errors.Add("1#Event path is undefined");
            if (this.event3D && !this.eventPath.EndsWith("_3D"))
                this.errors.Add("1#3D event name not ending in _3D");
            if (!this.event3D && this.eventPath.EndsWith("_3D"))
                this.errors.Add("1#3D event without spatializer or 2D event name ending in _3D");
            if (this.event3D && this.maxDistance <= this.minDistance)
                this.errors.Add("1#Bad configuration in 3D event distances");
            if (!this.event3D && (this.minDistance != 0f || this.maxDistance != 0f))
                this.errors.Add("1#2D event with values in distances");
            if (string.IsNullOrEmpty(this.playMode))
                this.errors.Add("1#Play mode is undefined");
            if (this.maxInstances == 0)
                this.errors.Add("1#Max. instances is not configured");
            // Below 65 instances stealing must be "None", and at exactly 65 it must be empty;
            // above 65 there is no rule. Example: maxInstances 10 with stealing "" gives "Wrong
            // stealing value".
            if ((this.maxInstances < 65 && !"None".Equals(this.stealing)) || (this.maxInstances == 65 && !"".Equals(this.stealing)))
                this.errors.Add("1#Wrong stealing value");

            // Events listed in excludedCalls may have no calls without being reported as unused.
            if (!excludedCalls.Contains(this.eventPath))
            {
                if (this.calls == null || this.calls.Length == 0)
                    this.errors.Add("1#Event is unused (0 calls)");
            }

            // Skipped when calls is null, which the unused check above allows.
            for (var i = 0; this.calls != null && i < this.calls.Length; i++)
            {
                if (string.IsNullOrEmpty(this.calls[i].objectPath))
                    this.errors.Add("1#Call " + i + ": Object path is undefined");
                if (string.IsNullOrEmpty(this.calls[i].script))
                    this.errors.Add("1#Call " + i + ": Script is undefined");
                if (this.calls[i].gameObject == null)
                    this.errors.Add("1#Call " + i + ": Game object is missing");
                if (string.IsNullOrEmpty(this.calls[i].scenery))
                    this.errors.Add("2#Call " + i + ": Scenery is undefined");
                // Only checked when an animation name is set. The values are compared through
                // ToString, so numbers that print the same count as equal. Example: length 1.5
                // with clipTime 1.5 passes, but clipTime 1.4 adds a level-3 error.
                if (!string.IsNullOrEmpty(this.calls[i].animation) && !this.calls[i].clipTime.ToString().Equals(this.length.ToString()))
                    this.errors.Add("3#Call " + i + ": Clip time does not match event length");
                // The limit check runs only when the call's SoundEvent3D object also has a
                // SoundEventEmitter for this same event. The limit is compared with length times
                // 1000: length 2 gives 2000, so a limit of 2500 is reported and 1500 is not.
                var soundEventEmitter = this.calls[i].soundEvent3D != null ? this.calls[i].soundEvent3D.GetComponent<SoundEventEmitter>() : null;
                if (soundEventEmitter != null && soundEventEmitter.eventPath.Replace("event:/", "").Equals(this.eventPath))
                {
                    if (soundEventEmitter.randomLoopLimit > 0 && soundEventEmitter.randomLoopLimit > this.length * 1000)
                        this.errors.Add("3#Call " + i + ": Random loop limit (" + soundEventEmitter.randomLoopLimit + ") is greater than event length (" + this.length + ")");
                }
                if (string.IsNullOrEmpty(this.calls[i].notes))
                    this.errors.Add("4#Call " + i + ": Notes are empty");
            }

            return this.errors;
        }

        /// <summary>
        /// Reads only the cached list, so GetErrors(true) must run first. Matching is by prefix:
        /// type 3 matches "3#Call 0: ...".
        /// </summary>
        public bool HasErrors(int type)
        {
            foreach (var error in this.errors)
            {
                if (error.StartsWith(type.ToString() + "#"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the first call's sprite animation, clip name and clip time onto every call,
        /// including the first. At least one call must exist.
        /// </summary>
        public void PropagateAnimation()
        {
            foreach (var call in this.calls)
            {
                call.tk2dSpriteAnimation = this.calls[0].tk2dSpriteAnimation;
                call.animation = this.calls[0].animation;
                call.clipTime = this.calls[0].clipTime;
            }
        }

        /// <summary>
        /// Same pattern as PropagateAnimation, copying only the first call's notes.
        /// </summary>
        public void PropagateNotes()
        {
            foreach (var call in this.calls)
            {
                call.notes = this.calls[0].notes;
            }
        }

        /// <summary>
        /// Builds the plain-text block for one event; the three export methods join these blocks in
        /// list order.
        /// </summary>
        public string ExportToString()
        {
            var sw = new StringWriter();
            sw.WriteLine("Event: " + this.eventPath);
            sw.WriteLine(new string('=', 120));
            if (this.event3D)
            {
                sw.WriteLine("3D Event");
                sw.WriteLine("    Min. distance: " + this.minDistance);
                sw.WriteLine("    Max. distance: " + this.maxDistance);
            }
            else
            {
                sw.WriteLine("2D Event");
            }
            sw.WriteLine("Play mode: " + this.playMode);
            sw.WriteLine("Length: " + this.length);
            // The cast to object gives both branches of the conditional a common type, so a number
            // or the word "Infinite" can be printed.
            sw.WriteLine("Max. instances: " + (this.maxInstances < 65 ? this.maxInstances : (object)"Infinite"));
            sw.WriteLine("Stealing: " + this.stealing);

            // A null calls array is treated as empty, so only the event header is written.
            foreach (var call in calls ?? new EventCall[0])
            {
                sw.WriteLine();
                if (!string.IsNullOrEmpty(call.objectPath))
                {
                    sw.WriteLine("Object path: " + call.objectPath);
                    // The underline matches the heading length: "Object path: " has 13 characters,
                    // so the path "A/B" gets 16 dashes.
                    sw.WriteLine(new string('-', "Object path: ".Length + call.objectPath.Length));
                }
                if (!string.IsNullOrEmpty(call.scenery))
                    sw.WriteLine("Scenery: " + call.scenery);
                if (!string.IsNullOrEmpty(call.script))
                    sw.WriteLine("Component/script: " + call.script);
                if (call.objectScript != null)
                    sw.WriteLine("Interactive object: " + call.objectScript.objectName);
                if (call.tk2dSpriteAnimation != null)
                    sw.WriteLine("Animation: " + call.tk2dSpriteAnimation.name + "/" + call.animation);
                if (call.clipTime > 0)
                    sw.WriteLine("Time: " + call.clipTime);
                if (!string.IsNullOrEmpty(call.notes))
                    sw.WriteLine("Notes: " + call.notes);
            }
            sw.WriteLine();

            return sw.ToString();
        }
    }

    /// <summary>
    /// Event paths exempt from the unused checks in GetErrors and SearchForUnusedEvents.
    /// SearchForSoundComponents never gives them new calls, and RemoveCalls empties their calls.
    /// </summary>
    private static readonly string[] excludedCalls = {
        "FX/Interfaz/Acciones/Click",
        "FX/Interfaz/Acciones/MenuAcciones/ActionOn",
        "FX/Interfaz/Acciones/MenuAcciones/MenuAccionesAbrir",
        "FX/Interfaz/Acciones/MenuAcciones/MenuAccionesCerrar",
        "FX/Interfaz/Esencias/EsenciaError",
        "FX/Interfaz/Menu/MenuClick"
    };

    /// <summary>
    /// Set in Awake, so it points to whichever instance woke last.
    /// </summary>
    public static FMODEvents instance;
    /// <summary>
    /// The pending and FMOD catalogs have the same shape. Lookups, scans and reports choose one or
    /// the other through a flag or separate methods.
    /// </summary>
    public FMODEvent[] pending;
    public FMODEvent[] events;

    /// <summary>
    /// Filled by CleanCalls with the file name of every script, and read by RemoveCalls to drop
    /// calls whose script no longer exists.
    /// </summary>
    private List<string> gameScripts;
    /// <summary>
    /// Maps a script name to the event paths found in its source text, duplicates included.
    /// CleanCalls and CreateCalls rebuild it, and SearchForSoundComponents and RemoveCalls read it.
    /// </summary>
    private Dictionary<string, List<string>> soundScripts;
    /// <summary>
    /// SearchForSoundEvents appends each distinct event path here, without the prefix.
    /// </summary>
    private List<string> soundPaths;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Linear search with exact comparison that returns the first match. Callers pass the path
    /// without "event:/".
    /// </summary>
    public FMODEvent GetEvent(string path)
    {
        foreach (var ev in events)
        {
            if (ev.eventPath.Equals(path))
                return ev;
        }
        return null;
    }

    public FMODEvent GetPendingEvent(string path)
    {
        foreach (var ev in pending)
        {
            if (ev.eventPath.Equals(path))
                return ev;
        }
        return null;
    }

    /// <summary>
    /// Sorts both catalogs by event path, and each event's calls by object path. A call without an
    /// object path is keyed by "#" followed by its script. FMODEvent.Equals compares calls by
    /// position, so it depends on this order.
    /// </summary>
    public void SortAlphabetically()
    {
        this.events = this.events.OrderBy(ev => ev.eventPath).ToArray();
        foreach (var ev in this.events)
        {
            if (ev.calls != null)
                ev.calls = ev.calls.OrderBy(c => c.objectPath != null ? c.objectPath : "#" + c.script).ToArray();
        }
        this.pending = this.pending.OrderBy(ev => ev.eventPath).ToArray();
        foreach (var ev in this.pending)
        {
            if (ev.calls != null)
                ev.calls = ev.calls.OrderBy(c => c.objectPath != null ? c.objectPath : "#" + c.script).ToArray();
        }
    }

    /// <summary>
    /// Writes to gamedata under the current working directory, creating the folder if needed and
    /// overwriting the file. Process.Start then opens the file with the program the system
    /// associates with it.
    /// </summary>
    public void ExportPending()
    {
        var workingPath = Path.GetFullPath(".") + "/gamedata/";
        if (!Directory.Exists(workingPath))
            Directory.CreateDirectory(workingPath);
        var path = workingPath + "/fmod_pending_events.txt";
        var sw = new StringWriter();
        foreach (var ev in this.pending)
        {
            sw.Write(ev.ExportToString());
        }
        File.WriteAllText(path, sw.ToString());
        System.Diagnostics.Process.Start(path);
    }

    /// <summary>
    /// Same as ExportPending but reports the FMOD events list to its own file.
    /// </summary>
    public void ExportFMODEvents()
    {
        var workingPath = Path.GetFullPath(".") + "/gamedata/";
        if (!Directory.Exists(workingPath))
            Directory.CreateDirectory(workingPath);
        var path = workingPath + "/fmod_events_report.txt";
        var sw = new StringWriter();
        foreach (var ev in this.events)
        {
            sw.Write(ev.ExportToString());
        }
        File.WriteAllText(path, sw.ToString());
        System.Diagnostics.Process.Start(path);
    }

    /// <summary>
    /// Writes both lists to one file, pending first, each under a banner of 120 '#' characters.
    /// </summary>
    public void ExportAllEvents()
    {
        var workingPath = Path.GetFullPath(".") + "/gamedata/";
        if (!Directory.Exists(workingPath))
            Directory.CreateDirectory(workingPath);
        var path = workingPath + "/sound_events_report.txt";
        var sw = new StringWriter();
        sw.WriteLine(new string('#', 120));
        sw.WriteLine("PENDING EVENTS");
        sw.WriteLine(new string('#', 120));
        foreach (var ev in this.pending)
        {
            sw.Write(ev.ExportToString());
        }
        sw.WriteLine(new string('#', 120));
        sw.WriteLine("FMOD EVENTS");
        sw.WriteLine(new string('#', 120));
        foreach (var ev in this.events)
        {
            sw.Write(ev.ExportToString());
        }
        File.WriteAllText(path, sw.ToString());
        System.Diagnostics.Process.Start(path);
    }

    /// <summary>
    /// Uses the same unused rule as GetErrors, applied across both lists. Returns an empty string
    /// when every non-excluded event has at least one call.
    /// </summary>
    public string SearchForUnusedEvents()
    {
        var sb = new StringBuilder();
        foreach (var ev in this.pending)
        {
            if (!excludedCalls.Contains(ev.eventPath))
            {
                if (ev.calls == null || ev.calls.Length == 0)
                    sb.AppendLine("Pending event " + ev.eventPath + " is unused");
            }
        }
        foreach (var ev in this.events)
        {
            if (!excludedCalls.Contains(ev.eventPath))
            {
                if (ev.calls == null || ev.calls.Length == 0)
                    sb.AppendLine("FMOD event " + ev.eventPath + " is unused");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Must fill gameScripts and soundScripts before RemoveCalls runs, because RemoveCalls reads
    /// both to decide which calls to keep.
    /// </summary>
    public void CleanCalls()
    {
        // Get all scripts names
        this.gameScripts = new List<string>();
        this.soundScripts = new Dictionary<string, List<string>>();
        foreach (var filePath in Directory.GetFiles(Application.dataPath + "/Scripts", "*.cs", SearchOption.AllDirectories))
        {
            // Takes the text after the last backslash up to ".cs". For example,
            // "...\Scripts\Door.cs" gives "Door", which matches the class name that calls store in
            // script.
            var scriptName = filePath.Substring(filePath.LastIndexOf("\\") + 1, filePath.IndexOf(".cs") - (filePath.LastIndexOf("\\") + 1));
            this.gameScripts.Add(scriptName);
            // EnvironmentSoundManager's own source is not read; its events come from
            // EnvironmentSoundManager.config, which RemoveCalls checks separately.
            if (!scriptName.Equals(typeof(EnvironmentSoundManager).Name))
            {
                foreach (var line in File.ReadAllLines(filePath))
                {
                    // Example: the line Play("event:/FX/Door"); adds "FX/Door"; the 7 skipped
                    // characters are the length of "event:/".
                    if (line.Contains("event:/") && line.IndexOf('\"', line.IndexOf("event:/")) >= 0)
                    {
                        // Takes the text between "event:/" and the next double quote, so only the
                        // first quoted event on a line is captured; a line with "event:/" but no
                        // closing quote after it is skipped.
                        var soundEvent = line.Substring(line.IndexOf("event:/") + 7, line.IndexOf('\"', line.IndexOf("event:/")) - (line.IndexOf("event:/") + 7));
                        if (!this.soundScripts.ContainsKey(scriptName))
                            this.soundScripts.Add(scriptName, new List<string>());
                        this.soundScripts[scriptName].Add(soundEvent);
                    }
                }
            }
        }

        // Both lists are pruned against the same script data gathered above.
        foreach (var ev in pending)
            RemoveCalls(ev);
        foreach (var ev in events)
            RemoveCalls(ev);
    }

    /// <summary>
    /// Lee todos los scripts del juego, y busca cada componente que pueda producir eventos de sonido.
    /// Por cada componente localiza los eventos de sonidos referenciados e indicados en el campo evento.
    /// Si en algún evento no se ha encontrado una llamada, se añade una nueva con los datos requeridos.
    /// </summary>
    private void CreateCalls(bool pendingEvents)
    {
        // Get all scripts names
        this.soundScripts = new Dictionary<string, List<string>>();
        // Rebuilds soundScripts the same way CleanCalls does but leaves gameScripts untouched.
        // SearchForSoundComponents later reads the result.
        foreach (var filePath in Directory.GetFiles(Application.dataPath + "/Scripts", "*.cs", SearchOption.AllDirectories))
        {
            var scriptName = filePath.Substring(filePath.LastIndexOf("\\") + 1, filePath.IndexOf(".cs") - (filePath.LastIndexOf("\\") + 1));
            if (!scriptName.Equals(typeof(EnvironmentSoundManager).Name))
            {
                foreach (var line in File.ReadAllLines(filePath))
                {
                    if (line.Contains("event:/"))
                    {
                        var soundEvent = line.Substring(line.IndexOf("event:/") + 7, line.IndexOf('\"', line.IndexOf("event:/")) - (line.IndexOf("event:/") + 7));
                        if (!this.soundScripts.ContainsKey(scriptName))
                            this.soundScripts.Add(scriptName, new List<string>());
                        this.soundScripts[scriptName].Add(soundEvent);
                    }
                }
            }
        }

        // Get game objects
        GameObject gameInit = null;
        // gameInit stays null if no root object is named "GameInit". The EnvironmentSoundManager
        // calls below are attached to it.
        foreach (var obj in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (obj.name.Equals("GameInit"))
            {
                gameInit = obj;
                break;
            }
        }

        // Find EnvironmentSoundManager sound scripts
        foreach (var ev in EnvironmentSoundManager.config)
        {
            if (ev.eventPath != null)
            {
                // The flag chooses which catalog receives the calls. Config rows for events
                // missing from that catalog are ignored.
                var fmodEv = pendingEvents ? this.GetPendingEvent(ev.eventPath.Replace("event:/", "")) : this.GetEvent(ev.eventPath.Replace("event:/", ""));
                // A call is added only when no call of this event already has the config row's
                // scenery, so running again adds nothing new.
                if (fmodEv != null && fmodEv.GetCall(ev.scenery) == null)
                {
                    var call = new FMODEvent.EventCall()
                    {
                        objectPath = Globals.GetGameObjectPath(gameInit),
                        scenery = ev.scenery,
                        script = typeof(EnvironmentSoundManager).Name,
                        gameObject = gameInit
                    };
                    // The array is replaced by a longer copy because serialized arrays cannot grow
                    // in place.
                    if (fmodEv.calls == null)
                    {
                        fmodEv.calls = new FMODEvent.EventCall[] { call };
                    }
                    else
                    {
                        var calls = fmodEv.calls.ToList();
                        calls.Add(call);
                        fmodEv.calls = calls.ToArray();
                    }
                }
            }
        }

        // Iterate through all root game objects
        foreach (var rootObj in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            // Everything under this root, children included, is left out of the scan.
            if (!rootObj.name.Equals("ObjetosInventario"))
            {
                SearchForSoundComponents(rootObj.transform, pendingEvents);
            }
        }
    }

    /// <summary>
    /// Para un evento dado recorre las llamadas en busca de la referencia en los scripts de sonido declarados.
    /// </summary>
    private void RemoveCalls(FMODEvent fmev)
    {
        // Excluded events, and events without calls, start from an empty array, so excluded events
        // always end with no calls.
        if (excludedCalls.Contains(fmev.eventPath) || fmev.calls == null)
        {
            fmev.calls = new FMODEvent.EventCall[0];
        }

        // Calls are removed from a list copy while the original array is enumerated, because
        // removing from the collection being enumerated would throw.
        var calls = fmev.calls.ToList();
        foreach (var call in fmev.calls)
        {
            // A call whose script name is no longer a .cs file under Scripts is dropped without
            // further checks.
            if (!this.gameScripts.Contains(call.script))
            {
                calls.Remove(call);
                continue;
            }

            // Look for IEventoSonido components with events configured
            var contained = false;
            if (call.gameObject != null)
            {
                // First test: a component on the live object still lists "event:/" plus this
                // event's path.
                foreach (var comp in call.gameObject.GetComponents<IEventoSonido>())
                {
                    if (comp.GetEventosSonido().Contains("event:/" + fmev.eventPath))
                    {
                        contained = true;
                        break;
                    }
                }
            }

            if (!contained)
            {
                // Check whether event was referenced in EnvironmentSoundManager's CSV
                if (call.script.Equals(typeof(EnvironmentSoundManager).Name))
                {
                    // Second test, for EnvironmentSoundManager calls only: a config row has the
                    // same scenery and the same event once the prefix is stripped.
                    foreach (var ev in EnvironmentSoundManager.config)
                    {
                        if (call.scenery.Equals(ev.scenery) && ev.eventPath != null && fmev.eventPath.Equals(ev.eventPath.Replace("event:/", "")))
                        {
                            contained = true;
                            break;
                        }
                    }
                }
                if (!contained)
                {
                    // Look for script sound declarations
                    contained = this.soundScripts.ContainsKey(call.script) && this.soundScripts[call.script].Contains(fmev.eventPath);

                    if (!contained)
                    {
                        calls.Remove(call);
                    }
                }
            }
        }
        fmev.calls = calls.ToArray();
    }

    /// <summary>
    /// Depth-first over the hierarchy, in two passes per node: scripts whose source names events,
    /// then IEventoSonido components with configured events. Each pass either adds a call keyed by
    /// object path and script, or refreshes the existing call's derived fields.
    /// </summary>
    private void SearchForSoundComponents(Transform node, bool pendingEvents)
    {
        // Check each script containing sound events
        foreach (var script in this.soundScripts.Keys)
        {
            // GetComponent(string) looks the component up by type name, so the key from the file
            // name must match the class name.
            if (node.GetComponent(script) != null)
            {
                foreach (var soundEvent in this.soundScripts[script])
                {
                    // Event strings that are not in the chosen catalog are ignored.
                    var fmev = pendingEvents ? GetPendingEvent(soundEvent) : GetEvent(soundEvent);

                    // Add call if event path not found in current event's calls
                    if (fmev != null && !excludedCalls.Contains(fmev.eventPath) && fmev.GetCall(node.gameObject, script) == null)
                    {
                        // Scenery comes from the first SoundEvent3D with a non-empty scenery. If
                        // the result is empty, the ObjetoScript's escenario is used, or "" when
                        // there is none.
                        var scenery = string.Empty;
                        foreach (var ev3d in node.GetComponents<SoundEvent3D>())
                        {
                            scenery = ev3d.scenery;
                            if (!string.IsNullOrEmpty(scenery))
                                break;
                        }
                        if (scenery.Equals(""))
                            scenery = node.GetComponent<ObjetoScript>() != null ? node.GetComponent<ObjetoScript>().escenario : "";

                        var call = new FMODEvent.EventCall()
                        {
                            objectPath = Globals.GetGameObjectPath(node.gameObject),
                            scenery = scenery,
                            script = script,
                            gameObject = node.gameObject,
                            objectScript = node.GetComponent<ObjetoScript>()
                        };
                        // Check whether SoundEvent3D exists
                        foreach (var comp in node.GetComponents<SoundEvent3D>())
                        {
                            if (comp.GetEventosSonido().Contains("event:/" + fmev.eventPath))
                            {
                                call.soundEvent3D = comp;
                                break;
                            }
                        }
                        if (fmev.calls == null)
                        {
                            fmev.calls = new FMODEvent.EventCall[] { call };
                        }
                        else
                        {
                            var calls = fmev.calls.ToList();
                            calls.Add(call);
                            fmev.calls = calls.ToArray();
                        }
                    }
                    else if (fmev != null && fmev.GetCall(node.gameObject, script) != null)
                    {
                        // Update property values
                        var call = fmev.GetCall(node.gameObject, script);
                        var scenery = string.Empty;
                        foreach (var ev3d in node.GetComponents<SoundEvent3D>())
                        {
                            scenery = ev3d.scenery;
                            if (!string.IsNullOrEmpty(scenery))
                                break;
                        }
                        if (scenery.Equals(""))
                            scenery = node.GetComponent<ObjetoScript>() != null ? node.GetComponent<ObjetoScript>().escenario : "";
                        if (!scenery.Equals(""))
                        {
                            // An existing scenery is replaced only when it is empty or contains
                            // "SharedObjects", so a value set by hand elsewhere is kept.
                            if (string.IsNullOrEmpty(call.scenery) || call.scenery.Contains("SharedObjects"))
                            {
                                call.scenery = scenery;
                            }
                        }

                        // objectScript is refreshed every pass. soundEvent3D keeps its old value
                        // when no SoundEvent3D on the node lists this event.
                        call.objectScript = node.GetComponent<ObjetoScript>();
                        // Check whether SoundEvent3D exists
                        foreach (var comp in node.GetComponents<SoundEvent3D>())
                        {
                            if (comp.GetEventosSonido().Contains("event:/" + fmev.eventPath))
                            {
                                call.soundEvent3D = comp;
                                break;
                            }
                        }
                        if (call.tk2dSpriteAnimation != null && !string.IsNullOrEmpty(call.animation))
                        {
                            // The clip time is the clip's frame count divided by its fps, and is
                            // reset to 0 when no sprite animation or clip name is set.
                            var clip = call.tk2dSpriteAnimation.GetClipByName(call.animation);
                            call.clipTime = clip.frames.Length / clip.fps;
                        }
                        else
                        {
                            call.clipTime = 0;
                        }
                    }
                }
            }
        }

        // Search for IEventoSonido components
        foreach (var comp in node.GetComponents<IEventoSonido>())
        {
            // The script name stored for these calls is the runtime type name from
            // GetType().ToString(), which includes any namespace.
            foreach (var soundEvent in comp.GetEventosSonido())
            {
                // Null and whitespace-only entries are skipped.
                if (soundEvent != null && !soundEvent.Trim().Equals(""))
                {
                    var fmev = pendingEvents ? this.GetPendingEvent(soundEvent.Replace("event:/", "")) : this.GetEvent(soundEvent.Replace("event:/", ""));

                    // Add call if event path not found in current event's calls
                    if (fmev != null && !excludedCalls.Contains(fmev.eventPath) && fmev.GetCall(node.gameObject, comp.GetType().ToString()) == null)
                    {
                        var scenery = string.Empty;
                        foreach (var ev3d in node.GetComponents<SoundEvent3D>())
                        {
                            scenery = ev3d.scenery;
                            if (!string.IsNullOrEmpty(scenery))
                                break;
                        }
                        if (scenery.Equals(""))
                            scenery = node.GetComponent<ObjetoScript>() != null ? node.GetComponent<ObjetoScript>().escenario : "";

                        var call = new FMODEvent.EventCall()
                        {
                            objectPath = Globals.GetGameObjectPath(node.gameObject),
                            scenery = scenery,
                            script = comp.GetType().ToString(),
                            gameObject = node.gameObject,
                            objectScript = node.GetComponent<ObjetoScript>()
                        };
                        // Check whether SoundEvent3D exists
                        foreach (var soundEvent3D in node.GetComponents<SoundEvent3D>())
                        {
                            if (soundEvent3D.GetEventosSonido().Contains("event:/" + fmev.eventPath))
                            {
                                call.soundEvent3D = soundEvent3D;
                                break;
                            }
                        }
                        if (fmev.calls == null)
                        {
                            fmev.calls = new FMODEvent.EventCall[] { call };
                        }
                        else
                        {
                            var calls = fmev.calls.ToList();
                            calls.Add(call);
                            fmev.calls = calls.ToArray();
                        }
                    }
                    else if (fmev != null && fmev.GetCall(node.gameObject, comp.GetType().ToString()) != null)
                    {
                        // Update property values
                        var call = fmev.GetCall(node.gameObject, comp.GetType().ToString());
                        var scenery = string.Empty;
                        foreach (var ev3d in node.GetComponents<SoundEvent3D>())
                        {
                            scenery = ev3d.scenery;
                            if (!string.IsNullOrEmpty(scenery))
                                break;
                        }
                        if (scenery.Equals(""))
                            scenery = node.GetComponent<ObjetoScript>() != null ? node.GetComponent<ObjetoScript>().escenario : "";
                        if (!scenery.Equals(""))
                        {
                            if (string.IsNullOrEmpty(call.scenery) || call.scenery.Contains("SharedObjects"))
                            {
                                call.scenery = scenery;
                            }
                        }
                        call.objectScript = node.GetComponent<ObjetoScript>();
                        // Check whether SoundEvent3D exists
                        foreach (var soundEvent3D in node.GetComponents<SoundEvent3D>())
                        {
                            if (soundEvent3D.GetEventosSonido().Contains("event:/" + fmev.eventPath))
                            {
                                call.soundEvent3D = soundEvent3D;
                                break;
                            }
                        }
                        if (call.tk2dSpriteAnimation != null && !string.IsNullOrEmpty(call.animation))
                        {
                            var clip = call.tk2dSpriteAnimation.GetClipByName(call.animation);
                            // The cast forces float division: 12 frames at 8 fps gives 1.5, which
                            // GetErrors then compares with the event length.
                            call.clipTime = (float)clip.frames.Length / clip.fps;
                        }
                        else
                        {
                            call.clipTime = 0;
                        }
                    }
                }
            }
        }

        // Iterate through children
        foreach (Transform child in node)
        {
            SearchForSoundComponents(child, pendingEvents);
        }
    }

    /// <summary>
    /// Busca todos las instancias de clases que implementan la interfaz IEventoSonido.
    /// </summary>
    private void SearchForSoundEvents(Transform node)
    {
        // Search for IEventoSonido components
        foreach (var comp in node.GetComponents<IEventoSonido>())
        {
            // Collects each distinct configured event path from the node and all its children;
            // soundPaths must already exist when this runs.
            foreach (var soundEvent in comp.GetEventosSonido())
            {
                if (soundEvent != null && !soundEvent.Trim().Equals(""))
                {
                    // The prefix is stripped so entries compare directly with eventPath values.
                    var soundPath = soundEvent.Replace("event:/", "");
                    if (!this.soundPaths.Contains(soundPath))
                        this.soundPaths.Add(soundPath);
                }
            }
        }

        // Iterate through children
        foreach (Transform child in node)
        {
            SearchForSoundEvents(child);
        }
    }
}
