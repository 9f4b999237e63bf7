/*
 * Draws the sound-debugging pages of a developer IMGUI overlay. The main page shows three things:
 * a summary of the current scenery's music and ambient events with their playing state, a grid of
 * tool buttons that open panels, and filter toggles above two collapsible trees of FMOD events
 * (pending and known). Clicking an event leaf stores it in currentEvent and rebuilds a tree of its
 * recorded calls. Clicking a call stores currentCall, may switch scenery, and moves the view to
 * the calling object. SoundCurrentCall then prints the event's FMOD properties, from the runtime
 * and from the project's metadata XML, plus the call details, preview, and play or stop controls.
 * The shared currentScenery field decides when the event trees are rebuilt, and a helper draws an
 * HSV color picker.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;
using System.Xml;

public partial class DevController : MonoBehaviour {
    /// <summary>
    /// Draws one color swatch keyed by period; clicking it opens an HSV editor for that key, and
    /// only one editor (currentPeriod) is open at a time. Hue, saturation and value are edited in
    /// place through colorHSV, while only the alpha of colorRGB is written here. Apply only calls
    /// script.Refresh, so the new color reaches the target only through that call.
    /// </summary>
    private void ColorPicker(string text, IColorDinamico script, ref Vector3 colorHSV, ref Color colorRGB, string period, bool opacitySlider) {
        if (text != null)
            GUILayout.Label(text + FormatColor(Color.HSVToRGB(colorHSV.x, colorHSV.y, colorHSV.z), colorRGB.a));
        // actualizamos textura
        if (!auxHSVColors.ContainsKey(period))
            auxHSVColors.Add(period, new Vector3(-1, -1, -1));

        // The swatch texture is rebuilt only when the HSV value differs from the one cached for
        // this period. The (-1,-1,-1) sentinel can never equal slider values in 0..1, so the first
        // draw always builds it.
        if (!colorHSV.Equals(auxHSVColors[period])) {
            auxHSVColors[period] = colorHSV;
            if (!textures.ContainsKey(period))
                textures.Add(period, MakeTex(Color.HSVToRGB(colorHSV.x, colorHSV.y, colorHSV.z)));
            else
                textures[period] = MakeTex(Color.HSVToRGB(colorHSV.x, colorHSV.y, colorHSV.z));
        }

        // textures[period] is guaranteed to exist here, because the branch above creates it on
        // first use.
        colorPicker.normal.background = textures[period];
        if (Button("", colorPicker, GUILayout.Height(20))) {
            // Clicking the swatch of the open picker closes it; clicking any other swatch switches
            // the editor to that period.
            if (period.Equals(currentPeriod))
                currentPeriod = null;
            else {
                currentPeriod = period;
                // Opening a picker clears the RGB text fields and invalidates the shared "aux"
                // cache, so no stale values carry over from the previous picker.
                auxColor32[0] = auxColor32[1] = auxColor32[2] = "0";
                auxHSVColors["aux"] = new Vector3(-1, -1, -1);
            }
        }
        
        if (period.Equals(currentPeriod)) {
            GUILayout.BeginHorizontal();
            GUILayout.Label("RGB: ");
            auxColor32[0] = GUILayout.TextField(auxColor32[0]);
            auxColor32[1] = GUILayout.TextField(auxColor32[1]);
            auxColor32[2] = GUILayout.TextField(auxColor32[2]);
            if (Button("Set")) {
                // byte.Parse throws on non-numeric or out-of-range text such as "256"; the catch
                // logs the error and resets the fields to "0". The 255 alpha is irrelevant because
                // only H, S and V are extracted.
                try { Color.RGBToHSV(new Color32(byte.Parse(auxColor32[0]), byte.Parse(auxColor32[1]), byte.Parse(auxColor32[2]), 255), out colorHSV.x, out colorHSV.y, out colorHSV.z); }
                catch (Exception e) {
                    Debug.Log(e);
                    auxColor32[0] = auxColor32[1] = auxColor32[2] = "0";
                }
            }
            GUILayout.EndHorizontal();

            // The hue track uses a prebuilt texture. The saturation and value tracks are
            // regenerated every frame from the current hue (and saturation), so their gradients
            // follow the other sliders.
            colorPicker.normal.background = textures["hue"];
            colorHSV.x = GUILayout.HorizontalSlider(colorHSV.x, 0, 1, colorPicker, thumb, GUILayout.Height(20));
            colorPicker.normal.background = MakeSaturationTex(colorHSV.x);
            colorHSV.y = GUILayout.HorizontalSlider(colorHSV.y, 0, 1, colorPicker, thumb, GUILayout.Height(20));
            colorPicker.normal.background = MakeValueTex(colorHSV.x, colorHSV.y);
            colorHSV.z = GUILayout.HorizontalSlider(colorHSV.z, 0, 1, colorPicker, thumb, GUILayout.Height(20));
            // Keeps the "aux" cache in step with the edited color while the picker is open.
            auxHSVColors["aux"] = colorHSV;

            GUILayout.BeginHorizontal();
            if (Button("Apply"))
                script.Refresh();
            if (Button("Revert"))
                Color.RGBToHSV(colorRGB, out colorHSV.x, out colorHSV.y, out colorHSV.z);
            GUILayout.EndHorizontal();

            if (opacitySlider) {
                // Alpha is shown both as a 0–255 value and as a percentage; for example, 0.2
                // prints "Opacity: 51 (20%)".
                GUILayout.Label(string.Format("Opacity: {0} ({1}%)", Mathf.Round(colorRGB.a * 255), Mathf.Round(colorRGB.a * 100)));
                colorRGB.a = GUILayout.HorizontalSlider(colorRGB.a, 0, 1);
            }
        }
    }

    /// <summary>
    /// Draws the main sound page. It runs every GUI frame, so the summary text is rebuilt each
    /// time, but the event trees are rebuilt only when the scenery key changes.
    /// </summary>
    private void SoundModule() {
        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Current scenery, music & ambients", label);
        
        // The summary starts with the scenery name in pink. Music entries whose id matches the
        // scenery's musica are then listed in green, without checking whether they are playing.
        currentSceneryText = "<color=#" + FColor.pink + ">" + Settings.scenery + "</color>\n";
        foreach (var se in EnvironmentSoundManager.config) {
            if (se.id.Equals(EscenariosScript.dictionary[Settings.scenery].musica))
                currentSceneryText += "<color=#" + FColor.green + ">" + se.eventPath.Replace("event:/", "") + "</color>\n";
        }

        // Ambient entries are green if any live ambient instance with the same event path reports
        // PLAYING, and red otherwise. playing is reset for each config entry.
        foreach (var se in EnvironmentSoundManager.config) {
            if (se.id.Equals(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente)) {
                playing = false;

                foreach (var e in SoundManager.ambientEvents) {
                    if (e.path.Equals(se.eventPath)) {
                        FMOD.Studio.PLAYBACK_STATE playbackState;
                        e.fmodEvent.getPlaybackState(out playbackState);
                        if (playbackState.Equals(FMOD.Studio.PLAYBACK_STATE.PLAYING)) {
                            playing = true;
                            // If several instances with the same path are playing, the path is
                            // appended once per instance.
                            currentSceneryText += "<color=#" + FColor.green + ">" + se.eventPath.Replace("event:/", "") + "</color>\n";
                        }
                    }
                }

                if (!playing)
                    currentSceneryText += "<color=#" + FColor.red + ">" + se.eventPath.Replace("event:/", "") + "</color>\n";
            }
        }

        // Drops the final newline. The text always contains the scenery line ending in "\n", so
        // LastIndexOf never returns -1 here.
        GUILayout.TextArea(currentSceneryText.Substring(0, currentSceneryText.LastIndexOf("\n")), richText);

        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Tools", label);
        // Tools are laid out two per row: a row opens on even indices and closes on odd ones.
        for (int i = 0; i < tools.Length; i++) {
            if (i % 2 == 0)
                GUILayout.BeginHorizontal();

            // "autoinv" is a plain on/off switch for _autoInventory, not a panel.
            if (tools[i].Equals("autoinv")) {
                GUI.backgroundColor = colors["blue"];
                if (Button((_autoInventory ? "[X]" : "[  ]") + " Auto inv.", GUI.skin.button, GUILayout.Width(134)))
                    _autoInventory = !_autoInventory;
                GUI.backgroundColor = backgroundColor;
            } else {
                // Panel buttons are tinted with the panel's configured color and drawn bold while
                // that panel is open.
                GUI.backgroundColor = colors[panels[tools[i]].color];

                if (Button(panels[tools[i]].label, verticalPanels.Contains(tools[i]) || horizontalPanels.Contains(tools[i]) ? boldButton : toolButton, GUILayout.Width(134))) {
                    // The panel type string chooses the list to toggle. Opening a horizontal panel
                    // also makes it currentHorizontalPanel, but closing it leaves
                    // currentHorizontalPanel unchanged.
                    if (panels[tools[i]].type.Contains("vertical")) {
                        if (verticalPanels.Contains(tools[i]))
                            verticalPanels.Remove(tools[i]);
                        else
                            verticalPanels.Add(tools[i]);
                    } else if (panels[tools[i]].type.Contains("horizontal")) {
                        if (horizontalPanels.Contains(tools[i]))
                            horizontalPanels.Remove(tools[i]);
                        else {
                            horizontalPanels.Add(tools[i]);
                            currentHorizontalPanel = tools[i];
                        }
                    }
                }

                // Restores the default tint so later controls are not colored.
                GUI.backgroundColor = backgroundColor;
            }

            if (i % 2 == 1)
                GUILayout.EndHorizontal();
        }

        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Sound events", label);
        GUILayout.BeginHorizontal();
        // Both toggles are bound to the same bool, so they behave as a two-way radio pair.
        filterScenery = GUILayout.Toggle(filterScenery, " Current scenery", GUILayout.Width(120));
        filterScenery = !GUILayout.Toggle(!filterScenery, " All", GUILayout.Width(120));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Three-way radio group: whichever toggle is true after its own draw clears the other two.
        // A click on an unchecked toggle makes it true, so it wins over the previous choice.
        filter2D = GUILayout.Toggle(filter2D, " 2D", GUILayout.Width(80));
        if (filter2D) {
            filter3D = false;
            filter2D3D = false;
        }
        filter3D = GUILayout.Toggle(filter3D, " 3D", GUILayout.Width(80));
        if (filter3D) {
            filter2D = false;
            filter2D3D = false;
        }
        filter2D3D = GUILayout.Toggle(filter2D3D, " Both", GUILayout.Width(80));
        if (filter2D3D) {
            filter2D = false;
            filter3D = false;
        }

        // Unchecking the active option would leave none selected, so the group falls back to Both.
        if (!filter2D && !filter3D && !filter2D3D)
            filter2D3D = true;

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Same radio logic as the 2D/3D group, applied to play mode.
        filterOneshot = GUILayout.Toggle(filterOneshot, " Oneshot", GUILayout.Width(80));
        if (filterOneshot) {
            filterLoop = false;
            filterLoopOneshot = false;
        }
        filterLoop = GUILayout.Toggle(filterLoop, " Loop", GUILayout.Width(80));
        if (filterLoop) {
            filterOneshot = false;
            filterLoopOneshot = false;
        }
        filterLoopOneshot = GUILayout.Toggle(filterLoopOneshot, " Both", GUILayout.Width(80));
        if (filterLoopOneshot) {
            filterOneshot = false;
            filterLoop = false;
        }

        if (!filterOneshot && !filterLoop && !filterLoopOneshot)
            filterLoopOneshot = true;

        GUILayout.EndHorizontal();

        // Changing a filter does not rebuild the trees by itself; Refresh clears currentScenery so
        // the check below fails and rebuilds them with the current filters.
        if (Button("Refresh"))
            currentScenery = "";

        // The export button is drawn only when the last built pending tree has at least one node.
        if (pendingTree != null && pendingTree.children.Count > 0 && Button("Export to file")) {
            FMODEvents.instance.ExportPending();
        }

        // Trees are rebuilt on the first frame, after Refresh, or when the scenery changes.
        if (!currentScenery.Equals(Settings.scenery)) {
            currentScenery = Settings.scenery;

            pendingTree = new Tree<FMODEvents.FMODEvent>();
            pendingTree.id = "Pending events";
            foreach (var fmodEvent in FMODEvents.instance.pending) {
                // An event is kept if every clause holds. The scenery clause requires a call for
                // the current scenery. The dimension clause keeps non-3D events for 2D, 3D events
                // for 3D, and all events for Both. The play-mode clause keeps anything not
                // "ONESHOT" under Loop and anything not "LOOP" under Oneshot. For example, with 3D
                // selected, a 2D event gives (false||false||false) and is dropped.
                if ((!filterScenery || fmodEvent.GetCall(Settings.scenery) != null) && (filter2D || fmodEvent.event3D || filter2D3D) &&
                    (filter3D || !fmodEvent.event3D || filter2D3D) && (filterLoop || !fmodEvent.playMode.Equals("LOOP") || filterLoopOneshot) &&
                    (filterOneshot || !fmodEvent.playMode.Equals("ONESHOT") || filterLoopOneshot))
                    pendingTree.CreateNodes(pendingTree, fmodEvent.eventPath, fmodEvent);
            }

            fmodTree = new Tree<FMODEvents.FMODEvent>();
            fmodTree.id = "FMOD events";
            foreach (var fmodEvent in FMODEvents.instance.events) {
                if ((!filterScenery || fmodEvent.GetCall(Settings.scenery) != null) && (filter2D || fmodEvent.event3D || filter2D3D) &&
                    (filter3D || !fmodEvent.event3D || filter2D3D) && (filterLoop || !fmodEvent.playMode.Equals("LOOP") || filterLoopOneshot) &&
                    (filterOneshot || !fmodEvent.playMode.Equals("ONESHOT") || filterLoopOneshot))
                    fmodTree.CreateNodes(fmodTree, fmodEvent.eventPath, fmodEvent);
            }

            // After a rebuild the selected event may be filtered out, so the selection, the
            // preview and both detail panels are cleared.
            ClearCurrent3DEvent();
            currentEvent = null;
            currentCall = null;
            animatorPreview.SetActive(false);
            verticalPanels.Remove("sound_current_event");
            verticalPanels.Remove("sound_current_call");
        }

        EventTree(pendingTree, 0, true);
        EventTree(fmodTree, 0, false);
    }

    /// <summary>
    /// Recursively draws a tree, indenting 18 pixels per depth level. Inner nodes get a +/- button
    /// and a label box, and leaves get a selectable button. pendingEvents is only passed down to
    /// the children.
    /// </summary>
    private void EventTree(Tree<FMODEvents.FMODEvent> node, int level, bool pendingEvents) {
        GUILayout.BeginHorizontal();
        GUILayout.Space(18 * level);

        if (node.children.Count > 0) {
            // Ctrl-click expands or collapses the whole subtree to the opposite of this node's
            // state, while a plain click toggles only this node.
            if (Button(node.opened ? "-" : "+", GUI.skin.button, GUILayout.Width(24))) {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    node.ExpandAllNodes(node, !node.opened);
                else
                    node.opened = !node.opened;
            }

            // The skin is global, so the alignment is set for this box and then restored, leaving
            // other boxes centered.
            GUI.skin.box.alignment = TextAnchor.MiddleLeft;
            GUILayout.Box(node.id);
            GUI.skin.box.alignment = TextAnchor.MiddleCenter;
        } else if (node.leaf != null) {
            GUI.skin.button.alignment = TextAnchor.MiddleLeft;

            // Selecting a leaf makes it the current event and clears any call. It then rebuilds
            // the calls tree and makes sure both detail panels are open.
            if (GUILayout.Button(node.id)) {
                ClearCurrent3DEvent();
                currentEvent = node.leaf;
                currentCall = null;
                RefreshCallsTree();
                animatorPreview.SetActive(false);
                if (!verticalPanels.Contains("sound_current_event"))
                    verticalPanels.Add("sound_current_event");
                if (!verticalPanels.Contains("sound_current_call"))
                    verticalPanels.Add("sound_current_call");
            }

            GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        }
        GUILayout.EndHorizontal();

        // Children are drawn only while their parent is expanded.
        if (node.opened) {
            foreach (Tree<FMODEvents.FMODEvent> child in node.children)
                EventTree(child, level + 1, pendingEvents);
        }
    }

    /// <summary>
    /// Shows the selected event's path as one pink line per segment, indented two spaces per depth;
    /// for example, "a/b/c" gives lines at indents 0, 2 and 4. The calls tree is drawn below it.
    /// </summary>
    private void SoundCurrentEvent() {
        if (currentEvent == null)
            return;

        GUILayout.Space(8);
        currentEventText = "";
        string[] folders = currentEvent.eventPath.Split('/', StringSplitOptions.None);
        for (int i = 0; i < folders.Length; i++)
            currentEventText += "<color=#" + FColor.pink + ">" + new string(' ', i * 2) + folders[i] + "</color>\n";

        string aux;
        // Removes the trailing newline. Split always yields at least one segment, so the text is
        // never empty.
        GUILayout.TextArea((aux = currentEventText).Substring(0, aux.Length - 1), richText);
        
        // The scroll offset is kept on the panel entry so it persists across frames.
        panels["sound_current_event"].scrollH = GUILayout.BeginScrollView(panels["sound_current_event"].scrollH, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar);
		CallsTree(callsTree, 0);
		GUILayout.EndScrollView();
    }

    /// <summary>
    /// Rebuilds the calls tree for currentEvent, which must be non-null. Calls from
    /// EnvironmentSoundManager are grouped by scenery, and all others by object path plus script
    /// name.
    /// </summary>
    private void RefreshCallsTree() {
        callsTree = new Tree<FMODEvents.FMODEvent.EventCall>();
        callsTree.id = "Event calls";
        foreach (var call in currentEvent.calls) {
            // string.Equals tolerates a null call scenery, which simply fails the filter when it
            // is on.
            if (!filterScenery || string.Equals(call.scenery, Settings.scenery)) {
                if (call.script.Equals("EnvironmentSoundManager"))
                    callsTree.CreateNodes(callsTree, call.scenery, call);
                else
                    callsTree.CreateNodes(callsTree, call.objectPath + "/" + call.script, call);
            }
        }
    }

    /// <summary>
    /// Same recursive drawing as EventTree, but for the calls of the selected event.
    /// </summary>
    private void CallsTree(Tree<FMODEvents.FMODEvent.EventCall> node, int level) {
		GUILayout.BeginHorizontal();
		GUILayout.Space(18 * level);

		if (node.children.Count > 0) {
			if (Button(node.opened ? "-" : "+", GUI.skin.button, GUILayout.Width(24))) {
				if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
					node.ExpandAllNodes(node, !node.opened);
				else
					node.opened = !node.opened;
			}

			GUI.skin.box.alignment = TextAnchor.MiddleLeft;
			GUILayout.Box(node.id);
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
		} else if (node.leaf != null) {
			GUI.skin.button.alignment = TextAnchor.MiddleLeft;
			// Selecting a call stores it and lets SetCurrentCall move the game to it. The call
			// panel is opened if it was closed.
			if (GUILayout.Button(node.id)) {
                ClearCurrent3DEvent();
				currentCall = node.leaf;
                SetCurrentCall();
				animatorPreview.SetActive(false);
				if (!verticalPanels.Contains("sound_current_call"))
					verticalPanels.Add("sound_current_call");
			}
			GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		}
		GUILayout.EndHorizontal();

		if (node.opened) {
			foreach (Tree<FMODEvents.FMODEvent.EventCall> child in node.children)
				CallsTree(child, level + 1);
		}
	}

    private void ClearCurrent3DEvent() {
    }

    private void SetCurrentCall() {
        // Calls with no scenery change nothing in the game.
        if (!string.IsNullOrEmpty(currentCall.scenery)) {
            // Switching scenery resets the old scenery, updates Settings.scenery, moves the
            // caminante to the new scenery's transform and initialises it, in that order.
            if (!Settings.scenery.Equals(currentCall.scenery)) {
                EscenariosScript.dictionary[Settings.scenery].Reset();
                Settings.scenery = currentCall.scenery;
                Globals.caminante.transform.position = EscenariosScript.dictionary[Settings.scenery].transform.position;
                EscenariosScript.dictionary[Settings.scenery].Init();
                // Updating currentScenery here stops SoundModule from rebuilding the trees next
                // frame, which would otherwise clear the selection just made.
                currentScenery = currentCall.scenery;
            }
            
            // The target is the navigation point nearest to the object's own navigation point if
            // it has one, otherwise nearest to the object's position.
            if (currentCall.objectScript != null) {
                Vector3 destination;
                if (currentCall.objectScript.objetoEscenario.GetComponent<ObjetoEscenarioScript>().navigationPoint != null)
                    destination = Globals.navegacionEscenarioActivo.Nearest(currentCall.objectScript.objetoEscenario.GetComponent<ObjetoEscenarioScript>().navigationPoint.transform.position,
                        Globals.navegacionEscenarioActivo.navigationPoints);
                else
                    destination = Globals.navegacionEscenarioActivo.Nearest(currentCall.objectScript.transform.position, Globals.navegacionEscenarioActivo.navigationPoints);

                // Builds the same argument list a typed "locate x y" command would produce and
                // passes it to Locate.
                List<string> args = new List<string>();
                args.Add("locate");
                args.Add(destination.x.ToString());
                args.Add(destination.y.ToString());
                Locate(args);
            }
        }
    }

    /// <summary>
    /// Rebuilds the call details text every frame. The event path comes first, then the event
    /// description, then the call fields, with blank lines between groups.
    /// </summary>
    public void SoundCurrentCall() {
        if (currentEvent == null)
            return;

        GUILayout.Space(8);
        currentCallText = "";
        string[] folders = currentEvent.eventPath.Split('/', StringSplitOptions.None);
        for (int i = 0; i < folders.Length; i++)
            currentCallText += "<color=#" + FColor.pink + ">" + new string(' ', i * 2) + folders[i] + "</color>\n";

        currentCallText += "\n";

        // Mostramos tipo de evento 3D, play mode, etc.
        try {
            // The event description is fetched on every frame. If FMOD does not know the path, the
            // EventNotFoundException falls through to PrintCurrentEventDesc.
            currentEvent.eventDescription = RuntimeManager.GetEventDescription("event:/" + currentEvent.eventPath);
            PrintCurrentEventFMODDesc();
        } catch (EventNotFoundException) {
            PrintCurrentEventDesc();
        }

        // With no call selected, only the path and the event description are shown.
        if (currentCall == null) {
            GUILayout.TextArea(currentCallText.Trim('\n'), richText);
            return;
        }

        //Mostemos el scenery si no es nulo
        if (!string.IsNullOrEmpty(currentCall.scenery))
            currentCallText += "<color=#" + FColor.blue + ">Scenery: " + currentCall.scenery + "</color>\n\n";

        //Mostramos script si no es nulo
        if (!string.IsNullOrEmpty(currentCall.script))
            currentCallText += "<color=#" + FColor.cyan + ">Script: " + currentCall.script + "</color>\n";

        //Mostramos el ObjetoInteractivoEscenario si no es nulo.
        if (currentCall.objectScript != null)
            currentCallText += "<color=#" + FColor.cyan + ">Interactive object: " + currentCall.objectScript.objectName + "</color>\n";

        //Si se han mostrado script u objeto, salto nueva linea para dar un poco de aire
        if (!string.IsNullOrEmpty(currentCall.script) || currentCall.objectScript != null)
            currentCallText += "\n";

        // Animacion y tiempo
        if (currentCall.tk2dSpriteAnimation != null)
            currentCallText += "<color=#" + FColor.green + ">Animation: " + currentCall.tk2dSpriteAnimation.name + "/" + currentCall.animation + "</color>\n";
        // Time is listed only when it is positive, so a zero clip time is hidden.
        if (currentCall.clipTime > 0)
            currentCallText += "<color=#" + FColor.green + ">Time: " + currentCall.clipTime + "</color>\n";

        // Salto de linea decorativo
        if (currentCall.tk2dSpriteAnimation != null || currentCall.clipTime > 0)
            currentCallText += "\n";

        //Por ultimo si no null mostramos notas del evento en la llamada al mismo
        if (!string.IsNullOrEmpty(currentCall.notes))
            currentCallText += "<color=#" + FColor.yellow + ">Notes:\n" + currentCall.notes + "</color>";

        GUILayout.TextArea(currentCallText.Trim('\n'), richText);

        // Interact turns on auto inventory, converts the center of the object's collider bounds to
        // screen coordinates, and starts a coroutine that moves the cursor there. Objects without
        // a Collider2D are ignored.
        if (IsGameStatusSafe() && currentCall.objectScript != null && Button("Interact")) {
            if (currentCall.objectScript.objetoEscenario.GetComponent<Collider2D>() != null) {
                _autoInventory = true;
                Vector3 screenPos = Globals.cam.WorldToScreenPoint(currentCall.objectScript.objetoEscenario.GetComponent<Collider2D>().bounds.center);
                StartCoroutine(MoveCursorTo(Mathf.RoundToInt(screenPos.x), Mathf.RoundToInt(screenPos.y), false, true));
            }
        }

        if (currentCall.tk2dSpriteAnimation != null) {
            // Playing from frame 0 and stopping at once shows the first frame of the clip as a
            // still image. The preview is placed at the screen center at depth 300.
            if (!animatorPreview.activeSelf && Button("Show preview")) {
                animatorPreview.GetComponent<tk2dSpriteAnimator>().Library = currentCall.tk2dSpriteAnimation;
                animatorPreview.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(currentCall.animation, 0);
                animatorPreview.GetComponent<tk2dSpriteAnimator>().Stop();
                animatorPreview.transform.position = Globals.cam.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 300));
                animatorPreview.SetActive(true);
            } else if (animatorPreview.activeSelf && Button("Hide preview")) {
                animatorPreview.SetActive(false);
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Background");
            if (Button("Black"))
                animatorPreview.GetComponentInChildren<SpriteRenderer>().color = Color.black;
            if (Button("Grey"))
                animatorPreview.GetComponentInChildren<SpriteRenderer>().color = Color.grey;
            if (Button("White"))
                animatorPreview.GetComponentInChildren<SpriteRenderer>().color = Color.white;
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Scale");
            animatorPreviewScale = GUILayout.TextField(animatorPreviewScale);
            if (Button("Apply")) {
                float aux;
                // Text that does not parse resets the field to "1" and leaves the current scale
                // unchanged.
                if (float.TryParse(animatorPreviewScale, out aux))
                    animatorPreview.GetComponent<tk2dSprite>().scale = new Vector3(aux, aux, aux);
                else
                    animatorPreviewScale = "1";
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.BeginHorizontal();

        // ONESHOT events go through SoundManager's one-shot helpers, at the caminante's position
        // when 3D. Other modes reuse one instance stored on the event; it is created only when
        // invalid, so repeated Play calls restart that same instance.
        if (Button("Play")) {
            if (currentEvent.playMode.Equals("ONESHOT")) {
                if (currentEvent.event3D) {
                    SoundManager.PlayOneShot3D("event:/" + currentEvent.eventPath, Globals.caminante.transform.position, 0.38f, true);
                } else {
                    SoundManager.PlayOneShot("event:/" + currentEvent.eventPath, true);
                }
            } else {
                if (!currentEvent.fmodEvent.isValid())
                    currentEvent.fmodEvent = RuntimeManager.CreateInstance("event:/" + currentEvent.eventPath);
                if (currentEvent.event3D) {
                    Vector3 position = Globals.caminante.transform.position;
                    // The 3D position is the caminante's position with y raised by 0.38 and z set
                    // equal to the new y.
                    position.y += 0.38f;
                    position.z = position.y;
                    currentEvent.fmodEvent.set3DAttributes(position.To3DAttributes());
                }

                currentEvent.fmodEvent.start();
            }

            // A visible preview restarts its animation together with the sound.
            if (animatorPreview.activeSelf)
                animatorPreview.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        }

        // Stop is offered only for LOOP events and halts the stored instance immediately, without
        // a fade-out.
        if (currentEvent.playMode.Equals("LOOP") && Button("Stop")) {
            if (currentEvent.fmodEvent.isValid())
                currentEvent.fmodEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

            if (animatorPreview.activeSelf)
                animatorPreview.GetComponent<tk2dSpriteAnimator>().Stop();
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Appends the event's FMOD properties to currentCallText; it expects eventDescription to have
    /// just been fetched. Length is reported in milliseconds and converted to seconds, so 2500
    /// prints as 2.5.
    /// </summary>
    private void PrintCurrentEventFMODDesc() {
        bool value;
        currentEvent.eventDescription.is3D(out value);
        if (value) {
            currentCallText += "<color=#" + FColor.purple + ">3D Event</color>\n";
            float min, max;
            currentEvent.eventDescription.getMinMaxDistance(out min, out max);
            currentCallText += "<color=#" + FColor.purple + ">    Min. distance: " + min + "</color>\n";
            currentCallText += "<color=#" + FColor.purple + ">    Max. distance: " + max + "</color>\n";
        } else {
            currentCallText += "<color=#" + FColor.purple + ">2D Event</color>\n";
        }

        currentEvent.eventDescription.isOneshot(out value);
        currentCallText += "<color=#" + FColor.purple + ">Play mode: " + (value ? "ONESHOT" : "LOOP") + "</color>\n";

        int length;
        currentEvent.eventDescription.getLength(out length);
        currentCallText += "<color=#" + FColor.purple + ">Length: " + (length / 1000f) + "</color>\n";

        // Max instances and stealing mode
        FMOD.GUID id;
        currentEvent.eventDescription.getID(out id);

        // The metadata XML is reloaded only when the event GUID changes. A failed load caches
        // null, so it is not retried until another event is shown.
        if (!id.ToString().Equals(lastId)) {
            lastId = id.ToString();
            xml = new XmlDocument();
            // The path is the directory of the FMOD source project plus Metadata/Event/<guid>.xml.
            try { xml.Load(FMODUnity.Settings.Instance.SourceProjectPath.Substring(0, FMODUnity.Settings.Instance.SourceProjectPath.LastIndexOf("/")) + "/Metadata/Event/" + id.ToString() + ".xml"); }
            catch (Exception e) {
                Debug.Log(e);
                xml = null;
            }
        }

        // Without metadata, only a spacing newline is added.
        if (xml == null) {
            currentCallText += "\n";
            return;
        }

        // A missing maxVoices property is reported as infinite instances with an empty stealing
        // line.
        XmlNode node = xml.SelectSingleNode("//objects/object/property[@name='maxVoices']/value");
        if (node != null) {
            currentCallText += "<color=#" + FColor.purple + ">Max. instances: " + node.InnerText + "</color>\n";
            node = xml.SelectSingleNode("//objects/object/property[@name='voiceStealing']/value");
            if (node != null) {
                if (node.InnerText.Equals("3"))
                    currentCallText += "<color=#" + FColor.purple + ">Stealing: None</color>\n\n";
                else
                    currentCallText += "<color=#" + FColor.purple + ">Stealing: " + node.InnerText + " (wrong value)</color>\n\n";
            } else
                currentCallText += "<color=#" + FColor.purple + ">Stealing:</color>\n\n";
        } else {
            currentCallText += "<color=#" + FColor.purple + ">Max. instances: Infinite</color>\n";
            currentCallText += "<color=#" + FColor.purple + ">Stealing:</color>\n\n";
        }
    }
}
