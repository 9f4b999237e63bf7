using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public partial class DevController : MonoBehaviour
{
    /// <summary>
    /// Where the scripts leave the camera after moving it, and where cameraloc/cameramov -reset go.
    /// </summary>
    private static readonly Vector2 defaultCameraPosition = new Vector2(0f, 0.25f);

    private string cameraX = "0";
    private string cameraY = "0.25";
    private string recordingName = "";

    // F1 and the Camera/Screen panel: applies the zoom typed in the scale field.
    private void Zoom()
    {
        float value;
        // Text that cannot be parsed falls back to a zoom of 1, as the time scale does.
        if (!float.TryParse(scale, out value))
        {
            scale = "1";
            value = 1;
        }
        Globals.zoomScript.Zoom(value, 0.4f);
    }

    // F2 and the Camera/Screen panel: back to no zoom.
    private void RestoreZoom()
    {
        scale = "1";
        Globals.zoomScript.Zoom(1, 0.4f);
    }

    // Puts the camera, backgrounds and filters at a world position at once, as MoveCameraScript
    // does frame by frame (each keeps its own z).
    private void SetCameraPosition(Vector2 position)
    {
        foreach (Transform t in new Transform[] { Globals.cam.transform, Globals.moveCamScript.fondos.transform, Globals.moveCamScript.filtros.transform })
        {
            t.localPosition = new Vector3(position.x, position.y, t.localPosition.z);
        }
    }

    // The "Camera/Screen" panel: camera position, zoom and screen mode.
    private void CameraOptions()
    {
        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Camera", label);
        Vector3 position = Globals.cam.transform.localPosition;
        GUILayout.Label(string.Format("Position: {0:0.00}, {1:0.00}", position.x, position.y));
        GUILayout.BeginHorizontal();
        cameraX = GUILayout.TextField(cameraX);
        cameraY = GUILayout.TextField(cameraY);
        if (Button("Apply"))
        {
            float x, y;
            if (float.TryParse(cameraX, out x) && float.TryParse(cameraY, out y))
            {
                SetCameraPosition(new Vector2(x, y));
            }
        }
        if (Button("Restore"))
        {
            cameraX = defaultCameraPosition.x.ToString();
            cameraY = defaultCameraPosition.y.ToString();
            SetCameraPosition(defaultCameraPosition);
        }
        GUILayout.EndHorizontal();

        GUILayout.Label(string.Format("Zoom: {0:0.00}", Globals.zoomScript.GetZoomFactor()));
        GUILayout.BeginHorizontal();
        scale = GUILayout.TextField(scale);
        if (Button("Apply"))
        {
            Zoom();
        }
        if (Button("Restore"))
        {
            RestoreZoom();
        }
        GUILayout.EndHorizontal();

        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Screen", label);
        int gcd = GCD(Screen.width, Screen.height);
        GUILayout.Label(string.Format("{0} x {1} ({2}:{3}) {4}", Screen.width, Screen.height, Screen.width / gcd, Screen.height / gcd,
            fullscreen.IsFullscreen() ? "fullscreen" : "windowed"));
        if (Button(fullscreen.IsFullscreen() ? "Windowed" : "Fullscreen"))
        {
            fullscreen.Toggle();
        }
        GUILayout.BeginHorizontal();
        foreach (Vector2 size in fullscreen.resolutions)
        {
            if (Button(size.x + " x " + size.y))
            {
                fullscreen.SetResolution((int)size.x, (int)size.y);
            }
        }
        GUILayout.EndHorizontal();
    }

    // The "Recorder" panel: starts and stops the screen recorder (also F3 and the record command).
    private void ScreenRecorder()
    {
        label.normal.textColor = colors["cyan"];
        if (screenRecorder.recording)
        {
            GUILayout.Label("Recording", label);
            GUILayout.Label(screenRecorder.frames + " frames in " + screenRecorder.folder);
            if (Button("Stop"))
            {
                screenRecorder.ToggleRecording(null);
            }
        }
        else
        {
            GUILayout.Label("Not recording", label);
            GUILayout.BeginHorizontal();
            GUILayout.Label("Folder");
            recordingName = GUILayout.TextField(recordingName);
            GUILayout.EndHorizontal();
            // An empty name lets the recorder name the folder after the time.
            if (Button("Start"))
            {
                screenRecorder.ToggleRecording(recordingName.Trim().Equals("") ? null : recordingName.Trim());
            }
        }
    }

    /// <summary>
    /// A new list of the identifiers of scenery objects ("o"), characters ("c") or essences ("e"),
    /// or of the full word; null for any other type.
    /// </summary>
    private List<string> GetListKeys(string type)
    {
        switch (type)
        {
            case "o":
            case "objects": return new List<string>(Settings.sceneryObjects.Keys);
            case "c":
            case "characters": return new List<string>(Settings.characters.Keys);
            case "e":
            case "essences": return new List<string>(Settings.essenceObjects.Keys);
            default: return null;
        }
    }

    /// <summary>
    /// Moves the pointer to screen pixels (origin bottom left, as Input.mousePosition), gradually
    /// over half a second when smooth, and then clicks with the left button when click.
    /// </summary>
    private IEnumerator MoveCursorTo(int x, int y, bool smooth, bool click)
    {
        lock (exec)
            exec.count++;

        if (smooth)
        {
            Vector2 from = Input.mousePosition;
            for (float t = 0; t < 0.5f; t += Time.deltaTime)
            {
                SetPointer(Vector2.Lerp(from, new Vector2(x, y), t / 0.5f));
                yield return null;
            }
        }
        SetPointer(new Vector2(x, y));
        yield return null;

        if (click)
        {
            PressPointer(true);
            yield return null;
            PressPointer(false);
            yield return null;
        }

        lock (exec)
            exec.count--;
    }

    // The Windows calls move the system pointer, whose y grows downwards; elsewhere the engine's
    // own pointer is moved.
    private void SetPointer(Vector2 position)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            SetCursorPos(Mathf.RoundToInt(position.x), Screen.height - Mathf.RoundToInt(position.y));
        else
            Input.SetMousePosition(position);
    }

    private void PressPointer(bool down)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            mouse_event((uint)(down ? MOUSEEVENTF_LEFTDOWN : MOUSEEVENTF_LEFTUP), 0, 0, 0, 0);
        else
            Input.SetMouseButton(0, down);
    }

    // Sound column of the Stats panel.
    private void PrintSoundStats()
    {
        label.normal.textColor = colors["pink_fg"];
        GUILayout.Label(" Banks: " + stat_banks.Count, label);
        foreach (string bank in stat_banks.Keys)
        {
            GUILayout.Label("    " + bank + ": " + stat_banks[bank] + " events");
        }
        label.normal.textColor = colors["yellow_fg"];
        GUILayout.Label(" Events in FMOD: " + stat_totalSounds.Count, label);
        GUILayout.Label(" Events used: " + stat_usedSounds.Count, label);
        GUILayout.Label(" Events unused: " + stat_unusedSounds.Count, label);
        GUILayout.Label(" Event calls: " + stat_eventCalls.Count, label);
        if (sound_errors.Count > 0)
        {
            label.normal.textColor = colors["red_fg"];
            GUILayout.Label(" Errors: " + sound_errors.Count, label);
        }

        if (GUILayout.Button("Show errors and unused sounds"))
        {
            string path = Globals.datapath + "/sounds_errors.txt";
            StringWriter file = new StringWriter();
            file.WriteLine("Errors: " + sound_errors.Count);
            file.WriteLine("---------------------------------------------------------------------");
            foreach (string error in sound_errors)
            {
                file.WriteLine(error);
            }
            file.WriteLine();
            file.WriteLine("Unused: " + stat_unusedSounds.Count);
            file.WriteLine("---------------------------------------------------------------------");
            foreach (string unused in stat_unusedSounds)
            {
                file.WriteLine(unused);
            }
            File.WriteAllText(path, file.ToString());
            Process.Start(path);
        }

        if (GUILayout.Button("List events and calls"))
        {
            string path = Globals.datapath + "/sounds_events.txt";
            StringWriter file = new StringWriter();
            foreach (string call in stat_eventCalls.OrderBy(s => s))
            {
                file.WriteLine(call);
            }
            file.WriteLine();
            foreach (string description in stat_eventDescs)
            {
                file.WriteLine(description);
            }
            File.WriteAllText(path, file.ToString());
            Process.Start(path);
        }
    }

    // Texts column of the Stats panel: used/total by type, then by scenery.
    private void PrintTextStats()
    {
        label.normal.textColor = colors["pink_fg"];
        GUILayout.Label(" Texts: " + stat_totalTexts.Count + ", used in game objects or scripts: " + stat_usedTexts.Count, label);
        foreach (string type in stat_textTypes.Keys)
        {
            GUILayout.Label("    " + type + ": " + stat_textTypes[type][1] + " / " + stat_textTypes[type][0]);
        }
        if (text_dupes.Count > 0)
        {
            label.normal.textColor = colors["red_fg"];
            GUILayout.Label(" Possible duplicates: " + text_dupes.Count / 2, label);
        }

        label.normal.textColor = colors["yellow_fg"];
        GUILayout.Label(" Used / total by scenery", label);
        foreach (string scenery in stat_texts.Keys)
        {
            string line = "    " + scenery + ":";
            foreach (string type in stat_texts[scenery].Keys)
            {
                line += "  " + type + " " + stat_texts[scenery][type][1].Count + "/" + stat_texts[scenery][type][0].Count;
            }
            GUILayout.Label(line);
        }
    }

    // Counts a transform's game object, its components and all below it.
    private void CountHierarchy(Transform t)
    {
        stat_gameObjects++;
        stat_components += t.GetComponents<Component>().Length;
        foreach (Transform child in t)
        {
            CountHierarchy(child);
        }
    }
}
