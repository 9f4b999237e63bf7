// The animation tool's own scene (TK2DAnimationManager: browse the animation libraries, play and step a clip's
// frames, export them), as the host builds it for `--animations`: blank where the scene had art, so the
// libraries hold placeholder clips named after the clips the game plays.
using System.IO;
using UnityEngine;

public static class AnimationScene
{
	/// Library path (folder/name) and its clips.
	private static readonly string[][] Libraries =
	{
		new[] { "Personajes/Caminante", "Idle/Down", "Idle/Up", "Idle/Right", "Walk/Down", "Walk/Up", "Walk/Right", "SleepBreathing", "StandUp", "Sitting", "Seated" },
		new[] { "Interfaz/Puntero", "Puntero", "Puntero-espera", "Puntero-detecta", "Puntero-error", "Puntero-cerrar" },
	};

	/// <summary>
	/// Builds the tool under one root, assigns every reference the manager reads, then switches the
	/// root on and returns the manager.
	/// </summary>
	public static TK2DAnimationManager Build()
	{
		GameObject root = new GameObject("AnimationTool");
		// The root stays off while components are added and wired, so their Awake only runs at the
		// final SetActive(true), with every field already set.
		root.SetActive(false);
		// Parents with worldPositionStays false, so each child sits at the root's origin; active
		// false keeps it off even after the root is switched on.
		GameObject Child(string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(root.transform, false);
			go.SetActive(active);
			return go;
		}
		GameObject camera = Child("Camera");
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0f, 0f, -10f);
		GameObject sprite = Child("Sprite", false);
		GameScene.Add<tk2dSprite>(sprite);
		GameObject text = Child("Texto");
		GameScene.Add<MeshRenderer>(text);
		GameScene.Add<TextMesh>(text);
		GameObject[] frames = { Child("Marco0", false), Child("Marco1", false) };
		foreach (GameObject f in frames) GameScene.Add<tk2dSlicedSprite>(f);
		GameObject background = Child("Fondo");
		GameScene.Add<tk2dSprite>(background);
		GameObject box = Child("FondoCaja");
		GameScene.Add<tk2dSprite>(box);

		TK2DAnimationManager tool = GameScene.Add<TK2DAnimationManager>(Child("Herramienta"));
		tool.cam = GameScene.Add<Camera>(camera);
		tk2dCamera tkCamera = GameScene.Add<tk2dCamera>(camera);
		tkCamera.nativeResolutionWidth = 960;
		tkCamera.nativeResolutionHeight = 540;
		tool.animator = GameScene.Add<tk2dSpriteAnimator>(sprite);
		tool.captureArea = GameScene.Add<tk2dSlicedSprite>(Child("AreaCaptura"));
		tool.background = background;
		tool.backgroundBox = box;
		tool.text = text;
		tool.frames = frames;
		// Resolved against the process's current directory when the scene is built.
		tool.exportPath = Path.GetFullPath("animations");
		tool.library = new TK2DAnimationManager.Animation[Libraries.Length];
		for (int i = 0; i < Libraries.Length; i++)
		{
			string[] lib = Libraries[i];
			// The object takes the path's last segment: "Personajes/Caminante" gives "Caminante".
			GameObject libGo = Child(Path.GetFileName(lib[0]));
			tk2dSpriteAnimation anim = GameScene.Add<tk2dSpriteAnimation>(libGo);
			// This animator exists only to look clip names up in anim through GetClipByName.
			tk2dSpriteAnimator maker = libGo.AddComponent<tk2dSpriteAnimator>();
			maker.Library = anim;
			// Entry 0 is the path, so the walker's 11 entries give 10 clips, and name c lands at
			// index c - 1.
			TK2DAnimationManager.Clip[] clips = new TK2DAnimationManager.Clip[lib.Length - 1];
			for (int c = 1; c < lib.Length; c++) clips[c - 1] = new TK2DAnimationManager.Clip { tk2dClip = maker.GetClipByName(lib[c]) };
			tool.library[i] = new TK2DAnimationManager.Animation { path = lib[0], tk2dSpriteAnimation = anim, clips = clips };
		}
		// Wakes every child whose own active flag is true; Sprite and both frames stay off.
		root.SetActive(true);
		return tool;
	}
}
