/*
 * Draws the debug panels that act on game state: interacting with scene objects, editing inventory
 * and essences, saving and loading games, jumping between sceneries, and tuning or exporting the
 * color scripts on scenery layers and objects. Every method issues GUILayout calls, so it must run
 * inside Unity's GUI pass, and button presses change Settings and Globals at once. The methods
 * share the label style, the colors and panels lookups, the cached inventoryObjects counts and the
 * currentLayer/currentPeriod selection. SceneryLayers and SceneryObjects pass the selected item's
 * scripts to ScriptConfig, and ExportScenery uses the same type checks to write them out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public partial class DevController : MonoBehaviour
{
    /// <summary>
    /// Extends str to the longest prefix that every entry starting with it (ignoring case) shares.
    /// With str "sa" and list {"save", "saveAll", "load"}, it grows to "sav" and then "save", stops
    /// at the length of "save", and returns "save". With {"sala", "save"} it tries "sal", loses one
    /// match, and falls back to "sa". If nothing matches, str comes back unchanged. The extra
    /// characters take their casing from the first match.
    /// </summary>
    string GetCommonStart(string str, List<string> list)
    {
        var matches = list.FindAll(s => s.StartsWith(str, StringComparison.CurrentCultureIgnoreCase));
        var matchesCount = matches.Count;
        // Stops as soon as one more character drops a match, or once str is as long as the first
        // match and cannot grow.
        while (matches.Count > 0 && matches.Count == matchesCount && str.Length < matches[0].Length)
        {
            str = matches[0].Substring(0, str.Length + 1);
            matches = list.FindAll(s => s.StartsWith(str, StringComparison.CurrentCultureIgnoreCase));
        }
        // If the loop ended because the last added character lost matches, that character is cut
        // off again.
        return matches.Count == matchesCount ? str : str.Substring(0, str.Length - 1);
    }
    void Interaction()
    {
        Interaction(true);
    }

    void Interaction(bool showTitle)
    {
        // The title is optional so the same button list can also be drawn without the scenery
        // name.
        if (showTitle)
        {
            this.label.normal.textColor = colors["pink_fg"];
            GUILayout.Label(Settings.scenery, this.label);
        }
        _autoInventory = GUILayout.Toggle(_autoInventory, " Auto inventory");
        // Objects of the current scenery come first, then every ObjetoScript found under
        // Globals.objetos.
        foreach (var obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            InteractionButton(obj);
        }
        foreach (var obj in Globals.objetos.GetComponentsInChildren<ObjetoScript>())
        {
            InteractionButton(obj);
        }
    }

    void InteractionButton(ObjetoScript obj)
    {
        // Objects with no allowed actions get no button.
        if (obj.objetoEscenarioScript.allowedActions.Length == 0) return;
        string name;
        // Shows one name when the GameObject and object names agree; otherwise both, one per line.
        if (obj.objectName.Equals(obj.gameObject.name))
        {
            name = obj.objectName;
        }
        else
        {
            name = obj.gameObject.name + "\n" + obj.objectName;
        }
        if (Button(name))
        {
            // Walks to the navigation point nearest the object's own navigationPoint, or to the
            // object's position if it has none.
            var dest = Globals.navegacionEscenarioActivo.Nearest(obj.objetoEscenarioScript.navigationPoint != null ? obj.objetoEscenarioScript.navigationPoint.transform.position : obj.transform.position, Globals.navegacionEscenarioActivo.navigationPoints);
            // The target goes through Locate as a command-style list: the word "locate" followed
            // by the x and y text.
            List<string> param = new List<string>() { "locate", dest.x.ToString(), dest.y.ToString() };
            Locate(param);

            // The cursor is sent to the screen position of the centre of the object's 2D collider,
            // so the object needs a Collider2D.
            var point = Globals.cam.WorldToScreenPoint(obj.objetoEscenario.GetComponent<Collider2D>().bounds.center);
            StartCoroutine(MoveCursorTo(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y), false, true));
        }
    }

     void Inventory()
     {
        _autoInventory = GUILayout.Toggle(_autoInventory, " Auto inventory");
        this.label.normal.textColor = colors["cyan"];
        GUILayout.Label(string.Format("{0} items", InventoryCount()), this.label);

        // While either in-game inventory UI is open, the panel shows only a notice, so the list
        // cannot be edited at the same time.
        if (InterfacesCaminanteScript.objectsInv || InterfazArconScript.opened)
        {            
            GUILayout.Label("Inventory is opened, no changes allowed");
            return;
        }

        // Keys are copied and sorted so rows keep a stable alphabetical order.
        List<string> keys = new List<string>(inventoryObjects.Keys);
        keys.Sort();
        foreach (string key in keys)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(key, GUILayout.Width(160));
            // Shows the count cached by the last InventoryCount call, made either at the header or
            // by the row above.
            GUILayout.Box(inventoryObjects[key].ToString());            
            // "-" is disabled at zero; a disabled IMGUI button does not report clicks, so the
            // removal below never runs at zero.
            GUI.enabled = inventoryObjects[key] > 0;
            if (Button("-"))
            {
                Settings.inventoryObjects.Remove(key);
            }
            // This call recounts after any click in this row, so "+" turns off as soon as the
            // total reaches Globals.inventoryMax.
            GUI.enabled = InventoryCount() < Globals.inventoryMax;
            if (Button("+"))
            {
                Settings.inventoryObjects.Add(key);
            }
            GUI.enabled = true;
            GUILayout.EndHorizontal();
        }
     }

    /// <summary>
    /// Rebuilds the per-item counts from Settings.inventoryObjects, where each entry is one held
    /// item and repeated names add up, and returns the total.
    /// </summary>
    int InventoryCount()
    {
        int num = 0;
        // Keys are copied first so the values can be written during the loop.
        foreach (string key in new List<string>(inventoryObjects.Keys))
        {
            inventoryObjects[key] = 0;
        }
        foreach (string key in Settings.inventoryObjects)
        {
            // Relies on every held name already being a key of inventoryObjects; no keys are added
            // here.
            inventoryObjects[key]++;
        }
        foreach (int val in inventoryObjects.Values)
        {
            num += val;
        }

        return num;
    }

    /// <summary>
    /// Two foldable sections, each toggled by its panels entry; the button background uses the
    /// panel's color and is set back to the default afterwards.
    /// </summary>
    void EssencesInventory()
    {
        this.label.normal.textColor = colors["cyan"];
        GUILayout.Label("All essences", this.label);
        GUI.backgroundColor = colors[panels["essences"].color];
        if (Button("Show/Hide"))
        {
            panels["essences"].active = !panels["essences"].active;
        }
        GUI.backgroundColor = backgroundColor;
        if (panels["essences"].active)
        {
            Essences();
        }

        this.label.normal.textColor = colors["cyan"];
        GUILayout.Label("Essences by recipe", this.label);
        GUI.backgroundColor = colors[panels["formulas"].color];
        if (Button("Show/Hide"))
        {
            panels["formulas"].active = !panels["formulas"].active;
        }
        GUI.backgroundColor = backgroundColor;
        if (panels["formulas"].active)
        {
            EssencesFormulas();
        }
    }

    /// <summary>
    /// Edits essence counts kept in the range 0 to 99; an essence with no entry in
    /// Settings.essences counts as 0.
    /// </summary>
    void Essences()
    {
        string[] essences = Globals.objetos.GetComponent<ObjetosScript>().essences;
        GUILayout.BeginHorizontal();
        GUILayout.Label("All", GUILayout.Width(120));
        // "All -" lowers every present essence above zero by one; missing or zero entries stay as
        // they are.
        if (Button("-"))
        {
            foreach (string n in essences)
            {
                if (Settings.essences.ContainsKey(n))
                {
                    if (Settings.essences[n] > 0)
                    {
                        Settings.essences[n]--;
                    }
                }            
            }
        }
        // "All +" raises every essence below 99 by one and adds missing ones at 1; one already at
        // 99 stays there.
        if (Button("+"))
        {
            foreach (string n in essences)
            {
                if (!Settings.essences.ContainsKey(n) || Settings.essences[n] < 99)
                {
                    if (!Settings.essences.ContainsKey(n))
                    {
                        Settings.essences.Add(n, 1);
                    }
                    else
                    {
                        Settings.essences[n]++;
                    }
                }
            }
        }
        GUILayout.EndHorizontal();
        foreach (string n in essences)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(n, GUILayout.Width(120));
            if (Settings.essences.ContainsKey(n))
            {
                var val = Settings.essences[n];
                GUILayout.Box(val.ToString());
            } 
            else
            {
                GUILayout.Box("0");
            }            
            // Enabled only when the entry exists and is above zero, so the decrement below never
            // touches a missing key.
            GUI.enabled = Settings.essences.ContainsKey(n) && Settings.essences[n] > 0;
            if (Button("-"))
            {
                Settings.essences[n]--;
            }
            // Enabled for missing entries and for counts under 99, which keeps 99 as the cap.
            GUI.enabled = !Settings.essences.ContainsKey(n) || Settings.essences[n] < 99;
            if (Button("+"))
            {
                if (!Settings.essences.ContainsKey(n))
                {
                    Settings.essences.Add(n, 1);
                } else
                {
                    Settings.essences[n]++;
                }
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// One button per formula, labelled with its result. A click adds one of each ingredient in its
    /// '+'-separated recipe, creating missing entries.
    /// </summary>
    void EssencesFormulas()
    {        
        foreach (Formula formula in Globals.formulas)
        {
            GUILayout.BeginHorizontal();
            if (Button(formula.result))
            {
                // Repeated ingredients count twice: a recipe "a+b+a" adds 2 to a and 1 to b.
                string[] recipe = formula.recipe.Split('+');
                foreach (string item in recipe)
                {
                    if (!Settings.essences.ContainsKey(item))
                    {
                        Settings.essences.Add(item, 1);
                    }
                    else
                    {
                        Settings.essences[item]++;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Resets Settings to a new game, then re-initialises the current scenery. The newGame flag is
    /// off when the intro is skipped.
    /// </summary>
    static void NewGame()
    {
        Settings.NewGame();
        Globals.newGame = !_skipIntro;
        EscenariosScript.dictionary[Settings.scenery].Init();
    }

    static void SaveGame()
    {
        // Settings.SaveGame(false) writes a regular save; its result goes to TakeGameshot. The
        // autosave row further down passes true instead.
        Globals.caminanteScript.TakeGameshot(Settings.SaveGame(false));
    }

    /// <summary>
    /// A null id loads the autosave through the parameterless overload; any other id loads that
    /// stored game.
    /// </summary>
    static void LoadGame(string id = null)
    {
        if (id == null) Settings.LoadGame();
        else Settings.LoadGame(id);
        // Cleared so a loaded game is not treated as a new one before the scenery is
        // re-initialised.
        Globals.newGame = false;
        EscenariosScript.dictionary[Settings.scenery].Init();
    }

    void GameProgressOptions()
    {
        // Save ids are timestamps in a fixed-width, year-first format, so sorting them as text and
        // reversing puts the newest save first.
        List<string> keys = new List<string>(Settings.GetCurrentProfile().gameStore.Keys);
        keys.Sort();        
        keys.Reverse();

        this.label.normal.textColor = colors["pink_fg"];
        GUILayout.Label("Current profile: " + Settings.serializableSettings.currentProfile, this.label);
        GUILayout.Label("F5 - New Game | F6 - Load | F8 - Save");
        GUILayout.BeginHorizontal();
        if (Button("New"))
        {
            NewGame();
        }
        if (Button("Load"))
        {
            // The top "Load" picks whichever is newer: the autosave, when there are no saves or
            // its id sorts after the newest save's id, or else keys[0].
            if (keys.Count == 0 || Settings.GetCurrentProfile().autosaved.id.CompareTo(keys[0]) > 0) // autosave > lastsave
            {
                LoadGame(null);
            } 
            else
            {
                LoadGame(keys[0]);
            }
        }
        if (Button("Save"))
        {
            SaveGame();
        }
        GUILayout.EndHorizontal();
        if (Button("Delete all"))
        {
            // Deletes every stored save. The local list is then cleared, so no rows for them are
            // drawn in this pass.
            foreach (string key in keys)
            {
                Settings.DeleteGame(key);
            }
            keys.Clear();
        }
        // ParseExact throws unless the autosave id matches this exact pattern, so every id must be
        // written in the same form.
        DateTime id = DateTime.ParseExact(Settings.GetCurrentProfile().autosaved.id, "yyyy-MM-ddTHH.mm.ss.fffffffK", CultureInfo.InvariantCulture);
        this.label.normal.textColor = colors["cyan"];
        GUILayout.Label(string.Format("{0:yyyy/MM/dd HH:mm:ss} AUTO\n{1}", id, Settings.GetCurrentProfile().autosaved.scenery), this.label);
        GUILayout.BeginHorizontal();
        if (Button("Load"))
        {
            LoadGame(null);
        }
        if (Button("Overwrite"))
        {
            Globals.caminanteScript.TakeGameshot(Settings.SaveGame(true));
        }
        GUILayout.EndHorizontal();

        // Iterates the local copy of the keys, so a Delete in this loop does not disturb the
        // enumeration.
        foreach (string key in keys)
        {
            id = DateTime.ParseExact(key, "yyyy-MM-ddTHH.mm.ss.fffffffK", CultureInfo.InvariantCulture);
            GUILayout.Label(string.Format("{0:yyyy/MM/dd HH:mm:ss}\n{1}", id, Settings.GetCurrentProfile().gameStore[key].scenery), this.label);
            GUILayout.BeginHorizontal();
            if (Button("Load"))
            {
                LoadGame(key);
            }
            if (Button("Delete"))
            {
                Settings.DeleteGame(key);
            }
            // Loads the save, removes its entry and saves the loaded state again as a fresh entry
            // through SaveGame.
            if (Button("Load & save"))
            {
                LoadGame(key);
                Settings.DeleteGame(key);
                SaveGame();
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Draws the scenery tree starting from its root at depth 0.
    /// </summary>
    void Sceneries()
    {
        SceneriesTree(sceneriesTree, 0);
    }

    /// <summary>
    /// Draws one tree row indented 18 pixels per level, then recurses into the children only when
    /// the node is opened. Branch nodes get a +/- toggle and a label; leaf nodes become buttons
    /// that jump to that scenery.
    /// </summary>
    void SceneriesTree(Tree<string> node, int level)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(level * 18);
        if (node.children.Count > 0)
        {
            if (Button((node.opened ? "-" : "+"), GUI.skin.button, new GUILayoutOption[] { GUILayout.Width(24) }))
            {
                // A Ctrl-click opens or closes the whole subtree through ExpandAllNodes instead of
                // just this node.
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    node.ExpandAllNodes(node, !node.opened);
                } else
                {
                    node.opened = !node.opened;
                }
            }
            // GUI.skin styles are shared by all GUI code, so the alignment is changed only for
            // this box and set back right after.
            GUI.skin.box.alignment = TextAnchor.MiddleLeft;
            GUILayout.Box(node.id);
            GUI.skin.box.alignment = TextAnchor.MiddleCenter;
        }
        else
        {
            GUI.skin.button.alignment = TextAnchor.MiddleLeft;
            if (Button(node.id))
            {
                // Resets the old scenery while Settings.scenery still names it. The walker then
                // moves to the target scenery's position, and the new one becomes current before
                // Init.
                EscenariosScript.dictionary[Settings.scenery].Reset();
                Globals.caminante.transform.position = EscenariosScript.dictionary[node.leaf].transform.position;
                Settings.scenery = node.leaf;
                EscenariosScript.dictionary[Settings.scenery].Init();
            }
            GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        }
        GUILayout.EndHorizontal();
        if (node.opened)
        {
            foreach (var child in node.children)
            {
                SceneriesTree(child, level + 1);
            }
        }
    }

    void SceneryGraphics()
    {
        this.label.normal.textColor = colors["pink_fg"];
        GUILayout.Label(Settings.scenery, this.label);

        if (Button("Show/Hide paths texture"))
        {            
            // The paths and objects textures are shown at half transparency, or at zero alpha when
            // hidden.
            showPathsTex = !showPathsTex;
            Globals.navegacionEscenarioActivo.caminos.enabled = showPathsTex;
            Globals.navegacionEscenarioActivo.caminos.color = new Color(1, 1, 1, showPathsTex? 0.5f : 0);
        }
        if (Button("Show/Hide objects texture"))
        {
            showObjectsTex = !showObjectsTex;
            Globals.navegacionEscenarioActivo.objetos.enabled = showObjectsTex;
            Globals.navegacionEscenarioActivo.objetos.color = new Color(1, 1, 1, showObjectsTex ? 0.5f : 0);
        }
        if (Button("Show/Hide scenery points"))
        {
            // Both debug flags are flipped separately, so if they ever differ they stay out of
            // step; CreateDebugPoints then rebuilds the markers.
            Globals.navegacionEscenarioActivo.debugNavPoints = !Globals.navegacionEscenarioActivo.debugNavPoints;
            Globals.navegacionEscenarioActivo.debugObjPoints = !Globals.navegacionEscenarioActivo.debugObjPoints;
            Globals.navegacionEscenarioActivo.CreateDebugPoints();
        }
        this.label.normal.textColor = colors["cyan"];
        GUILayout.Label("Color settings", this.label);
        if (Button("Export"))
        {
            ExportScenery();
        }
        this.label.normal.textColor = colors["yellow_fg"];
        GUILayout.Label("Layers", this.label);
        GUI.backgroundColor = colors[panels["scenery_layers"].color];
        if (Button("Show/Hide layers"))
        {
            panels["scenery_layers"].active = !panels["scenery_layers"].active;
        }
        GUI.backgroundColor = backgroundColor;
        if(panels["scenery_layers"].active)
        {
            SceneryLayers();
        }

        this.label.normal.textColor = colors["yellow_fg"];
        GUILayout.Label("Objects", this.label);
        GUI.backgroundColor = colors[panels["scenery_objects"].color];
        if (Button("Show/Hide objects"))
        {
            panels["scenery_objects"].active = !panels["scenery_objects"].active;
        }
        GUI.backgroundColor = backgroundColor;
        if (panels["scenery_objects"].active)
        {
            SceneryObjects();
        }
    }

    /// <summary>
    /// Lists the active base layers. Clicking a name selects it, or clears the selection if it was
    /// already selected; the selected layer then shows its color scripts.
    /// </summary>
    void SceneryLayers()
    {
        foreach (var sprite in EscenariosScript.dictionary[Settings.scenery].GetBases())
        {
            // Inactive bases are left out of this list, but ExportScenery still writes them.
            if (!sprite.gameObject.activeSelf) continue;
            if (Button(sprite.GetName()))
            {
                if (sprite.GetName().Equals(currentLayer))
                {
                    // currentLayer is shared with SceneryObjects, so selecting here replaces any
                    // object selection. Both branches reset currentPeriod.
                    currentLayer = null;
                    currentPeriod = null;
                }
                else
                {
                    currentLayer = sprite.GetName();
                    currentPeriod = null;
                }
            }
            if(sprite.GetName().Equals(currentLayer))
            {
                var scripts = sprite.gameObject.GetComponents<IColorDinamico>();
                foreach (var script in scripts)
                {
                    // Only script types that ScriptConfig can draw are shown.
                    if (HasConfig(script))
                    {
                        ScriptConfig(script);
                    }
                }
                // A layer with no color script gets a ColorDinamico seeded with the sprite's
                // current color and its HSV form, so its picker appears on the following passes.
                if(scripts.Length == 0)
                {
                    var script = sprite.gameObject.AddComponent<ColorDinamico>();
                    script.color = sprite.GetColor();
                    Color.RGBToHSV(sprite.GetColor(), out script.colorHSV.x, out script.colorHSV.y, out script.colorHSV.z);
                }
            }
        }
    }

    /// <summary>
    /// Works like SceneryLayers for scenery objects, matching the selection by objectName. It skips
    /// the HasConfig filter; ScriptConfig draws nothing for types it does not know.
    /// </summary>
    void SceneryObjects()
    {
        foreach (var obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            if (Button(obj.gameObject.name + "\n" + obj.objectName))
            {
                if (obj.objectName.Equals(currentLayer))
                {
                    currentLayer = null;
                    currentPeriod = null;
                }
                else
                {
                    currentLayer = obj.objectName;
                    currentPeriod = null;
                }
            }
            if (obj.objectName.Equals(currentLayer))
            {
                var scripts = obj.objetoEscenario.GetComponents<IColorDinamico>();
                foreach (var script in scripts)
                {
                    ScriptConfig(script);
                }
                if (scripts.Length == 0)
                {
                    // SpriteWrapper reads the object's current color to seed the new
                    // ColorDinamico.
                    var sprite = new SpriteWrapper(obj.objetoEscenario);
                    var script = obj.objetoEscenario.AddComponent<ColorDinamico>();
                    script.color = sprite.GetColor();
                    Color.RGBToHSV(sprite.GetColor(), out script.colorHSV.x, out script.colorHSV.y, out script.colorHSV.z);
                }
            }
        }
    }

    /// <summary>
    /// True only for the five exact types that ScriptConfig and ExportScript handle; the check
    /// compares exact types, so a subclass of any of them returns false.
    /// </summary>
    bool HasConfig(IColorDinamico script)
    {
        var type = script.GetType();
        bool has = false;
        if (type == typeof(DiaNocheColorScript))
        {
            has = true;
        } else if (type == typeof(DiaNocheColorActivoScript))
        {
            has = true;
        } else if (type == typeof(FadeBetweenColors))
        {
            has = true;
        } else if (type == typeof(LuzScript))
        {
            has = true;
        } else if (type == typeof(ColorDinamico))
        {
            has = true;
        }
        return has;
    }

    /// <summary>
    /// Draws the editor for one color script, chosen by its exact type. Edits go through
    /// ColorPicker by ref, straight into the script's color and HSV fields.
    /// </summary>
    void ScriptConfig(IColorDinamico script)
    {
        var type = script.GetType();
        if (type == typeof(DiaNocheColorScript))
        {
            DiaNocheColorScript dayNight = script as DiaNocheColorScript;
            GUILayout.Label("Current: " + FormatColor(dayNight.sprite.GetColor(), dayNight.sprite.GetColor().a));
            // The preview texture is rebuilt only when the sprite's color differs from the cached
            // currentColor.
            if (!currentColor.Equals(dayNight.sprite.GetColor()))
            {
                currentColor = dayNight.sprite.GetColor();
                textures["current"] = MakeTex(currentColor);
            }
            colorPicker.normal.background = textures["current"];
            GUILayout.Box("", colorPicker, GUILayout.Height(20));

            // Alpha can be edited unless the script sets ignoreAlpha.
            ColorPicker("Day: ", script, ref dayNight.diaHSV, ref dayNight.diaColor, "day", dayNight.ignoreAlpha == false);
            ColorPicker("Night: ", script, ref dayNight.nocheHSV, ref dayNight.nocheColor, "night", dayNight.ignoreAlpha == false);
        }
        else if (type == typeof(DiaNocheColorActivoScript))
        {
            DiaNocheColorActivoScript dayNight = script as DiaNocheColorActivoScript;
            GUILayout.Label("Current: " + FormatColor(dayNight.sprite.GetColor(), dayNight.sprite.GetColor().a));
            if (!currentColor.Equals(dayNight.sprite.GetColor()))
            {
                currentColor = dayNight.sprite.GetColor();
                textures["current"] = MakeTex(currentColor);
            }
            colorPicker.normal.background = textures["current"];
            GUILayout.Box("", colorPicker, GUILayout.Height(20));
            ColorPicker("Day: ", script, ref dayNight.diaHSV, ref dayNight.diaColor, "day", dayNight.ignoreAlpha == false);
            ColorPicker("Night: ", script, ref dayNight.nocheHSV, ref dayNight.nocheColor, "night", dayNight.ignoreAlpha == false);
            ColorPicker("Active period: " + dayNight.periodoActivo, script, ref dayNight.activosHSV, ref dayNight.activoColor, "active", dayNight.ignoreAlpha == false);
        }
        else if (type == typeof(FadeBetweenColors))
        {
            FadeBetweenColors fader = script as FadeBetweenColors;
            GUILayout.BeginHorizontal();
            GUILayout.Label("Duration: ");
            // The duration is edited as text in auxDuration and takes effect only on Apply.
            fader.auxDuration = GUILayout.TextField(fader.auxDuration.ToString());
            if (Button("Apply"))
            {
                // Text that does not parse falls back to 1 in both the field and the value; "abc",
                // for example, becomes 1.
                if (!float.TryParse(fader.auxDuration, out fader.duration))
                {
                    fader.auxDuration = "1";
                    fader.duration = 1;
                }
            }
            if (Button("Revert"))
            {
                // Revert puts the applied value back into the text field.
                fader.auxDuration = fader.duration.ToString();
            }
            GUILayout.EndHorizontal();
            for (int i = 0; i < fader.colors.Length; i++)
            {
                ColorPicker(string.Format("Color {0}: ", i + 1), script, ref fader.colorsHSV[i], ref fader.colors[i], "color" + i, fader.ignoreAlpha == false);
            }
        }
        else if (type == typeof(LuzScript))
        {
            var lights = script as LuzScript;
            // duration, transition and their text copies are indexed in step with colors, so each
            // must be at least as long as colors.
            for (int i = 0; i < lights.colors.Length; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Duration: ");
                lights.auxDuration[i] = GUILayout.TextField(lights.auxDuration[i].ToString());
                if (Button("Apply"))
                {
                    if (!float.TryParse(lights.auxDuration[i], out lights.duration[i]))
                    {
                        lights.auxDuration[i] = "1";
                        lights.duration[i] = 1;
                    }
                }
                if (Button("Revert"))
                {
                    lights.auxDuration[i] = lights.duration[i].ToString();
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Transition: ");
                lights.auxTranstion[i] = GUILayout.TextField(lights.auxTranstion[i].ToString());
                if (Button("Apply"))
                {
                    if (!float.TryParse(lights.auxTranstion[i], out lights.transition[i]))
                    {
                        lights.auxTranstion[i] = "1";
                        lights.transition[i] = 1;
                    }
                }
                if (Button("Revert"))
                {
                    lights.auxTranstion[i] = lights.transition[i].ToString();
                }
                GUILayout.EndHorizontal();

                // Light colors always allow alpha editing, whatever the script's settings.
                ColorPicker(string.Format("Color {0}: ", i + 1), script, ref lights.colorsHSV[i], ref lights.colors[i], "color" + i, true);
            }
        }
        else if (type == typeof(ColorDinamico))
        {
            ColorDinamico color = script as ColorDinamico;
            // A plain ColorDinamico shows a single picker with no label.
            ColorPicker(null, script, ref color.colorHSV, ref color.color, "single", true);
        }
    }

    /// <summary>
    /// Writes a text report: the scenery name, then each base layer's and each object's name
    /// followed by its color script values. It saves the report under Globals.datapath and hands
    /// the file to the operating system to open.
    /// </summary>
    void ExportScenery()
    {
        StringWriter data = new StringWriter();
        data.WriteLine(Settings.scenery);
        foreach (var sprite in EscenariosScript.dictionary[Settings.scenery].GetBases())
        {
            var scripts = sprite.gameObject.GetComponents<IColorDinamico>();
            foreach (var script in scripts)
            {
                // The layer name is repeated before each script, so a layer with two scripts
                // appears twice.
                data.WriteLine(sprite.GetName());
                ExportScript(script, ref data);
            }
        }
        foreach (var obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            var scripts = obj.objetoEscenario.GetComponents<IColorDinamico>();
            foreach (var script in scripts)
            {
                data.WriteLine(obj.objectName);
                ExportScript(script, ref data);
            }
        }
        // Slashes are removed from the scenery name to form the file name; a scenery "a/b" is
        // written to "ab.txt".
        var path = Globals.datapath + "/" + Settings.scenery.Replace("/", "") + ".txt";
        File.WriteAllText(path, data.ToString());
        Process.Start(path);
    }

    /// <summary>
    /// Writes one script's settings as "Label: value" lines, using the same type checks as
    /// ScriptConfig; other types write nothing.
    /// </summary>
    void ExportScript(IColorDinamico script, ref StringWriter sw)
    {
        var type = script.GetType();
        if (type == typeof(DiaNocheColorScript))
        {
            DiaNocheColorScript dayNight = script as DiaNocheColorScript;
            sw.WriteLine("Day: " + FormatColorRGBA(dayNight.diaColor));
            sw.WriteLine("Night: " + FormatColorRGBA(dayNight.nocheColor));
        }
        else if (type == typeof(DiaNocheColorActivoScript))
        {
            DiaNocheColorActivoScript dayNight = script as DiaNocheColorActivoScript;
            sw.WriteLine("Day: " + FormatColorRGBA(dayNight.diaColor));
            sw.WriteLine("Night: " + FormatColorRGBA(dayNight.nocheColor));
            sw.WriteLine("Active: " + FormatColorRGBA(dayNight.activoColor));
        }
        else if (type == typeof(FadeBetweenColors))
        {
            FadeBetweenColors fader = script as FadeBetweenColors;
            sw.WriteLine("Duration: " + fader.duration);
            for (int i = 0; i < fader.colors.Length; i++)
            {
                // Exported color numbers start at 0, while the editor labels them from 1.
                sw.WriteLine("Color " + i + ": " + FormatColorRGBA(fader.colors[i]));
            }
        }
        else if (type == typeof(LuzScript))
        {
            LuzScript lights = script as LuzScript;
            for (int i = 0; i < lights.colors.Length; i++)
            {
                // Each light color is written as its duration, transition and color, in that
                // order.
                sw.WriteLine("Duration: " + lights.duration[i]);
                sw.WriteLine("Transition: " + lights.transition[i]);
                sw.WriteLine("Color " + i + ": " + FormatColorRGBA(lights.colors[i]));
            }
        }
        else if (type == typeof(ColorDinamico))
        {
            ColorDinamico color = script as ColorDinamico;
            sw.WriteLine("Color: " + FormatColorRGBA(color.color));
        }
    }
}
