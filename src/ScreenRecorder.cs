using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Records the screen as numbered PNG frames in a folder under Globals.datapath/recordings, for the
/// developer tools (F3, the Recorder panel and the console's record command). It is offered only
/// while this component is enabled.
/// </summary>
public class ScreenRecorder : MonoBehaviour
{
    public bool recording;
    public string folder;
    public int frames;

    private int take;

    /// <summary>
    /// Stops the recording under way, or starts one in the named folder (named after the time when
    /// null).
    /// </summary>
    public void ToggleRecording(string name)
    {
        if (recording)
        {
            recording = false;
            return;
        }
        folder = Globals.datapath + "/recordings/" + (name ?? DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss"));
        Directory.CreateDirectory(folder);
        frames = 0;
        recording = true;
        take++;
        StartCoroutine(Record(take));
    }

    // One frame per rendered frame, read once it is complete. Starting a new take ends an older one
    // still waiting for its frame.
    private IEnumerator Record(int current)
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (!recording || current != take) yield break;
            Texture2D tex = new Texture2D(Screen.width, Screen.height);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            Destroy(tex);
            File.WriteAllBytes(folder + "/" + frames.ToString("00000") + ".png", bytes);
            frames++;
        }
    }
}
