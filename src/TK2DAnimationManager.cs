/*
 * Lets a user browse tk2d sprite animation clips in a folder tree, style each clip's presentation
 * in an IMGUI panel, and export the clip as numbered PNG frames that ffmpeg turns into an MP4 and
 * a GIF. Awake builds a Node tree from each library entry's path and creates defaultClip, the
 * source for every Reset button. Picking a clip copies its stored settings into a single working
 * Clip, currentClip, whose parentClip points back at the stored one. Apply copies the working
 * settings back, Revert reloads them, and every editor section writes its values to the scene
 * objects on each GUI pass. Export sets the capture and wait flags. LateUpdate then starts
 * CaptureFrame once per frame, and each run saves one frame and steps the animator until the last
 * frame triggers ffmpeg and the next queued clip.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Awake reads components from background, backgroundBox, animator and text, and walks library.
/// These inspector fields must be assigned before the object wakes.
/// </summary>
public class TK2DAnimationManager : MonoBehaviour 
{
    /// <summary>
    /// CaptureFrame needs a tk2dCamera component on this camera. Its nativeResolutionWidth converts
    /// capture-area pixels into screen pixels.
    /// </summary>
    public Camera cam;
    public tk2dSpriteAnimator animator;
    /// <summary>
    /// Its dimensions are the capture size in pixels. F1 toggles it, and it is hidden while an
    /// export runs and shown again when the export ends.
    /// </summary>
    public tk2dSlicedSprite captureArea;
    public GameObject background;
    public GameObject backgroundBox;
    public GameObject text;
    /// <summary>
    /// Decoration objects. Clip.frameStyle indexes this array, and -1 means that none is shown.
    /// </summary>
    public GameObject[] frames;
    /// <summary>
    /// GetNode places each entry in the tree according to its path.
    /// </summary>
    public Animation[] library;
    /// <summary>
    /// Root folder for exports. Each sprite library gets a subfolder named after it, with non-word
    /// characters turned into '-'.
    /// </summary>
    public string exportPath = "c:/temp"; 

    /// <summary>
    /// GetNode keeps only the path segments before the last '/' as folders, so "Heroes/Knight/run"
    /// files the entry under Heroes then Knight. A path needs at least one '/' to appear in the
    /// tree, because PaintNode draws only the root's children.
    /// </summary>
    [Serializable]
    public class Animation
    {
        public string path;
        public tk2dSpriteAnimation tk2dSpriteAnimation;
        public Clip[] clips;
    }

    /// <summary>
    /// The serialized clips in library hold the stored settings, and currentClip is a separate
    /// working copy. Numbers are kept as strings because they are bound straight to GUI text fields
    /// and parsed whenever they are applied.
    /// </summary>
    [Serializable]
    public class Clip
    {
        public Node node;
        /// <summary>
        /// Set only on the working copy. Every Revert button reads from it, and Apply writes to it.
        /// </summary>
        public Clip parentClip;
        public tk2dSpriteAnimation tk2dAnimation;
        public tk2dSpriteAnimationClip tk2dClip;
        /// <summary>
        /// Stays false until Init or a configuration copy runs. SetCurrentClip calls Init only
        /// while this is false, so copied settings are never overwritten by defaults.
        /// </summary>
        public bool initialized;
        /// <summary>
        /// Read by ApplyToAllSelected and AddToExport, and set by the checkboxes in PaintNode.
        /// </summary>
        public bool selected;
        public string fps;
        /// <summary>
        /// Keys are background, box_background, sprite, text and frame. ColorPicker and
        /// RefreshColor also index the textures dictionary with these same keys.
        /// </summary>
        public Dictionary<string, Color> auxColor32;
        public string captureW, captureH;
        public string boxW, boxH;
        public string frameW, frameH;
        public bool spriteFlip;
        public string spriteScale;
        public string fontSize;
        public string spriteX, spriteY;
        public string boxX, boxY;
        public string frameX, frameY;
        /// <summary>
        /// Positions are world-space floats written with the current culture's ToString. The GUI
        /// shows them multiplied by 100 as pixels.
        /// </summary>
        public string textX, textY;
        public string text;
        public int frameStyle;

        /// <summary>
        /// Restores the default look. fps is taken from tk2dClip only when one is attached. For
        /// defaultClip, which has none, fps is left null, so AnimationControls resets fps from the
        /// clip's own tk2d value instead.
        /// </summary>
        public void Init()
        {
            if (tk2dClip != null)
            {
                fps = tk2dClip.fps.ToString();
            }
            auxColor32 = new Dictionary<string, Color>()
            {
                {"background", Color.black},
                {"box_background", Color.black},
                {"sprite", Color.white},
                {"text", Color.white},
                {"frame", Color.white}
            };
            captureW = captureH = "200";
            boxW = boxH = "150";
            frameW = frameH = "200";
            spriteFlip = false;
            spriteScale = "1";
            fontSize = "70";
            spriteX = spriteY = "0";
            // (-0.75, 0.75) equals the "Center" position that BackgroundBox computes for the
            // default 150x150 box: -150 / 200 = -0.75 and 150 / 200 = 0.75.
            boxX = (-0.75f).ToString(); boxY = 0.75f.ToString();
            frameX = frameY = "0";
            textX = "0"; textY = (-0.7f).ToString();
            text = "";
            // -1 means that no decoration frame is shown.
            frameStyle = -1;
            initialized = true;
        }

        /// <summary>
        /// Copies every setting, fps included. It serves three uses: Apply (working to stored),
        /// loading a clip, and Revert (stored to working).
        /// </summary>
        public void SaveConfiguration(Clip aClip)
        {
            fps = aClip.fps;
            SaveCommonConfiguration(aClip);
        }

        /// <summary>
        /// Same as SaveConfiguration except that fps comes from this clip's own tk2d clip. Apply to
        /// all selected therefore does not spread one clip's fps to the others. Without a tk2dClip,
        /// fps stays unchanged.
        /// </summary>
        public void CopyConfiguration(Clip aClip)
        {
            if (tk2dClip != null)
            {
                fps = tk2dClip.fps.ToString();
            }
            SaveCommonConfiguration(aClip);
        }

        private void SaveCommonConfiguration(Clip aClip)
        {
            // A fresh dictionary keeps the two clips from sharing one color map. Otherwise editing
            // a color on the working copy would change the stored clip at once and bypass Apply
            // and Revert.
            auxColor32 = new Dictionary<string, Color>();
            foreach (KeyValuePair<string, Color> item in aClip.auxColor32)
            {
                auxColor32.Add(item.Key, item.Value);
            }
            captureW = aClip.captureW;
            captureH = aClip.captureH;
            boxW = aClip.boxW;
            boxH = aClip.boxH;
            frameW = aClip.frameW;
            frameH = aClip.frameH;
            spriteFlip = aClip.spriteFlip;
            spriteScale = aClip.spriteScale;
            fontSize = aClip.fontSize;
            spriteX = aClip.spriteX;
            spriteY = aClip.spriteY;
            boxX = aClip.boxX;
            boxY = aClip.boxY;
            frameX = aClip.frameX;
            frameY = aClip.frameY;
            textX = aClip.textX;
            textY = aClip.textY;
            text = aClip.text;
            frameStyle = aClip.frameStyle;
            // Marking the clip as initialized stops SetCurrentClip from later running Init over
            // the copied values.
            initialized = true;
        }
    }

    /// <summary>
    /// A folder in the animation tree. Children are keyed by path segment, so paths that share a
    /// prefix reuse the same node. closed starts true, so every folder begins collapsed.
    /// </summary>
    public class Node
    {
        public string name;
        public Dictionary<string, Node> children;
        public List<Animation> animations;
        public bool closed = true;
        public bool selected;

        /// <summary>
        /// True when the folder has sub-folders. The recursive walks use it to decide whether to
        /// descend.
        /// </summary>
        public bool IsNode()
        {
            return children.Count > 0;
        }
    }

    /// <summary>
    /// OnGUI draws nothing while this is false. F12 toggles it, and an export clears it until the
    /// export finishes.
    /// </summary>
    private bool active = true;
    private bool capture = false;
    /// <summary>
    /// Makes LateUpdate skip one frame after an export starts, so the first capture happens on a
    /// later frame.
    /// </summary>
    private bool wait = false;
    /// <summary>
    /// Queue of clips still to export. CaptureFrame removes the head once that clip's last frame
    /// has been written.
    /// </summary>
    private List<Clip> captureClips;
    private Clip currentClip;
    /// <summary>
    /// Holds Init values and serves as the source for every Reset button. It has no tk2dClip.
    /// </summary>
    private Clip defaultClip;
    private Node root;
    private tk2dSprite backgroundSprite;
    private tk2dSprite boxSprite;
    private tk2dSprite sprite;
    private TextMesh textMesh;
    private GUIStyle panel, style, colorPicker, thumb;
    private Vector2 scrollL, scrollR;
    /// <summary>
    /// Key of the color whose picker is expanded, or null. Only one picker can be open at a time.
    /// </summary>
    private string currentColorId;
    /// <summary>
    /// Scratch state that PaintNode uses to notice when an animation row's checkbox changed during
    /// this pass.
    /// </summary>
    private bool boolAux;
    private bool toogleClips;
    private Vector3 auxPos;
    /// <summary>
    /// Multiplying by this negates x, which mirrors the sprite horizontally.
    /// </summary>
    private Vector3 leftVector = new Vector3(-1f, 1f, 1f);
    /// <summary>
    /// The transform that Update nudges with the arrow keys. MoveElement sets and clears it.
    /// </summary>
    private Transform selectedElement;
    private tk2dSlicedSprite selectedFrame;
    private Dictionary<string, Color> colors;
    private Dictionary<string, Texture2D> textures;
    private string[] auxColorStr;
    private Vector3 auxColorHSV;
    /// <summary>
    /// Opacity of the open picker, kept apart from the HSV sliders because HSVToRGB always returns
    /// an alpha of 1.
    /// </summary>
    private float auxAlpha;
    /// <summary>
    /// The hue and saturation that MakeValueTex last built its gradient for. MakeSaturationTex also
    /// compares against auxHue.
    /// </summary>
    private float auxHue;
    private float auxSat;

    private void Awake()
    {
        // Must run before anything reads defaultClip, because the Reset buttons and the parse
        // fallbacks copy from it.
        defaultClip = new Clip();
        defaultClip.Init();

        backgroundSprite = background.GetComponent<tk2dSprite>();
        boxSprite = backgroundBox.GetComponent<tk2dSprite>();
        sprite = animator.GetComponent<tk2dSprite>();
        textMesh = text.GetComponent<TextMesh>();
        // Puts the text's renderer on the named sorting layer at order 0, so it is layered against
        // the tk2d sprites.
        textMesh.GetComponent<MeshRenderer>().sortingLayerName = "Filtros";
        textMesh.GetComponent<MeshRenderer>().sortingOrder = 0;

        panel = new GUIStyle() { padding = new RectOffset(10, 10, 10, 10) };
        panel.normal.background = MakeBackground(new Color(0.05f, 0.05f, 0.05f));
        style = new GUIStyle() { alignment = TextAnchor.MiddleLeft, padding = new RectOffset(5, 0, 5, 5) };
        colorPicker = new GUIStyle() { margin = new RectOffset(5, 5, 0, 0) };
        thumb = new GUIStyle(); thumb.normal.background = MakeThumbTex(); thumb.padding = new RectOffset(1, 1, 1, 1);
        colors = new Dictionary<string, Color>()
        {
            {"cyan", new Color(0f, 1f, 1f, 1f)},
            {"green", new Color(0f, 1f, 0f, 1f)},
            {"yellow", new Color(1f, 0.9f, 0.6f, 1f)},
            {"orange", new Color(1f, 0.7f, 0.5f, 1f)}
        };
        // Swatch textures start from the Init colors. A key is rebuilt from the clip's color only
        // when RefreshColor runs for it. "hue" is the fixed gradient behind the hue slider.
        textures = new Dictionary<string, Texture2D>() {
            {"background", MakeTex(Color.black)},
            {"box_background", MakeTex(Color.black)},
            {"sprite", MakeTex(Color.white)},
            {"text", MakeTex(Color.white)},
            {"frame", MakeTex(Color.white)},
            {"hue", MakeHueTex()}
        };
        auxColorStr = new string[3] { "0", "0", "0" };
        auxColorHSV = new Vector3(0f, 0f, 0f);

        // The root node itself is never drawn. PaintNode starts from its children.
        root = new Node() { name = "root", children = new Dictionary<string, Node>(), animations = new List<Animation>() };
        foreach (Animation animation in library)
        {
            // GetNode creates any missing folders along the path and returns the deepest one.
            Node auxNode = GetNode(animation.path, root);
            foreach (Clip clip in animation.clips)
            {
                // Each clip remembers its folder and sprite library, so SetCurrentClip can later
                // switch animator.Library to it.
                clip.node = auxNode;
                clip.tk2dAnimation = animation.tk2dSpriteAnimation;
            }
            auxNode.animations.Add(animation);
        }
    }

    /// <summary>
    /// F12 and F1 are read every frame, even while the GUI is hidden.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12)) // Editor GUI
        {
            active = !active;
        }
        if (Input.GetKeyDown(KeyCode.F1)) // Frame
        {
            captureArea.gameObject.SetActive(!captureArea.gameObject.activeSelf);
        }
        if (selectedElement != null)
        {
            // One press moves 0.01 world units, or 0.1 with Ctrl held. MoveElement shows these
            // steps as 1 and 10 pixels.
            float auxidx = 0.01f;
            auxPos = selectedElement.position;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                auxidx = 0.1f;
            }
            // GetKeyDown fires once per press, and the else-if chain moves along only one axis per
            // frame.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                auxPos.y += auxidx;
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                auxPos.y -= auxidx;
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                auxPos.x -= auxidx;
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                auxPos.x += auxidx;
            }
            // Written back every frame, even when no arrow key was pressed.
            selectedElement.position = auxPos;
        }
    }

    /// <summary>
    /// Clearing keyboard focus after a click makes a text field that had focus release it. It then
    /// shows the string the button just assigned instead of its own edit buffer.
    /// </summary>
    private bool Button(string text, params GUILayoutOption[] options)
    {
        if (GUILayout.Button(text, options))
        {
            GUI.FocusControl(null);
            return true;
        }
        return false;
    }

    private bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        if (GUILayout.Button(text, style, options))
        {
            GUI.FocusControl(null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recursive descent. With "a/b/c" it creates or reuses a under node, then b under a, and
    /// returns b. The text after the last '/' is dropped.
    /// </summary>
    private Node GetNode(string path, Node node)
    {
        if (path.IndexOf("/") >= 0)
        {
            string key = path.Substring(0, path.IndexOf("/"));
            if (!node.children.ContainsKey(key))
            {
                node.children.Add(key, new Node() { name = key, children = new Dictionary<string, Node>(), animations = new List<Animation>() });
            }
            // Continues with the remainder after the first '/', inside the child for the first
            // segment.
            return GetNode(path.Substring(path.IndexOf("/") + 1, path.Length - path.IndexOf("/") - 1), node.children[key]);
        }
        return node;
    }

    /// <summary>
    /// Runs for every IMGUI event. The left panel (tree and export) is always drawn while active,
    /// and the right editor panel only once a clip is chosen. Each editor section parses its fields
    /// and pushes the values to the scene objects on every pass.
    /// </summary>
    private void OnGUI()
    {
        if (!active)
        {
            return;
        }

        GUILayout.BeginVertical(panel);

        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Animations", style);
        GUILayout.Space(5);
        // Height follows the screen height, leaving room for the export controls below.
        scrollL = GUILayout.BeginScrollView(scrollL, false, false, GUIStyle.none, GUI.skin.verticalScrollbar
            , GUILayout.Width(300), GUILayout.Height(Screen.height - 140));
        PaintNode(root, 0);
        GUILayout.EndScrollView();
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Export", style);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Export to");
        exportPath = GUILayout.TextField(exportPath);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        // A single export needs a loaded clip. "Export all selected" works from the checkboxes
        // alone.
        if (currentClip != null && Button("Export"))
        {
            Export();
        }
        if (Button("Export all selected"))
        {
            ExportAll();
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        if (currentClip != null)
        {
            // Anchors a 300 px wide panel 295 px from the right edge of the screen.
            GUILayout.BeginArea(new Rect(Screen.width - 295, 0, 300, Screen.height - 10), panel);

            style.normal.textColor = colors["orange"];
            GUILayout.Label(animator.Library.name, style);
            style.normal.textColor = colors["yellow"];
            GUILayout.Label(currentClip.tk2dClip.name, style);
            scrollR = GUILayout.BeginScrollView(scrollR, false, false, GUIStyle.none, GUI.skin.verticalScrollbar
            , GUILayout.Height(Screen.height - 160));
            GUILayout.BeginVertical(GUILayout.Width(260));

            GUILayout.Label("F1 - Show/Hide Camera Frame");
            GUILayout.Label("F12 - Show/Hide User Interface");

            AnimationControls();
            CaptureArea();
            SpriteOptions();
            BackgroundBox();
            Text();
            Decoration();

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            style.normal.textColor = colors["cyan"];
            GUILayout.Label("Configuration", style);
            GUILayout.BeginHorizontal();
            // Stores the working settings, fps included, into the clip that was picked in the
            // tree.
            if (Button("Apply"))
            {
                currentClip.parentClip.SaveConfiguration(currentClip);
            }
            // Reloads the stored settings and pushes all of them to the scene in one step, unlike
            // the per-section Revert buttons.
            if (Button("Revert"))
            {
                currentClip.SaveConfiguration(currentClip.parentClip);
                ApplyConfiguration();
            }
            // Init sets fps from the clip's own tk2d clip and everything else to defaults. The
            // stored clip stays unchanged until Apply is pressed.
            if (Button("Reset"))
            {
                currentClip.Init();
                ApplyConfiguration();
            }
            GUILayout.EndHorizontal();
            // The current clip is saved first. The same values, without fps, are then copied to
            // every other selected clip.
            if (Button("Apply to all selected"))
            {
                currentClip.parentClip.SaveConfiguration(currentClip);
                ApplyToAllSelected(root);
            }

            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Walks the tree depth-first. Each selected, named clip gets a copy of the working settings
    /// with its own color dictionary, and is marked initialized.
    /// </summary>
    private void ApplyToAllSelected(Node node)
    {
        foreach (Node auxNode in node.children.Values)
        {
            foreach (Animation animation in auxNode.animations)
            {
                foreach (Clip clip in animation.clips)
                {
                    // Clips with empty names are skipped, using the same filter as PaintNode and
                    // AddToExport.
                    if (clip.tk2dClip.name.Length > 0 && clip.selected)
                    {
                        clip.CopyConfiguration(currentClip);
                    }
                }
            }

            if (auxNode.IsNode())
            {
                ApplyToAllSelected(auxNode);
            }
        }
    }

    private void AnimationControls()
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Animation", style);
        // When the animator reports a frame equal to the frame count, it is shown without the +1,
        // so the counter tops out at "10/10" for a 10-frame clip. Frame 3 shows as "4/10".
        if (animator.CurrentFrame == animator.CurrentClip.frames.Length)
        {
            GUILayout.Label("Frame: " + animator.CurrentFrame + "/" + animator.CurrentClip.frames.Length);
        }
        else
        {
            GUILayout.Label("Frame: " + (animator.CurrentFrame + 1) + "/" + animator.CurrentClip.frames.Length);
        }
        // Duration is frames divided by fps. For example, 12 frames at "24" show as 0.5s.
        GUILayout.Label("Duration: " + animator.CurrentClip.frames.Length/float.Parse(currentClip.fps) + "s");
        GUILayout.BeginHorizontal();
        GUILayout.Label("FPS");
        currentClip.fps = GUILayout.TextField(currentClip.fps);
        if (Button("Revert"))
        {
            currentClip.fps = currentClip.parentClip.fps;
        }
        if (Button("Reset"))
        {
            currentClip.fps = currentClip.tk2dClip.fps.ToString();
        }
        GUILayout.EndHorizontal();
        // Text that does not parse is logged and replaced with the clip's own tk2d fps, so the
        // next pass shows a valid value again.
        try
        {
            animator.ClipFps = float.Parse(currentClip.fps);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            currentClip.fps = currentClip.tk2dClip.fps.ToString();
        }

        GUILayout.BeginHorizontal();
        // PlayFromFrame followed by Pause shows a still frame. The same pairing is used by every
        // step button.
        if (Button("|<")) // Rewind
        {
            animator.PlayFromFrame(0);
            animator.Pause();
        }
        // Going back from frame 0 wraps to the last frame.
        if (Button("<")) // Previous Frame
        {
            if (animator.CurrentFrame == 0)
            {
                animator.PlayFromFrame(animator.CurrentClip.frames.Length - 1);
            }
            else
            {
                animator.PlayFromFrame(animator.CurrentFrame - 1);
            }
            animator.Pause();
        }
        // Going forward past the last frame wraps to frame 0.
        if (Button(">")) // Next Frame
        {
            if (animator.CurrentFrame + 1 > animator.CurrentClip.frames.Length - 1)
            {
                animator.PlayFromFrame(0);
            }
            else
            {
                animator.PlayFromFrame(animator.CurrentFrame + 1);
            }
            animator.Pause();
        }
        if (Button(">|")) // Last Frame
        {
            animator.PlayFromFrame(animator.CurrentClip.frames.Length - 1);
            animator.Pause();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (animator.Paused)
        {
            if (Button("Resume"))
            {
                animator.Resume();
            }
        }
        else
        {
            if (Button("Pause"))
            {
                animator.Pause();
            }
        }
        // Resume clears the paused state, and PlayFromFrame(0) then restarts the clip from the
        // beginning.
        if (Button("Play"))
        {
            animator.Resume();
            animator.PlayFromFrame(0);
        }
        GUILayout.EndHorizontal();
    }

    private void CaptureArea()
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Capture area", style);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Size");
        currentClip.captureW = GUILayout.TextField(currentClip.captureW);
        GUILayout.Label("x");
        currentClip.captureH = GUILayout.TextField(currentClip.captureH);
        if (Button("Revert"))
        {
            currentClip.captureW = currentClip.parentClip.captureW;
            currentClip.captureH = currentClip.parentClip.captureH;
        }
        if (Button("Reset"))
        {
            currentClip.captureW = defaultClip.captureW;
            currentClip.captureH = defaultClip.captureH;
        }
        GUILayout.EndHorizontal();
        try
        {
            // Unparsable or non-integer sizes fall back to the 200x200 default.
            captureArea.dimensions = new Vector2(int.Parse(currentClip.captureW), int.Parse(currentClip.captureH));
        }
        catch (Exception e)
        {
            Debug.Log(e);
            currentClip.captureW = defaultClip.captureW;
            currentClip.captureH = defaultClip.captureH;
        }

        // The background is placed from the area's size at 100 pixels per world unit. A 200x200
        // area puts it at (-1, 1).
        background.transform.position = new Vector3(-captureArea.dimensions.x / (2 * 100), captureArea.dimensions.y / (2 * 100));
        // The scale equals the capture size in pixels.
        backgroundSprite.scale = new Vector3(captureArea.dimensions.x, captureArea.dimensions.y);
        // ColorPicker returns the clip's stored color for the key, so the sprite always mirrors
        // currentClip.auxColor32. Passing false hides the opacity slider for this color.
        backgroundSprite.color = ColorPicker("Background: ", "background", backgroundSprite.color, false);
        GUILayout.BeginHorizontal();
        // Each color Revert or Reset sets the stored color, the scene color and the swatch, and
        // also the picker fields when this color is the open one.
        if (Button("Revert"))
        {
            currentClip.auxColor32["background"] = currentClip.parentClip.auxColor32["background"];
            backgroundSprite.color = currentClip.auxColor32["background"];
            RefreshColor("background");
        }
        if (Button("Reset"))
        {
            currentClip.auxColor32["background"] = defaultClip.auxColor32["background"];
            backgroundSprite.color = currentClip.auxColor32["background"];
            RefreshColor("background");
        }
        GUILayout.EndHorizontal();
    }

    private void SpriteOptions()
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Sprite", style);
        // Flipping is applied through the scale in the try block below, so a flip takes effect on
        // the same pass.
        currentClip.spriteFlip = GUILayout.Toggle(currentClip.spriteFlip, " Flip horizontally");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Scale");
        currentClip.spriteScale = GUILayout.TextField(currentClip.spriteScale);
        if (Button("Revert"))
        {
            currentClip.spriteScale = currentClip.parentClip.spriteScale;
        }
        if (Button("Reset"))
        {
            currentClip.spriteScale = defaultClip.spriteScale;
        }
        GUILayout.EndHorizontal();
        try
        {
            // Scale 2 with flip gives a localScale of (-2, 2, 2). The z axis is scaled as well.
            if (currentClip.spriteFlip)
            {
                animator.transform.localScale = leftVector * float.Parse(currentClip.spriteScale);
            }
            else
            {
                animator.transform.localScale = Vector3.one * float.Parse(currentClip.spriteScale);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            currentClip.spriteScale = defaultClip.spriteScale;
        }
        // Revert moves the sprite to the stored clip's position, and Reset moves it to the default
        // (0, 0).
        MoveElement(animator.transform, 
            new Vector3(float.Parse(currentClip.parentClip.spriteX), float.Parse(currentClip.parentClip.spriteY)), 
            new Vector3(float.Parse(defaultClip.spriteX), float.Parse(defaultClip.spriteY)), "Reset",
            ref currentClip.spriteX, ref currentClip.spriteY
        );
        // The sprite color gets an opacity slider.
        sprite.color = ColorPicker("Color: ", "sprite", sprite.color, true);
        GUILayout.BeginHorizontal();
        if (Button("Revert"))
        {
            currentClip.auxColor32["sprite"] = currentClip.parentClip.auxColor32["sprite"];
            sprite.color = currentClip.auxColor32["sprite"];
            RefreshColor("sprite");
        }
        if (Button("Reset"))
        {
            currentClip.auxColor32["sprite"] = defaultClip.auxColor32["sprite"];
            sprite.color = currentClip.auxColor32["sprite"];
            RefreshColor("sprite");
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Shows one element's position as pixels and handles the Move/Lock, Revert and reset buttons.
    /// Afterwards it copies the transform's position into the clip's x and y strings, so while
    /// editing the transform is the source of truth and the strings follow it.
    /// </summary>
    private void MoveElement(Transform t, Vector3 parentVector, Vector3 resetVector, string resetText, ref string x, ref string y)
    {
        // World units times 100. For example, x = -0.75 shows as -75.
        GUILayout.Label("Position: [" + t.position.x * 100 + ", " + t.position.y * 100 + "]");
        GUILayout.BeginHorizontal();
        // Move selects this transform for arrow-key nudging and replaces any previously selected
        // one. Lock clears the selection.
        if (t.Equals(selectedElement))
        {
            if (Button("Lock"))
            {
                selectedElement = null;
            }
        }
        else if (Button("Move"))
        {
            selectedElement = t;
        }

        // Both buttons build a Vector3 from two values, so z is set to 0.
        if (Button("Revert"))
        {
            t.position = parentVector;
        }
        if (Button(resetText))
        {
            t.position = resetVector;
        }
        GUILayout.EndHorizontal();
        if (t.Equals(selectedElement))
        {
            style.normal.textColor = colors["green"];
            GUILayout.Label("Use arrow keys to move (1 pixel)", style);
            GUILayout.Label("Hold Ctrl to move 10 pixels", style);
        }
        // Written with the same culture-dependent ToString that float.Parse reads back in
        // ApplyConfiguration. The comparison avoids reassigning an unchanged string.
        if (!x.Equals(t.position.x.ToString()))
        {
            x = t.position.x.ToString();
        }
        if (!y.Equals(t.position.y.ToString()))
        {
            y = t.position.y.ToString();
        }
    }

    private void BackgroundBox()
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Back box", style);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Size");
        currentClip.boxW = GUILayout.TextField(currentClip.boxW);
        GUILayout.Label("x");
        currentClip.boxH = GUILayout.TextField(currentClip.boxH);
        if (Button("Revert"))
        {
            currentClip.boxW = currentClip.parentClip.boxW;
            currentClip.boxH = currentClip.parentClip.boxH;
        }
        if (Button("Reset"))
        {
            currentClip.boxW = defaultClip.boxW;
            currentClip.boxH = defaultClip.boxH;
        }
        GUILayout.EndHorizontal();
        try
        {
            // The back box's scale is its size in pixels. Bad input falls back to 150x150.
            boxSprite.scale = new Vector3(int.Parse(currentClip.boxW), int.Parse(currentClip.boxH), 1);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            currentClip.boxW = defaultClip.boxW;
            currentClip.boxH = defaultClip.boxH;
        }
        // The "Center" target is computed from the current box size. A 150x150 box gives (-0.75,
        // 0.75, 0), which is also the Init position.
        MoveElement(backgroundBox.transform, 
            new Vector3(float.Parse(currentClip.parentClip.boxX), float.Parse(currentClip.parentClip.boxY)), 
            new Vector3(-boxSprite.scale.x / (2 * 100), boxSprite.scale.y / (2 * 100), 0), "Center",
            ref currentClip.boxX, ref currentClip.boxY
        );
        // The box color gets an opacity slider.
        boxSprite.color = ColorPicker("Background: ", "box_background", boxSprite.color, true);
        GUILayout.BeginHorizontal();
        if (Button("Revert"))
        {
            currentClip.auxColor32["box_background"] = currentClip.parentClip.auxColor32["box_background"];
            boxSprite.color = currentClip.auxColor32["box_background"];
            RefreshColor("box_background");
        }
        if (Button("Reset"))
        {
            currentClip.auxColor32["box_background"] = defaultClip.auxColor32["box_background"];
            boxSprite.color = currentClip.auxColor32["box_background"];
            RefreshColor("box_background");
        }
        GUILayout.EndHorizontal();
    }

    private void Text()
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Text", style);
        // Multi-line text, pushed to the TextMesh on every pass below.
        currentClip.text = GUILayout.TextArea(currentClip.text, GUILayout.Height(100));
        GUILayout.BeginHorizontal();
        if (Button("Revert"))
        {
            currentClip.text = currentClip.parentClip.text;
        }
        if (Button("Reset"))
        {
            currentClip.text = defaultClip.text;
        }
        GUILayout.EndHorizontal();
        // Set after the buttons, so a Revert or Reset shows on the same pass.
        textMesh.text = currentClip.text;
        GUILayout.BeginHorizontal();
        GUILayout.Label("Size");
        currentClip.fontSize = GUILayout.TextField(currentClip.fontSize);
        if (Button("Revert"))
        {
            currentClip.fontSize = currentClip.parentClip.fontSize;
        }
        if (Button("Reset"))
        {
            currentClip.fontSize = defaultClip.fontSize;
        }
        GUILayout.EndHorizontal();
        try
        {
            // A font size that does not parse falls back to 70.
            textMesh.fontSize = int.Parse(currentClip.fontSize);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            currentClip.fontSize = defaultClip.fontSize;
        }
        // Reset goes to the default text position (0, -0.7).
        MoveElement(text.transform,
            new Vector3(float.Parse(currentClip.parentClip.textX), float.Parse(currentClip.parentClip.textY)), 
            new Vector3(float.Parse(defaultClip.textX), float.Parse(defaultClip.textY)), "Reset",
            ref currentClip.textX, ref currentClip.textY
        );
        textMesh.color = ColorPicker("Color: ", "text", textMesh.color, true);
        GUILayout.BeginHorizontal();
        if (Button("Revert"))
        {
            currentClip.auxColor32["text"] = currentClip.parentClip.auxColor32["text"];
            textMesh.color = currentClip.auxColor32["text"];
            RefreshColor("text");
        }
        if (Button("Reset"))
        {
            currentClip.auxColor32["text"] = defaultClip.auxColor32["text"];
            textMesh.color = currentClip.auxColor32["text"];
            RefreshColor("text");
        }
        GUILayout.EndHorizontal();
    }

    private void Decoration() 
    {
        style.normal.textColor = colors["cyan"];
        GUILayout.Label("Decoration", style);
        // None hides every frame and clears selectedElement, since the moved element could be the
        // frame that is now hidden.
        if (Button("None"))
        {
            currentClip.frameStyle = -1;
            selectedFrame = null;
            selectedElement = null;
            foreach (GameObject auxObj in frames)
            {
                auxObj.SetActive(false);
            }
        }

        // Every frame gets a button, and the size, position and color controls appear only under
        // the chosen one.
        for (int i = 0; i < frames.Length; i++)
        {
            // Choosing a frame hides all of them, then places, colors and shows the chosen one
            // from the clip's stored frame settings.
            if (Button(frames[i].name))
            {
                foreach (GameObject auxObj in frames)
                {
                    auxObj.SetActive(false);
                }
                currentClip.frameStyle = i;
                selectedFrame = frames[i].GetComponent<tk2dSlicedSprite>();
                // Both values are parsed from the clip's stored frameX and frameY strings.
                selectedFrame.transform.position = new Vector3(
                    float.Parse(currentClip.frameX), float.Parse(currentClip.frameY)
                );
                selectedFrame.color = currentClip.auxColor32["frame"];
                selectedElement = null;
                frames[i].SetActive(true);
            }
            // Uses selectedFrame, which is set either by this button or by ApplyConfiguration when
            // a clip with frameStyle of 0 or more is loaded.
            if (currentClip.frameStyle == i)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Size");
                currentClip.frameW = GUILayout.TextField(currentClip.frameW);
                GUILayout.Label("x");
                currentClip.frameH = GUILayout.TextField(currentClip.frameH);
                if (Button("Revert"))
                {
                    currentClip.frameW = currentClip.parentClip.frameW;
                    currentClip.frameH = currentClip.parentClip.frameH;
                }
                if (Button("Reset"))
                {
                    currentClip.frameW = defaultClip.frameW;
                    currentClip.frameH = defaultClip.frameH;
                }
                GUILayout.EndHorizontal();
                try
                {
                    // Bad sizes fall back to 200x200.
                    selectedFrame.dimensions = new Vector2(int.Parse(currentClip.frameW), int.Parse(currentClip.frameH));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    currentClip.frameW = defaultClip.frameW;
                    currentClip.frameH = defaultClip.frameH;
                }
                // For the frame, "Center" moves it to the default position (0, 0).
                MoveElement(selectedFrame.transform,
                    new Vector3(float.Parse(currentClip.parentClip.frameX), float.Parse(currentClip.parentClip.frameY)), 
                    new Vector3(float.Parse(defaultClip.frameX), float.Parse(defaultClip.frameY)), "Center",
                    ref currentClip.frameX, ref currentClip.frameY
                );
                // The frame color gets an opacity slider.
                selectedFrame.color = ColorPicker("Color: ", "frame", selectedFrame.color, true);
                GUILayout.BeginHorizontal();
                if (Button("Revert"))
                {
                    currentClip.auxColor32["frame"] = currentClip.parentClip.auxColor32["frame"];
                    selectedFrame.color = currentClip.auxColor32["frame"];
                    RefreshColor("frame");
                }
                if (Button("Reset"))
                {
                    currentClip.auxColor32["frame"] = defaultClip.auxColor32["frame"];
                    selectedFrame.color = currentClip.auxColor32["frame"];
                    RefreshColor("frame");
                }
                GUILayout.EndHorizontal();
            }
        }
    }

    /// <summary>
    /// Draws one tree level. Each folder is a collapse button. Open folders list their animations
    /// and named clips, then their sub-folders one level deeper. Indentation is 10 px per level,
    /// and the widths are reduced by the same amount so rows fit the 300 px panel.
    /// </summary>
    private void PaintNode(Node node, int level)
    {
        foreach (Node auxNode in node.children.Values)
        {
            GUILayout.BeginHorizontal();
            // An empty label of width 10 * level produces the indentation.
            GUILayout.Label("", GUILayout.Width(10 * level));
            style.normal.textColor = colors["yellow"];
            if (auxNode.closed)
            {
                // Clicking the folder name flips closed, and the child rows show from the next
                // pass.
                if (Button("+ " + auxNode.name, style, GUILayout.Width(300 - 10 * level - 45)))
                {
                    auxNode.closed = false;
                }
            }
            else
            {
                if (Button("- " + auxNode.name, style, GUILayout.Width(300 - 10 * level - 45)))
                {
                    auxNode.closed = true;
                }
            }
            GUILayout.EndHorizontal();
            
            if (!auxNode.closed)
            {
                foreach (Animation animation in auxNode.animations)
                {
                    // Records the checkbox value before drawing, so a change can be detected after
                    // the toggle.
                    boolAux = auxNode.selected;
                    toogleClips = false;
                    GUILayout.BeginHorizontal();
                    style.normal.textColor = colors["orange"];
                    GUILayout.Label("", GUILayout.Width(10 * level + 8));
                    GUILayout.Label(animation.tk2dSpriteAnimation.name, style, GUILayout.Width(300 - 10 * level - 53));
                    // The checkbox is bound to the folder's selected flag, so every animation row
                    // in the folder shows the same state. A click propagates only to the clips of
                    // the row that changed.
                    auxNode.selected = GUILayout.Toggle(auxNode.selected, "");
                    GUILayout.EndHorizontal();
                    // When the row's checkbox changed, its clips copy the new value below instead
                    // of drawing their own toggles on this pass.
                    if (boolAux != auxNode.selected)
                    {
                        toogleClips = true;
                    }
                    foreach (Clip clip in animation.clips)
                    {
                        // Clips with empty names are not listed.
                        if (clip.tk2dClip.name.Length > 0)
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Label("", GUILayout.Width(10 * level + 10));
                            if (Button(clip.tk2dClip.name, GUILayout.Width(300 - 10 * level - 55)))
                            {
                                // Clips are compared by reference, so choosing the clip that is
                                // already loaded keeps the current one.
                                if (currentClip == null || clip != currentClip.parentClip)
                                {
                                    SetCurrentClip(clip);
                                }
                            }
                            // On the pass where the row's checkbox changed, the clip checkboxes
                            // are not drawn and take the folder's value. They reappear on the next
                            // pass.
                            if (toogleClips)
                            {
                                clip.selected = auxNode.selected;
                            }
                            else
                            {
                                clip.selected = GUILayout.Toggle(clip.selected, "");
                            }
                            GUILayout.EndHorizontal();
                        }
                    }
                }

                if (auxNode.IsNode())
                {
                    PaintNode(auxNode, level + 1);
                }
            }
        }
    }

    /// <summary>
    /// Loads a stored clip into the working copy and the scene. A single working Clip object is
    /// reused, linked to the stored clip through parentClip, filled by SaveConfiguration and pushed
    /// out by ApplyConfiguration. The animator then switches library and loads the clip stopped at
    /// its start.
    /// </summary>
    private void SetCurrentClip(Clip clip)
    {
        // The first selection gives the stored clip its defaults, so there are values to copy.
        if (!clip.initialized)
        {
            clip.Init();
        }
        if (currentClip == null)
        {
            currentClip = new Clip();
        }
        currentClip.node = clip.node;
        currentClip.tk2dClip = clip.tk2dClip;
        // Revert and Apply use this link.
        currentClip.parentClip = clip;
        currentClip.SaveConfiguration(clip);
        ApplyConfiguration();
        // Play loads the named clip in the new library, and Stop halts it. Export and capture
        // later step the clip frame by frame from here.
        animator.Library = clip.tk2dAnimation;
        animator.Play(currentClip.tk2dClip.name);
        animator.Stop();
        animator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pushes every working setting to the scene and clears the arrow-key selection. The strings
    /// must parse, since there is no fallback here. The editors replace bad text with defaults, and
    /// stored values come from Init or these copies.
    /// </summary>
    private void ApplyConfiguration()
    {
        selectedElement = null;
        animator.ClipFps = float.Parse(currentClip.fps);
        textMesh.text = currentClip.text;
        textMesh.fontSize = int.Parse(currentClip.fontSize);
        captureArea.dimensions = new Vector2(int.Parse(currentClip.captureW), int.Parse(currentClip.captureH));
        boxSprite.scale = new Vector3(int.Parse(currentClip.boxW), int.Parse(currentClip.boxH), 1);
        if (currentClip.spriteFlip)
        {
            animator.transform.localScale = leftVector * float.Parse(currentClip.spriteScale);
        }
        else
        {
            animator.transform.localScale = Vector3.one * float.Parse(currentClip.spriteScale);
        }
        // The sprite, box and text positions are restored here. The background position is
        // recomputed by CaptureArea on each GUI pass.
        animator.transform.position = new Vector3(float.Parse(currentClip.spriteX), float.Parse(currentClip.spriteY));
        backgroundBox.transform.position = new Vector3(float.Parse(currentClip.boxX), float.Parse(currentClip.boxY));
        text.transform.position = new Vector3(float.Parse(currentClip.textX), float.Parse(currentClip.textY));
        backgroundSprite.color = currentClip.auxColor32["background"];
        boxSprite.color = currentClip.auxColor32["box_background"];
        sprite.color = currentClip.auxColor32["sprite"];
        textMesh.color = currentClip.auxColor32["text"];
        // All frames are hidden first, so only the clip's chosen frame, if any, is shown.
        foreach (GameObject auxObj in frames)
        {
            auxObj.SetActive(false);
        }
        if (currentClip.frameStyle >= 0)
        {
            selectedFrame = frames[currentClip.frameStyle].GetComponent<tk2dSlicedSprite>();
            selectedFrame.dimensions = new Vector2(int.Parse(currentClip.frameW), int.Parse(currentClip.frameH));
            selectedFrame.transform.position = new Vector3(
                float.Parse(currentClip.frameX), float.Parse(currentClip.frameY)
            );
            selectedFrame.color = currentClip.auxColor32["frame"];
            frames[currentClip.frameStyle].SetActive(true);
        }
        // When a picker is open, its sliders and fields are resynced to the newly loaded color.
        if (currentColorId != null)
        {
            RefreshColor(currentColorId);
        }
    }

    /// <summary>
    /// Rebuilds the swatch for a color. When that color's picker is open, it also resyncs the HSV
    /// sliders, the 0 to 255 RGB fields and the alpha. For example, r = 0.2 shows as 51, and 1.0
    /// shows as 255.
    /// </summary>
    private void RefreshColor(string colorId)
    {
        if (colorId.Equals(currentColorId))
        {
            Color.RGBToHSV(currentClip.auxColor32[colorId], out auxColorHSV.x, out auxColorHSV.y, out auxColorHSV.z);
            auxColorStr[0] = Mathf.Round(currentClip.auxColor32[colorId].r * 255).ToString();
            auxColorStr[1] = Mathf.Round(currentClip.auxColor32[colorId].g * 255).ToString();
            auxColorStr[2] = Mathf.Round(currentClip.auxColor32[colorId].b * 255).ToString();
            auxAlpha = currentClip.auxColor32[colorId].a;
        }
        // A new 300x20 swatch texture is made on every call.
        textures[colorId] = MakeTex(currentClip.auxColor32[colorId]);
    }

    /// <summary>
    /// Draws one color editor and returns the clip's current color for id. The swatch button opens
    /// or closes the picker. While it is open, the RGB fields with Set, the H, S and V sliders and
    /// an optional opacity slider all write to currentClip.auxColor32[id].
    /// </summary>
    private Color ColorPicker(string text, string id, Color color, bool opacitySlider)
    {
        // The label shows the color as RGBA in 0 to 255 values.
        if (text != null)
        {
            GUILayout.Label(text + FormatColor(currentClip.auxColor32[id], currentClip.auxColor32[id].a));
        }
        // The swatch button is drawn with this color's swatch texture as its background.
        colorPicker.normal.background = textures[id];
        // Clicking the open picker's swatch closes it. Clicking another color opens that one and
        // loads its values into the shared slider state.
        if (Button("", colorPicker, GUILayout.Height(20)))
        {
            if (id.Equals(currentColorId))
            {
                currentColorId = null;
            }
            else
            {
                currentColorId = id;
                RefreshColor(id);
            }
        }
        if (id.Equals(currentColorId))
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("RGB: ");
            auxColorStr[0] = GUILayout.TextField(auxColorStr[0]);
            auxColorStr[1] = GUILayout.TextField(auxColorStr[1]);
            auxColorStr[2] = GUILayout.TextField(auxColorStr[2]);
            // Set builds the color from the three byte fields plus the current opacity. For
            // example, auxAlpha = 1 gives 255.
            if (Button("Set"))
            {
                try
                {
                    // byte.Parse throws for non-numbers and for values outside 0 to 255. The catch
                    // then falls back to the default color for this key.
                    currentClip.auxColor32[id] = new Color32(byte.Parse(auxColorStr[0]), byte.Parse(auxColorStr[1]),
                        byte.Parse(auxColorStr[2]), byte.Parse(Mathf.Round(auxAlpha * 255).ToString()));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    currentClip.auxColor32[id] = defaultClip.auxColor32[id];
                }
                // RefreshColor syncs the HSV values here, because the slider block below rebuilds
                // the color from them on the same pass.
                if (!currentClip.auxColor32[id].ToString().Equals(color.ToString()))
                {
                    RefreshColor(id);
                }
            }
            GUILayout.EndHorizontal();
            // The hue slider draws over a fixed gradient. The saturation and value sliders draw
            // over gradients built for the current hue, and for hue plus saturation.
            colorPicker.normal.background = textures["hue"];
            auxColorHSV.x = GUILayout.HorizontalSlider(auxColorHSV.x, 0f, 1f, colorPicker, thumb, GUILayout.Height(20));
            // MakeSaturationTex and MakeValueTex reuse their cached gradients while hue and
            // saturation are unchanged.
            colorPicker.normal.background = MakeSaturationTex(auxColorHSV.x);
            auxColorHSV.y = GUILayout.HorizontalSlider(auxColorHSV.y, 0f, 1f, colorPicker, thumb, GUILayout.Height(20));
            colorPicker.normal.background = MakeValueTex(auxColorHSV.x, auxColorHSV.y);
            auxColorHSV.z = GUILayout.HorizontalSlider(auxColorHSV.z, 0f, 1f, colorPicker, thumb, GUILayout.Height(20));
            // Every pass with the picker open rebuilds the color from the sliders. HSVToRGB
            // returns an alpha of 1, so without the opacity slider the color becomes fully opaque.
            currentClip.auxColor32[id] = Color.HSVToRGB(auxColorHSV.x, auxColorHSV.y, auxColorHSV.z);
            // With the opacity slider, its value replaces that alpha. For example, 0.5 shows as
            // "128 (50%)".
            if (opacitySlider)
            {
                GUILayout.Label(String.Format("Opacity: {0} ({1}%)", Mathf.Round(auxAlpha * 255), Mathf.Round(auxAlpha * 100)));
                auxAlpha = GUILayout.HorizontalSlider(auxAlpha, 0f, 1f);
                currentClip.auxColor32[id] = new Color(currentClip.auxColor32[id].r, currentClip.auxColor32[id].g, currentClip.auxColor32[id].b, auxAlpha);
            }
            // The string forms of the edited color and of the color passed in are compared. When
            // they differ, the swatch and fields are refreshed.
            if (!currentClip.auxColor32[id].ToString().Equals(color.ToString()))
            {
                 RefreshColor(id);
            }
        }
        // The returned value is assigned back to the scene object, which keeps the object in step
        // with the clip's stored color.
        return currentClip.auxColor32[id];
    }

    private string FormatColor(Color color, float alpha)
    {
        // Each channel is scaled to 0 to 255 and rounded. Opaque white gives "RGBA (255, 255, 255,
        // 255)".
        return String.Format("RGBA ({0}, {1}, {2}, {3})", Mathf.Round(color.r * 255), Mathf.Round(color.g * 255), 
                    Mathf.Round(color.b * 255), Mathf.Round(alpha * 255));
    }

    private Texture2D MakeBackground(Color color)
    {
        // A 1x1 texture that the panel style stretches as its background.
        Texture2D texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();

        return texture;
    }

    private Texture2D MakeTex(Color col)
    {
        // A 300x20 swatch filled with the color and given a 1-pixel white border on all four
        // edges.
        Texture2D texture = new Texture2D(300, 20);
        Color[] pix = new Color[texture.width * texture.height];
        for (int i = 0; i < pix.Length; i++)
        {
            pix[i] = col;
        }
        texture.SetPixels(pix);
        // The border pixels are set after the fill, so they overwrite the edge pixels of the fill.
        for (int x = 0; x < texture.width; x++)
        {
            texture.SetPixel(x, 0, Color.white);
            texture.SetPixel(x, texture.height - 1, Color.white);
        }
        for (int y = 0; y < texture.height; y++)
        {
            texture.SetPixel(0, y, Color.white);
            texture.SetPixel(texture.width - 1, y, Color.white);
        }
        texture.Apply();

        return texture;
    }

    private Texture2D MakeHueTex()
    {
        // Hue runs from 0 to 299/300 across the first 300 pixels.
        int width = 300;
        Texture2D texture = new Texture2D(width + 1, 1);
        Color color;
        for (int i = 0; i < width; i++)
        {
            color = Color.HSVToRGB((float)i / width, 1f, 1f);
            texture.SetPixel(i, 1, color);
        }
        // The extra last pixel holds hue exactly 1, which is why the texture is width + 1 wide.
        color = Color.HSVToRGB(1f, 1f, 1f);
        texture.SetPixel(width, 1, color);
        texture.Apply();

        return texture;
    }

    private Texture2D MakeSaturationTex(float hue)
    {
        // Uses the cached gradient when the hue equals auxHue, the hue MakeValueTex last built
        // for. ColorPicker calls this before MakeValueTex on every pass.
        if (textures.ContainsKey("saturation") && hue == auxHue)
        {
            return textures["saturation"];
        }
        int width = 300;
        Texture2D texture = new Texture2D(width + 1, 1);
        Color color;
        for (int i = 0; i < width; i++)
        {
            color = Color.HSVToRGB(hue, (float)i / width, 1f);
            texture.SetPixel(i, 1, color);
        }
        color = Color.HSVToRGB(hue, 1f, 1f);
        texture.SetPixel(width, 1, color);
        texture.Apply();
        // The new gradient replaces the cached one under the "saturation" key.
        if (!textures.ContainsKey("saturation"))
        {
            textures.Add("saturation", texture);
        }
        else
        {
            textures["saturation"] = texture;
        }

        return texture;
    }

    private Texture2D MakeValueTex(float hue, float sat)
    {
        // Rebuilds only when hue or saturation changed since the last build. Value runs from 0 to
        // 1 across the gradient.
        if (textures.ContainsKey("value") && hue == auxHue && sat == auxSat)
        {
            return textures["value"];
        }
        // Records the hue and saturation this gradient was built for, for both cache checks.
        auxHue = hue;
        auxSat = sat;
        int width = 300;
        Texture2D texture = new Texture2D(width + 1, 1);
        Color color;
        for (int i = 0; i < width; i++)
        {
            color = Color.HSVToRGB(hue, sat, (float)i / width);
            texture.SetPixel(i, 1, color);
        }
        color = Color.HSVToRGB(hue, sat, 1f);
        texture.SetPixel(width, 1, color);
        texture.Apply();
        if (!textures.ContainsKey("value"))
        {
            textures.Add("value", texture);
        }
        else
        {
            textures["value"] = texture;
        }

        return texture;
    }

    private Texture2D MakeThumbTex()
    {
        // A 2x1 texture, black and white, used as the slider thumb.
        Texture2D texture = new Texture2D(2, 1);
        texture.SetPixel(0, 0, Color.black);
        texture.SetPixel(1, 0, Color.white);
        texture.Apply();

        return texture;
    }

    private void Export()
    {
        // Hides the GUI and the capture outline before capture starts, so neither is drawn during
        // the export.
        active = false;
        captureArea.gameObject.SetActive(false);
        // Queues the working copy itself, so the clip is exported with any edits that were not
        // applied.
        captureClips = new List<Clip> { currentClip };
        animator.PlayFromFrame(0);
        animator.Pause();
        // LateUpdate starts capturing once it sees these flags. wait delays the first capture by
        // one frame.
        capture = true;
        wait = true;
    }

    private void ExportAll()
    {
        // Exports stored settings: SetCurrentClip reloads each queued clip from its saved
        // configuration, replacing any edits that were not applied.
        captureClips = new List<Clip>();
        AddToExport(root, ref captureClips);
        // With nothing selected, the GUI stays up and no export starts.
        if (captureClips.Count > 0)
        {
            active = false;
            captureArea.gameObject.SetActive(false);
            // Loads the first clip stopped at its start. CaptureFrame loads each following clip in
            // turn.
            SetCurrentClip(captureClips[0]);
            capture = true;
            wait = true;
        }
    }

    private void AddToExport(Node node, ref List<Clip> clips)
    {
        foreach (Node auxNode in node.children.Values)
        {
            foreach (Animation animation in auxNode.animations)
            {
                foreach (Clip clip in animation.clips)
                {
                    // The same filter and depth-first order as ApplyToAllSelected, so clips are
                    // exported in tree order.
                    if (clip.tk2dClip.name.Length > 0 && clip.selected)
                    {
                        clip.node = auxNode;
                        clips.Add(clip);
                    }
                }
            }

            if (auxNode.IsNode())
            {
                AddToExport(auxNode, ref clips);
            }
        }
    }

    private void LateUpdate()
    {
        if (capture)
        {
            // The first LateUpdate after an export starts only clears wait.
            if (wait)
            {
                wait = false;
            }
            else
            {
                // One coroutine is started per frame, and each captures the frame rendered in that
                // same frame.
                StartCoroutine(CaptureFrame());
            }
        }
    }

    private static string Quote(string value)
    {
        // Wraps a value in double quotes and escapes inner quotes with a backslash. For example,
        // a/b c becomes "a/b c".
        return "\"" + value.Replace("\"", "\\\"") + "\"";
    }
  
    private IEnumerator CaptureFrame()
    {
        // Waits until rendering is done, so ReadPixels can read the finished frame from the
        // screen.
        yield return new WaitForEndOfFrame();

        // The area size is scaled by the screen-to-native ratio. Both dimensions use the width
        // ratio. A 200x200 area on a 1920-wide screen with a native width of 960 gives 400x400
        // pixels.
        float width = Mathf.Floor(captureArea.dimensions.x * Screen.width / cam.GetComponent<tk2dCamera>().nativeResolutionWidth);
        float height = Mathf.Floor(captureArea.dimensions.y * Screen.width / cam.GetComponent<tk2dCamera>().nativeResolutionWidth);
        // The bottom-left corner is the area's center projected to screen space, minus half the
        // size, rounded down.
        float x = Mathf.Floor(cam.WorldToScreenPoint(captureArea.GetBounds().center).x - width / 2);
        float y = Mathf.Floor(cam.WorldToScreenPoint(captureArea.GetBounds().center).y - height / 2);
        // Create a texture the size of the Rect
        Texture2D tex = new Texture2D((int)width, (int)height);
        // Copies the screen rectangle into the texture at its origin.
        tex.ReadPixels(new Rect(x, y, width, height), 0, 0);
        tex.Apply();
        // Encode the image to a png and write it on disk
        byte[] bytes = tex.EncodeToPNG();
        // The texture is destroyed once it has been encoded to PNG, so frames do not pile up as
        // textures.
        Destroy(tex);
        // One folder per sprite library, with non-word characters replaced. "My Anim" becomes
        // "My-Anim".
        string path = exportPath + "/" + Regex.Replace(animator.Library.name, @"\W", "-");
        Directory.CreateDirectory(path);
        string frameName = Regex.Replace(animator.CurrentClip.name, @"\W", "-");
        // Files are named clip_N.png with a zero-based N, which the _%d input pattern given to
        // ffmpeg below matches.
        File.WriteAllBytes(path + "/" + frameName + "_" + animator.CurrentFrame + ".png", bytes);
        // Only the last frame triggers encoding. Every other frame steps forward in the else
        // branch.
        if (animator.CurrentFrame == animator.CurrentClip.frames.Length - 1)
        {
            // Removes the clip whose frames are now complete from the queue.
            captureClips.RemoveAt(0); // Exported clip
            // ffmpeg is expected at ffmpeg/ffmpeg.exe under the current working directory.
            string ffmpeg = Path.GetFullPath(".") + "/ffmpeg/ffmpeg.exe";
            string inputPath = path + "/" + frameName + "_%d.png";
            string palettePath = path + "/" + frameName + "_palette.png";
            string mp4Path = path + "/" + frameName + ".mp4";
            string gifPath = path + "/" + frameName + ".gif";
            // Re-formatted with the invariant culture, so ffmpeg always gets a '.' decimal point.
            // "12,5" in a comma-decimal culture becomes "12.5".
            string fps = float.Parse(currentClip.fps).ToString(CultureInfo.InvariantCulture);
            Process p;
            // The first run reads the frames at the clip's fps and writes an H.264 MP4 resampled
            // to 24 fps in yuv420p.
            p = new Process
            {
                StartInfo = 
                {
                    FileName = ffmpeg,
                    Arguments = "-r " + fps + " -i " + Quote(inputPath) + " -c:v libx264 -vf \"fps=24,format=yuv420p\" -y " + Quote(mp4Path)
                }
            };
            try
            {
                p.Start();
                p.WaitForExit();
                // The same Process object is reused. The second run builds a palette image from
                // the frames.
                p.StartInfo.Arguments = "-r " + fps + " -i " + Quote(inputPath) + " -vf \"palettegen\" -y " + Quote(palettePath);
                p.Start();
                p.WaitForExit();
                // The third run maps the frames through that palette to produce the GIF at the
                // clip's fps. WaitForExit blocks the main thread during each run.
                p.StartInfo.Arguments = "-thread_queue_size 512 -r " + fps + " -i " + 
                        Quote(inputPath) + " -i " + Quote(palettePath) + " -lavfi \"fps=" + fps + " [x]; [x][1:v] paletteuse\" -y " + Quote(gifPath);
                p.Start();
                p.WaitForExit();
            }
            catch (Exception e)
            {
                // If ffmpeg fails, the whole export stops, the GUI and outline come back, and the
                // PNG frames stay on disk.
                Debug.Log(e);
                capture = false;
                captureArea.gameObject.SetActive(true);
                active = true;
                yield break;
            }
            // The pattern also matches clip_palette.png, so the palette is deleted along with the
            // frames.
            string[] files = Directory.GetFiles(path, frameName + "_*.png");
            foreach (string file in files)
            {
                File.Delete(file);
            }
            // The next clip is loaded stopped at frame 0. capture stays on, so the next LateUpdate
            // captures its first frame.
            if (captureClips.Count > 0)
            {
                SetCurrentClip(captureClips[0]);
            }
            else
            {
                capture = false;
                captureArea.gameObject.SetActive(true);
                active = true;
            }
        }
        else
        {
            // Steps one frame and pauses, so the next end-of-frame capture sees the following
            // frame.
            animator.PlayFromFrame(animator.CurrentFrame + 1);
            animator.Pause();
        }
    }
}
