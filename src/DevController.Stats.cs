/*
 * Developer statistics panel drawn with Unity IMGUI. It counts script lines, cross-checks FMOD
 * event paths found in scripts and scene components against the events in the loaded banks, and
 * validates the localized text JSON in Resources against the text ids used by scripts and
 * components. Each section does its scanning only inside the branch of its Run button and leaves
 * results in shared fields (stat_*, sound_errors, text_errors, text_dupes), which persist across
 * frames and are displayed by the Print methods. Script paths are listed once into stat_scripts
 * and reused by every section until ResetAll empties that list.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using FMOD.Studio;
using FMODUnity;
using Debug = UnityEngine.Debug;


public partial class DevController : MonoBehaviour
{
    /// <summary>
    /// Appends a purple rich-text summary of currentEvent to currentCallText, with distances only
    /// for 3D events, and ends with a blank line so the next block is separated.
    /// </summary>
    private void PrintCurrentEventDesc()
    {
        if (currentEvent.event3D)
        {
            currentCallText += "<color=#" + FColor.purple + ">3D Event</color>\n";
            currentCallText += "<color=#" + FColor.purple + ">    Min. distance: " + currentEvent.minDistance.ToString() + "</color>\n";
            currentCallText += "<color=#" + FColor.purple + ">    Max. distance: " + currentEvent.maxDistance.ToString() + "</color>\n";
        }
        else
        {
            currentCallText += "<color=#" + FColor.purple + ">2D Event</color>\n";
        }
        currentCallText += "<color=#" + FColor.purple + ">Play mode: " + currentEvent.playMode + "</color>\n";
        currentCallText += "<color=#" + FColor.purple + ">Length: " + currentEvent.length.ToString() + "</color>\n";
        // Values below 65 print as a number, so 64 shows "64", while 65 or more shows "Infinite";
        // the cast to object lets both branches of the conditional share one type.
        currentCallText += "<color=#" + FColor.purple + ">Max. instances: " +
                            (currentEvent.maxInstances < 65 ? (object)currentEvent.maxInstances : "Infinite") + "</color>\n";
        currentCallText += "<color=#" + FColor.purple + ">Stealing: " + currentEvent.stealing + "</color>\n\n";

    }

    /// <summary>
    /// Public entry that draws only the sound section and its results, reusing the same Run logic
    /// as the full Stats panel.
    /// </summary>
    public void SoundModuleStats()
    {
        SoundStats();
        PrintSoundStats();
    }

    /// <summary>
    /// Draws the sound log; Clear only empties the static text and leaves the scroll position as it
    /// is.
    /// </summary>
    private void SoundLog()
    {
        if (Button("Clear", GUI.skin.button, GUILayout.Width(200)))
        {
            soundLog = "";
        }

        // IMGUI returns the new scroll position each frame, so it must be stored back in
        // scrollSoundLog or the view would snap back on the next repaint.
        scrollSoundLog = GUILayout.BeginScrollView(scrollSoundLog, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
        GUILayout.TextArea(soundLog, console, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Static so any code can log without a DevController reference; each entry is wrapped in a
    /// color tag and by default starts on a new line, so passing newline false continues the
    /// previous line.
    /// </summary>
    public static void LogSound(string color, string text, bool newline = true)
    {
        soundLog += (newline ? "\n" : "") + "<color=#" + color + ">" + text + "</color>";
        // Setting y to positive infinity makes the scroll view clamp to its end on the next draw,
        // keeping the newest entry in view.
        scrollSoundLog.y = float.PositiveInfinity;
    }

    public static void LogSound(string text, bool newline = true)
    {
        LogSound(FColor.white, text, newline);
    }

    /// <summary>
    /// Clearing stat_scripts as well means the next Run of any section lists the script files again
    /// instead of reusing the cached list.
    /// </summary>
    private void ResetAll()
    {
        stat_scripts.Clear();
        stat_codeLines = 0;
        stat_gameObjects = 0;
        stat_components = 0;
        stat_banks.Clear();
        stat_totalSounds.Clear();
        stat_usedSounds.Clear();
        stat_unusedSounds.Clear();
        sound_errors.Clear();
        stat_eventCalls.Clear();
        stat_eventDescs.Clear();
        stat_wordsCount.Clear();
        stat_textTypes.Clear();
        stat_texts.Clear();
        stat_totalTexts.Clear();
        stat_usedTexts.Clear();
        stat_refTexts.Clear();
        text_errors.Clear();
        text_dupes.Clear();
    }

    /// <summary>
    /// Two columns: the left one holds the reset button and the run controls with code and sound
    /// results, the right one shows the text results. Sections run in this order every frame, so a
    /// reset above takes effect before any section draws.
    /// </summary>
    private void Stats()
    {
        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical(GUILayout.Width(280));
        GUILayout.Space(8);
        if (GUILayout.Button("Reset all"))
        {
            ResetAll();
        }

        CodeStats();
        PrintCodeStats();

        SoundStats();
        PrintSoundStats();

        TextStats();

        GUILayout.EndVertical();
        GUILayout.BeginVertical(GUILayout.Width(784));
        GUILayout.Space(8);

        PrintTextStats();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Line counts come from File.ReadAllLines, so blank and comment lines are counted too; a file
    /// of 120 lines adds 120.
    /// </summary>
    private void CodeStats()
    {
        label.normal.textColor = colors["orange_fg"];
        GUILayout.Label(" Code", label);
        if (Button("Run"))
        {
            if (stat_scripts.Count == 0)
            {
                // The script list is built only when empty, recursively from the Scripts folder
                // under Application.dataPath, and then shared with the sound and text scans.
                stat_scripts = Directory.GetFiles(Application.dataPath + "/Scripts", "*.cs", SearchOption.AllDirectories).ToList();
            }

            // Counters are zeroed on each Run so repeated runs do not accumulate.
            stat_codeLines = 0;
            stat_components = 0;
            foreach (string script in stat_scripts)
            {
                string[] lines = File.ReadAllLines(script);
                stat_codeLines += lines.Length;
            }

            // stat_gameObjects is zeroed before each root of the active scene is passed to
            // CountHierarchy.
            stat_gameObjects = 0;
            foreach (GameObject obj in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                CountHierarchy(obj.transform);
            }
        }
    }



    /// <summary>
    /// Builds the set of used event paths from script literals, the essence list and IEventoSonido
    /// components, then walks every loaded bank. From this it gets totals, unused events and
    /// per-event descriptions, and flags naming, stealing and missing-event errors.
    /// </summary>
    private void SoundStats()
    {
        label.normal.textColor = colors["orange_fg"];
        GUILayout.Label(" Sound", label);
        if (Button("Run"))
        {
            if (stat_scripts.Count == 0)
            {
                stat_scripts = Directory.GetFiles(Application.dataPath + "/Scripts", "*.cs", SearchOption.AllDirectories).ToList();
            }

            stat_banks.Clear();
            stat_totalSounds.Clear();
            stat_usedSounds.Clear();
            stat_unusedSounds.Clear();
            sound_errors.Clear();
            stat_eventCalls.Clear();
            stat_eventDescs.Clear();

            // Essence events are built at runtime from a prefix plus a name, so they cannot be
            // found as literals; each essence name is added here with that prefix.
            foreach (string essence in Globals.objetos.GetComponent<ObjetosScript>().essences)
            {
                stat_usedSounds.Add("event:/FX/Esencias/" + essence);
            }

            foreach (string script in stat_scripts)
            {
                foreach (string line in File.ReadAllLines(script))
                {
                    if (line.Contains("event:/"))
                    {
                        string evtPath;
                        // Only the first "event:/" on a line is taken, cut up to the next double
                        // quote: a line containing "event:/FX/Door" yields event:/FX/Door.
                        int position = line.IndexOf("event:/");
                        evtPath = line.Substring(position, line.IndexOf('"', line.IndexOf("event:/")) - position);
                        if (!stat_usedSounds.Contains(evtPath))
                        {
                            stat_usedSounds.Add(evtPath);
                        }
                        // Each call site is recorded as event path, " > ", full script path, once
                        // per pair, so the same event used in two files gives two entries.
                        string callpath = evtPath + " > " + script;
                        if (!stat_eventCalls.Contains(callpath))
                        {
                            stat_eventCalls.Add(callpath);
                        }
                    }
                }
            }
            GameObject[] objects = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (GameObject go in objects)
            {
                // Passing true includes inactive children, so sounds on disabled objects still
                // count as used; essence paths are left out because they were added from the
                // essence list.
                foreach (var sound in go.GetComponentsInChildren<IEventoSonido>(true))
                {
                    foreach (string evtPath in sound.GetEventosSonido())
                    {
                        if (evtPath != null && !evtPath.Trim().Equals("") && !stat_usedSounds.Contains(evtPath) && !evtPath.Contains("FX/Esencias/"))
                        {
                            stat_usedSounds.Add(evtPath);
                        }
                    }
                }
                // A second, recursive walk over the same root records per-object call sites, which
                // the GetComponentsInChildren pass above does not do.
                SearchForIEventoSonido(go.transform);
            }

            // Literals that are concatenated in code, such as the essence prefix built above, are
            // cut at their closing quote and leave bare prefixes; removing them keeps them out of
            // the missing-event report.
            stat_usedSounds.Remove("event:/");
            stat_usedSounds.Remove("event:/FX/Esencias/");
            stat_usedSounds.Remove("event:/FX/Entorno/Ascensor_");
            stat_usedSounds.Remove("event:/FX/Escenarios/Tribunal/Campanadas_");

            // Only banks currently loaded in the Studio system are inspected, so events in
            // unloaded banks will look missing.
            RuntimeManager.StudioSystem.getBankList(out Bank[] banks);

            foreach (Bank bank in banks)
            {
                bank.getPath(out string path);
                bank.getEventCount(out int number);
                // Bank path mapped to its event count.
                stat_banks.Add(path, number);

                bank.getEventList(out EventDescription[] events);
                foreach (EventDescription eventDesc in events)
                {
                    eventDesc.getPath(out path);
                    // An event present in several banks is described and counted once, on its
                    // first occurrence.
                    if (!stat_totalSounds.Contains(path))
                    {
                        stat_totalSounds.Add(path);
                        if (!stat_usedSounds.Contains(path))
                        {
                            stat_unusedSounds.Add(path);
                        }
                        string eventDescription = "Event: " + path;
                        // Header underline of 120 '=' characters; lines use \r\n.
                        eventDescription += "\r\n" + new string('=', 120);

                        eventDesc.is3D(out bool tdEvent);
                        if (tdEvent)
                        {
                            eventDescription += "\r\n3D Event";
                            eventDesc.getMinMaxDistance(out float minDistance, out float maxDistance);
                            eventDescription += "\r\n    Min. distance: " + minDistance.ToString();
                            eventDescription += "\r\n    Max. distance: " + maxDistance.ToString();
                            // Naming rule: a 3D event must end in _3D, and a 2D event must not.
                            if (!path.EndsWith("_3D"))
                            {
                                sound_errors.Add(path + ": 3D event name not ending in _3D");
                            }
                        }
                        else
                        {
                            eventDescription += "\r\n2D Event";
                            if (path.EndsWith("_3D"))
                            {
                                sound_errors.Add(path + ": 3D event without spatializer");
                            }
                        }

                        eventDesc.isOneshot(out bool oneshot);
                        eventDescription += oneshot ? "\r\nPlay mode: ONESHOT" : "\r\nPlay mode: LOOP";

                        eventDesc.isStream(out bool stream);
                        eventDescription += "\r\nStream: " + stream.ToString();
                        eventDesc.getLength(out int length);
                        // FMOD reports length in milliseconds, shown here in seconds: 2500 prints
                        // as 2.5.
                        eventDescription += "\r\nLength: " + (length / 1000.0f).ToString();

                        eventDesc.getID(out FMOD.GUID eventID);
                        XmlDocument xml = new XmlDocument();
                        // With no resolver, Load does not fetch external DTDs or entities
                        // referenced by the metadata file.
                        xml.XmlResolver = null;
                        // The Studio metadata folder is taken as the sibling of the project
                        // file, and each event's XML is named after its GUID. An event without
                        // that file gets no instance or stealing lines.
                        string metadataPath = FMODUnity.Settings.Instance.SourceProjectPath.Substring(0, FMODUnity.Settings.Instance.SourceProjectPath.LastIndexOf("/")) + "/Metadata/Event/" + eventID.ToString() + ".xml";
                        if (path.StartsWith("event:/") && File.Exists(metadataPath))
                        {
                            xml.Load(metadataPath);
                            // A missing maxVoices property is reported as infinite instances with
                            // an empty stealing value.
                            XmlNode xmlNode = xml.SelectSingleNode("//objects/object/property[@name='maxVoices']/value");
                            if (xmlNode != null)
                            {

                                eventDescription += "\r\nMax. instances: " + xmlNode.InnerText;
                                xmlNode = xml.SelectSingleNode("//objects/object/property[@name='voiceStealing']/value");
                                if (xmlNode != null)
                                {
                                    // Only the value "3" is accepted and printed as None; any
                                    // other value is printed raw and also logged as an error.
                                    if (xmlNode.InnerText.Equals("3"))
                                    {
                                        eventDescription += "\r\nStealing: None";
                                    }
                                    else
                                    {
                                        eventDescription += "\r\nStealing: " + xmlNode.InnerText;
                                        sound_errors.Add(path + ": Wrong stealing value");
                                    }
                                }
                                else
                                {
                                    eventDescription += "\r\nStealing:";
                                }
                            }
                            else
                            {
                                eventDescription += "\r\nMax. instances: Infinite";
                                eventDescription += "\r\nStealing:";
                            }
                        }
                        // A trailing line break separates this description from the next when they
                        // are joined.
                        stat_eventDescs.Add(eventDescription + "\r\n");
                    }
                }
            }

            // Every used path, whether from scripts, essences or components, must exist in some
            // loaded bank.
            foreach (string eventPath in stat_usedSounds)
            {
                if (!stat_totalSounds.Contains(eventPath))
                {
                    sound_errors.Add(eventPath + ": Missing event in FMOD");
                }
            }

            // Applies the same _3D naming rule to the event3D flags stored in the FMODEvents list,
            // independently of what the banks report.
            foreach (FMODEvents.FMODEvent evt in FMODEvents.instance.events)
            {
                if (evt.event3D && !evt.eventPath.EndsWith("_3D"))
                {
                    sound_errors.Add(evt.eventPath + ": 3D event name not ending in _3D");
                }
                if (!evt.event3D && evt.eventPath.EndsWith("_3D"))
                {
                    sound_errors.Add(evt.eventPath + ": 2D event name ending in _3D");
                }
            }
        }
        
    }

    /// <summary>
    /// Recursively visits node and every descendant, whatever their active state, and records each
    /// non-blank event path as path, " &gt; ", object path from Globals.GetGameObjectPath and the
    /// component type in parentheses, once per entry and never for essence paths.
    /// </summary>
    private void SearchForIEventoSonido(Transform node)
    {
        foreach (var sound in node.GetComponents<IEventoSonido>())
        {
            foreach (string evtPath in sound.GetEventosSonido())
            {
                if (evtPath != null && !evtPath.Trim().Equals(""))
                {
                    string callpath = evtPath + " > " + Globals.GetGameObjectPath(node) + "(" + sound.GetType() + ")";
                    if (!stat_eventCalls.Contains(callpath) && !callpath.Contains("FX/Esencias/"))
                    {
                        stat_eventCalls.Add(callpath);
                    }
                }
            }
        }
        foreach (Transform child in node)
        {
            SearchForIEventoSonido(child);
        }

    }


   
    
    // comprueba todos los scripts
    // comprueba TODO EL JSON
    private void TextStats()
    {
        label.normal.textColor = colors["orange_fg"];
        GUILayout.Label(" Texts", label);
        GUILayout.BeginHorizontal();
        // Toggles are redrawn every frame and read when Run is pressed.
        findDupes = GUILayout.Toggle(findDupes, " Find duplicates");
        // Exclude rules is forced off whenever duplicate search is off.
        excludeRules = GUILayout.Toggle(excludeRules, " Exclude rules") && findDupes;
        GUILayout.EndHorizontal();
        if (Button("Run"))
        {
            if (stat_scripts.Count == 0)
            {
                stat_scripts = Directory.GetFiles(Application.dataPath + "/Scripts", "*.cs", SearchOption.AllDirectories).ToList();
            }

            // Every text collection is cleared on Run, so results reflect only this run.
            stat_wordsCount.Clear();
            stat_textTypes.Clear();
            stat_texts.Clear();
            stat_totalTexts.Clear();
            stat_usedTexts.Clear();
            stat_refTexts.Clear();
            text_errors.Clear();
            text_dupes.Clear();

            TextAsset text_file;

            foreach (string script in stat_scripts)
            {
                string[] lines = File.ReadAllLines(script);
                if (script.Contains("GameStatistics.cs"))
                {
                    continue;
                }
                foreach (string line in lines)
                {
                    if (line.Contains("text:/"))
                    {
                        int position = line.IndexOf("text:/");
                        // Only the first "text:/" on a line is used, cut at the next double quote
                        // and stripped of the prefix: a line containing "text:/T_HELLO" adds
                        // T_HELLO.
                        string textPath = line.Substring(position, line.IndexOf('"', line.IndexOf("text:/")) - position).Replace("text:/", "");
                        if (textPath.Length > 0 && !stat_usedTexts.Contains(textPath))
                        {
                            stat_usedTexts.Add(textPath);
                        }
                    }
                }
            }

            GameObject[] objects = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (GameObject go in objects)
            {
                foreach (var text in go.GetComponentsInChildren<ITexto>(true))
                {
                    foreach (string textPath in text.GetTextIds())
                    {
                        if (textPath != null && !textPath.Trim().Equals("") && !stat_usedTexts.Contains(textPath))
                        {
                            stat_usedTexts.Add(textPath.Replace("text:/", ""));
                        }
                    }
                }
            }

            // When the asset cannot be loaded, all JSON checks, including the reference and usage
            // checks below, are skipped and only previously stored results remain.
            text_file = Resources.Load<TextAsset>("therefore_texts");
            if (text_file != null)
            {
                // Expected shape: a list of items, each with scenery, type, id and a languages
                // list; each language has a language code and a texts list of entries with text
                // and rules.
                IList json = MiniJSON.Json.Deserialize(text_file.text) as IList;
                foreach (var item in json)
                {
                    string scenery = ((IDictionary)item)["scenery"] as string;
                    string type = ((IDictionary)item)["type"] as string;
                    string id = ((IDictionary)item)["id"] as string;
                    // Ids starting LOGRO_ are counted as used even if nothing references them.
                    if (id.StartsWith("LOGRO_"))
                    {
                        stat_usedTexts.Add(id);
                    }
                    stat_totalTexts.Add(id);
                    if (!stat_textTypes.ContainsKey(type))
                    {
                        // Per type, slot 0 counts all texts and slot 1 counts used ones.
                        stat_textTypes.Add(type, new[] { 0, 0 });
                    }

                    stat_textTypes[type][0]++;
                    if (!stat_texts.ContainsKey(scenery))
                    {
                        // stat_texts maps scenery to type to two id lists: index 0 holds all ids
                        // and index 1 the used ones, later read by the report buttons.
                        stat_texts.Add(scenery, new Dictionary<string, List<string>[]>());
                    }
                    if (!stat_texts[scenery].ContainsKey(type))
                    {
                        stat_texts[scenery].Add(type, new List<string>[2]);
                        stat_texts[scenery][type][0] = new List<string>();
                        stat_texts[scenery][type][1] = new List<string>();
                    }
                    stat_texts[scenery][type][0].Add(id);
                    // Usage is decided from stat_usedTexts as it stands now, filled from scripts,
                    // components and LOGRO_ ids seen so far.
                    if (stat_usedTexts.Contains(id))
                    {
                        stat_textTypes[type][1]++;
                        stat_texts[scenery][type][1].Add(id);
                    }
                    // Each type requires an id prefix, with && binding before ||: a dialog with id
                    // T_01 is flagged. Types not listed have no prefix rule.
                    if (type.Equals("dialog") && !id.StartsWith("D") ||
                        type.Equals("scenery") && !id.StartsWith("E") ||
                        type.Equals("essence") && !id.StartsWith("I_ESENCIA_") ||
                        type.Equals("inventory") && !id.StartsWith("I") ||
                        type.Equals("text") && !id.StartsWith("T") ||
                        type.Equals("intro") && !id.StartsWith("T_INTRO"))
                    {
                        text_errors.Add(id + "<" + type + ", " + scenery + ">: Type mismatch.");
                    }
                    IList languages = ((IDictionary)item)["languages"] as IList;
                    // Per item, each language maps to a 2×N array: row 0 holds the texts, row 1
                    // the rules, with nulls stored as empty strings so the cross-language
                    // comparison below can call string methods. A second entry with the same
                    // language code makes Add throw.
                    Dictionary<string, string[,]> readyToAnalize = new Dictionary<string, string[,]>();
                    foreach (var language in languages)
                    {
                        string lang = ((IDictionary)language)["language"] as string;
                        IList texts = ((IDictionary)language)["texts"] as IList;
                        readyToAnalize.Add(lang, new string[2, texts.Count]);
                        // Duplicates are searched only from the "es" texts, and an id already
                        // listed in text_dupes is skipped, so a pair found from one side is not
                        // reported again from the other.
                        if (findDupes && lang.Equals("es") && !text_dupes.Contains(id))
                        {
                            FindDuplicates(id, scenery, type, texts, json);

                        }
                        int ind = 0;
                        // Both lists are rebuilt for each language: statuses holds every distinct
                        // status rule, and statusesRefs holds those found in texts whose rules
                        // contain no ref: at all.
                        List<string> statuses = new List<string>();
                        List<string> statusesRefs = new List<string>();
                        foreach (var text in texts)
                        {
                            string theText = ((IDictionary)text)["text"] as string;
                            string rules = ((IDictionary)text)["rules"] as string;

                            readyToAnalize[lang][0, ind] = theText == null ? "" : theText;
                            readyToAnalize[lang][1, ind] = rules == null ? "" : rules;
                            ind++;
                            if (!stat_wordsCount.ContainsKey(lang))
                            {
                                stat_wordsCount.Add(lang, 0);
                            }
                            if (theText != null)
                            {
                                // A null separator splits on any whitespace and empty entries are
                                // dropped, so "Hello  there world" counts 3 words.
                                stat_wordsCount[lang] += theText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
                            }
                            if (theText == null)
                            {
                                text_errors.Add(id + "<" + type + ", " + scenery + ">: text for language '" + lang + "' is empty.");
                            }
                            else if (theText.Contains("  "))
                            {
                                text_errors.Add(id + "<" + type + ", " + scenery + ">: double space in text.");
                            }
                            if (rules != null)
                            {
                                // Spaces are allowed only in rules that begin with key:.
                                if (!rules.StartsWith("key:") && rules.Contains(" "))
                                {
                                    text_errors.Add(id + "<" + type + ", " + scenery + ">: spaces are not allowed in rules.");
                                }
                                if (type.Equals("scenery"))
                                {
                                    // Counts occurrences by the length removed:
                                    // "status:a\nstatus:b" is 17 characters, 3 without the
                                    // markers, and (17-3)/7 = 2, which is more than 1, so it is
                                    // flagged.
                                    if ((rules.Length - rules.Replace("status:", "").Length) / "status:".Length > 1)
                                    {
                                        text_errors.Add(id + "<" + type + ", " + scenery + ">: Multiple 'status' rules not allowed.");
                                    }
                                    // Rules are trimmed and split on newlines, one rule per line;
                                    // scenery texts accept only status:, ref:D and ref:T.
                                    foreach (var rule in rules.Trim().Split('\n'))
                                    {
                                        if (!rule.StartsWith("status:") && !rule.StartsWith("ref:D") && !rule.StartsWith("ref:T"))
                                        {
                                            text_errors.Add(id + "<" + type + ", " + scenery + ">: Unrecognized or forbidden rules.");
                                            if (rule.StartsWith("ref:"))
                                            {
                                                text_errors.Add(id + "<" + type + ", " + scenery + ">: 'ref' rule is not pointing to a dialog or text.");
                                            }
                                        }
                                        else if (rule.StartsWith("status:"))
                                        {
                                            // The check is against the whole rules text, so a
                                            // status rule counts as standing alone only when its
                                            // text has no ref: rule.
                                            if (!rules.Contains("ref:") && !statusesRefs.Contains(rule))
                                            {
                                                statusesRefs.Add(rule);
                                            }

                                            if (!statuses.Contains(rule))
                                            {
                                                statuses.Add(rule);
                                            }
                                        }
                                        else if (rule.StartsWith("ref:"))
                                        {
                                            // A ref rule must contain exactly two colons:
                                            // ref:D_X:2 passes, while ref:D_X is flagged as
                                            // possibly missing its index.
                                            if (rule.Length - rule.Replace(":", "").Length != 2)
                                            {
                                                text_errors.Add(id + "<" + type + ", " + scenery + ">: wrong format in 'ref' rule, possibly missing index.");
                                            }
                                            // Stores the target id together with the source label,
                                            // so existence is checked once every id has been read.
                                            stat_refTexts.Add(new[] { rule.Split(':')[1], id + "<" + type + ", " + scenery + ">" });
                                        }

                                        // A use: rule already fails the allowed-prefix test above,
                                        // so it receives this specific message in addition to the
                                        // general one.
                                        if (rule.StartsWith("use:"))
                                        {
                                            text_errors.Add(id + "<" + type + ", " + scenery + ">: Rule 'use' is forbidden for type scenery.");
                                        }
                                    }
                                }
                                else if (type.Equals("inventory"))
                                {
                                    if ((rules.Length - rules.Replace("use:", "").Length) / "use:".Length > 1)
                                    {
                                        text_errors.Add(id + "<" + type + ", " + scenery + ">: Multiple 'use' rules not allowed.");
                                    }
                                    foreach (var rule in rules.Trim().Split('\n'))
                                    {
                                        // Inventory texts accept only use: rules pointing at E
                                        // ids, and each target is queued for the existence check.
                                        if (!rule.StartsWith("use:E"))
                                        {
                                            text_errors.Add(id + "<" + type + ", " + scenery + ">: Unrecognized or forbidden rules.");
                                            if (rule.StartsWith("use:"))
                                            {
                                                text_errors.Add(id + "<" + type + ", " + scenery + ">: 'use' rule is not pointing to a scenery text.");
                                            }
                                        }
                                        else
                                        {
                                            stat_refTexts.Add(new[] { rule.Split(':')[1], id + "<" + type + ", " + scenery + ">" });
                                        }
                                    }
                                }
                                else if (type.Equals("interface") || type.Equals("dialog"))
                                {
                                    // Interface and dialog texts accept only key: rules.
                                    foreach (var rule in rules.Trim().Split('\n'))
                                    {
                                        if (!rule.StartsWith("key:"))
                                        {
                                            text_errors.Add(id + "<" + type + ", " + scenery + ">: Unrecognized or forbidden rules.");
                                        }
                                    }

                                }
                                else
                                {
                                    text_errors.Add(id + "<" + type + ", " + scenery + ">: Rules are not allowed in this type.");
                                }
                            }
                            else if (theText != null && theText.Trim().Equals("-"))
                            {
                                text_errors.Add(id + "<" + type + ", " + scenery + ">: Empty text without 'use' rule.");
                            }
                        }

                        // More distinct status rules than standalone ones means some status
                        // appears only alongside ref rules.
                        if (statuses.Count > statusesRefs.Count)
                        {
                            text_errors.Add(id + "<" + type + ", " + scenery + ">: 'status' rule without references is missing.");
                        }

                        // Checks every ordered pair, so status:open and status:opened flag the
                        // second as containing the first.
                        foreach (var rule in statuses)
                        {
                            foreach (var rule2 in statuses)
                            {
                                if (!rule.Equals(rule2) && rule.Contains(rule2))
                                {
                                    text_errors.Add(id + "<" + type + ", " + scenery + ">: rule '" + rule + "' contains rule '" + rule2 + "'.");
                                }
                            }
                        }

                        {
                            // The first key of the dictionary is the reference; every other
                            // language must have the same item count and, for each item whose
                            // reference rule is not key:, identical rules.
                            List<string> languageKeys = new List<string>(readyToAnalize.Keys);
                            for (int i = 1; i < languageKeys.Count; i++)
                            {
                                if (readyToAnalize[languageKeys[0]].GetLength(1) != readyToAnalize[languageKeys[i]].GetLength(1))
                                {
                                    text_errors.Add(id + "<" + type + ", " + scenery + ">: Language '" + languageKeys[0] + "' has "
                                        + readyToAnalize[languageKeys[0]].GetLength(1) + " items, but language '" + languageKeys[i] + "' has "
                                        + readyToAnalize[languageKeys[i]].GetLength(1) + ".");
                                }
                                else
                                {
                                    for (int j = 0; j < readyToAnalize[languageKeys[0]].GetLength(1); j++)
                                    {
                                        if (!readyToAnalize[languageKeys[0]][1, j].StartsWith("key:") && !readyToAnalize[languageKeys[0]][1, j].Equals(readyToAnalize[languageKeys[i]][1, j]))
                                        {
                                            text_errors.Add(id + "<" + type + ", " + scenery + ">: Language '" + languageKeys[0] + "' has different rules for item " + (j + 1) + " than language " + languageKeys[i] + ".");
                                        }
                                    }
                                }

                            }
                        }

                    }

                }

                // Runs after all items, so references to ids defined later in the file still
                // resolve.
                foreach (var refText in stat_refTexts)
                {
                    if (!stat_totalTexts.Contains(refText[0]))
                    {
                        text_errors.Add(refText[1] + ": 'ref' or 'use' rule is pointing to a nonexistent text (" + refText[0] + ").");
                    }
                }

                // Ids found in scripts or components but absent from the JSON are reported here.
                foreach (var text in stat_usedTexts)
                {
                    if (!stat_totalTexts.Contains(text))
                    {
                        text_errors.Add(text + ": Nonexisting text is been used in game object or script.");
                    }
                }

            }


        }
        // Word counts and the error count are drawn every frame from the last run, not only after
        // Run.
        foreach (string language in stat_wordsCount.Keys)
        {
            GUILayout.Label(" Total words (" + language + "): " + stat_wordsCount[language]);
        }
        if (text_errors.Count > 0)
        {
            label.normal.textColor = colors["red_fg"];
            GUILayout.Label(" Errors: " + text_errors.Count, label);
        }

        // Writes the error list, then for each scenery and type the ids not marked as used,
        // space-separated, to texts_errors.txt under Globals.datapath, and hands the file to
        // Process.Start to open it.
        if (GUILayout.Button("Show errors and unused texts"))
        {
            string path = Globals.datapath + "/texts_errors.txt";
            StringWriter file = new StringWriter();
            file.WriteLine("Errors: " + text_errors.Count);
            file.WriteLine("---------------------------------------------------------------------");
            foreach (string error in text_errors)
            {
                file.WriteLine(error);
            }
            file.WriteLine();
            foreach (var scenery in stat_texts.Keys)
            {
                foreach (var type in stat_texts[scenery].Keys)
                {
                    file.WriteLine(scenery + " > " + type);
                    file.WriteLine("---------------------------------------------------------------------");
                    foreach (var textId in stat_texts[scenery][type][0])
                    {
                        if (!stat_texts[scenery][type][1].Contains(textId))
                        {
                            file.Write(textId + " ");
                        }
                    }
                    file.WriteLine();
                    file.WriteLine();
                }
            }
            File.WriteAllText(path, file.ToString());
            Process.Start(path);
        }

        // Writes every used id, one per line, grouped by scenery and type, to used_texts.txt and
        // opens it the same way.
        if (GUILayout.Button("List used texts"))
        {
            string path = Globals.datapath + "/used_texts.txt";
            StringWriter file = new StringWriter();
            foreach (var scenery in stat_texts.Keys)
            {
                foreach (var type in stat_texts[scenery].Keys)
                {
                    foreach (var textId in stat_texts[scenery][type][1])
                    {
                        file.Write(textId + "\n");
                    }
                }
            }
            File.WriteAllText(path, file.ToString());
            Process.Start(path);
        }

    }

    /// <summary>
    /// Compares the needle texts with every language of every other item. A match needs the same
    /// item count and, for each index, equal trimmed text plus trimmed rules unless excludeRules is
    /// set. Both ids go into text_dupes, and one error is added per matching language.
    /// </summary>
    private void FindDuplicates(string id, string scenery, string type, IList needle, IList json)
    {
        foreach (var item in json)
        {
            string theId = (string)((IDictionary)item)["id"];
            if (theId.Equals(id))
            {
                continue;
            }
            foreach (var language in (IList)((IDictionary)item)["languages"])
            {
                IList texts = (IList)((IDictionary)language)["texts"];
                // Lists of different length can never match, so they are skipped before any string
                // is built.
                if (texts.Count != needle.Count)
                {
                    continue;
                }
                bool equal = true;
                for (int i = 0; i < texts.Count; i++)
                {
                    string theText = (string)((IDictionary)texts[i])["text"];
                    string rules = (string)((IDictionary)texts[i])["rules"];
                    string theTextNeedle = (string)((IDictionary)needle[i])["text"];
                    string rulesNeedle = (string)((IDictionary)needle[i])["rules"];
                    // Text and rules are concatenated without a separator, so with rules included
                    // "Hi" with rules "key:x" and "Hikey:x" with no rules compare equal.
                    string haystack = theText.Trim() + (!excludeRules && rules != null ? rules.Trim() : "");
                    string needleness = theTextNeedle.Trim() + (!excludeRules && rulesNeedle != null ? rulesNeedle.Trim() : "");
                    if (!haystack.Equals(needleness))
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal)
                {
                    text_dupes.Add(id);
                    text_dupes.Add(theId);
                    text_errors.Add(id + "<" + type + ", " + scenery + ">: Possible duplicate with " + theId + ".");
                }
            }


        }
    }



    /// <summary>
    /// Shows the results kept by CodeStats; the values stay on screen between runs until ResetAll
    /// zeroes them.
    /// </summary>
    private void PrintCodeStats()
    {
        label.normal.textColor = colors["pink_fg"];
        GUILayout.Label(" Code files: " + stat_scripts.Count, label);
        GUILayout.Label(" Lines of code: " + stat_codeLines, label);
        label.normal.textColor = colors["yellow_fg"];
        GUILayout.Label(" Unity objects in Hierarchy: " + stat_gameObjects, label);
        GUILayout.Label(" Unity components in Hierarchy: " + stat_components, label);
    }


}
