// Stand-in for Unity's UnityEngine.Application, Debug, LogType, Resources, TextAsset and
// UnityEngine.SceneManagement (see README). Debug writes to the console and raises
// Application.logMessageReceived; Application.Quit sets isQuitting for the host; Resources reads the
// Resources folder shipped next to the game (text files as TextAsset, PNG images as Texture2D/Sprite);
// the active scene's root objects are the GameObjects without a parent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		// Set by Quit; the host stops its loop when it is true.
		public static bool isQuitting;

		// The working folder (the host runs in the repository or a temporary folder).
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }

		public static void Quit() { isQuitting = true; }

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers != null) handlers(condition, stackTrace ?? new System.Diagnostics.StackTrace(3, true).ToString(), type);
		}

		internal static void Reset()
		{
			isQuitting = false;
			logMessageReceived = null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), null, LogType.Log); }
		public static void LogError(object message) { Write(message == null ? "Null" : message.ToString(), null, LogType.Error); }

		public static void LogException(Exception exception)
		{
			// The frames of the reflection call that sent the message are left out.
			StringBuilder trace = new StringBuilder();
			foreach (string line in (exception.StackTrace ?? "").Split('\n'))
				if (!line.Contains(" System.Reflection.") && !line.Contains(" InvokeStub_")) trace.Append(line.TrimEnd('\r')).Append('\n');
			Write(exception.GetType().Name + ": " + exception.Message, trace.ToString(), LogType.Exception);
		}

		// Lines are drawn in the editor's scene view only: nothing to do in a player.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		private static void Write(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Log) Console.Out.WriteLine(condition);
			else Console.Error.WriteLine(type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace.TrimEnd('\n') : ""));
			Application.Log(condition, stackTrace, type);
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text
		{
			get
			{
				int bom = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, bom, m_Bytes.Length - bom);
			}
		}
	}

	// Assets are files under a folder named Resources, looked up next to the running program (where the game
	// project copies it), then in the working folder. Paths leave out the file extension, as in Unity.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.GetDirectoryName(path.TrimEnd('/')) ?? "";
			string file = Path.GetFileName(path.TrimEnd('/'));
			foreach (string root in Roots())
			{
				string folder = Path.Combine(root, dir);
				if (!Directory.Exists(folder)) continue;
				foreach (string f in Directory.GetFiles(folder))
				{
					if (Path.GetFileNameWithoutExtension(f) != file || f.EndsWith(".meta")) continue;
					T asset = LoadFile<T>(f);
					if (asset != null) return asset;
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (string root in Roots())
			{
				string folder = Path.Combine(root, path.Trim('/'));
				if (!Directory.Exists(folder)) continue;
				string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string f in files)
				{
					if (f.EndsWith(".meta")) continue;
					T asset = LoadFile<T>(f);
					if (asset != null) list.Add(asset);
				}
				break;
			}
			return list.ToArray();
		}

		private static IEnumerable<string> Roots()
		{
			yield return Path.Combine(AppContext.BaseDirectory, "Resources");
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null && entry.Location != "") yield return Path.Combine(Path.GetDirectoryName(entry.Location), "Resources");
			yield return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		private static T LoadFile<T>(string file) where T : Object
		{
			string name = Path.GetFileNameWithoutExtension(file);
			bool image = file.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
			Object asset = null;
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && !image) asset = new TextAsset(File.ReadAllBytes(file));
			else if (image && (typeof(T).IsAssignableFrom(typeof(Texture2D)) || typeof(T) == typeof(Sprite)))
			{
				Texture2D tex = new Texture2D(2, 2);
				if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
				tex.name = name;
				asset = typeof(T) == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			if (asset == null) return null;
			asset.name = name;
			return (T)asset;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		// The GameObjects without a parent, active or not, in the order they were created or un-parented.
		public GameObject[] GetRootGameObjects() { return Engine.Roots(); }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
