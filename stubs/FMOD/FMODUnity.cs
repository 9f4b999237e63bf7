// Stand-in for FMOD's Unity integration (see README): FMODUnity.RuntimeManager, EventNotFoundException,
// RuntimeUtils and Settings. No sound banks exist, so any "event:/…" path names an event (the Studio
// system keeps each one asked for); a malformed path throws EventNotFoundException. No sound is played.
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	public class EventNotFoundException : global::System.Exception
	{
		public string Path;
		public FMOD.GUID Guid;

		public EventNotFoundException(string path) : base("[FMOD] Event not found: " + path)
		{
			Path = path;
		}

		public EventNotFoundException(FMOD.GUID guid) : base("[FMOD] Event not found: " + guid)
		{
			Guid = guid;
		}
	}

	public static class RuntimeManager
	{
		private static readonly FMOD.Studio.System studioSystem = new FMOD.Studio.System();

		public static FMOD.Studio.System StudioSystem { get { return studioSystem; } }

		public static EventDescription GetEventDescription(string path)
		{
			EventInfo info = studioSystem.FindEvent(path);
			if (info == null)
				throw new EventNotFoundException(path);
			return new EventDescription(info);
		}

		public static EventDescription GetEventDescription(FMOD.GUID guid)
		{
			EventInfo info = studioSystem.FindEvent(guid);
			if (info == null)
				throw new EventNotFoundException(guid);
			return new EventDescription(info);
		}

		public static EventInstance CreateInstance(string path)
		{
			GetEventDescription(path).createInstance(out EventInstance instance);
			return instance;
		}

		public static EventInstance CreateInstance(FMOD.GUID guid)
		{
			GetEventDescription(guid).createInstance(out EventInstance instance);
			return instance;
		}

		/// <summary>Starts and releases an instance of the event at the position.</summary>
		public static void PlayOneShot(string path, Vector3 position = new Vector3())
		{
			EventInstance instance = CreateInstance(path);
			instance.set3DAttributes(position.To3DAttributes());
			instance.start();
			instance.release();
		}
	}

	public static class RuntimeUtils
	{
		public static VECTOR ToFMODVector(this Vector3 vec)
		{
			return new VECTOR { x = vec.x, y = vec.y, z = vec.z };
		}

		public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
		{
			return new ATTRIBUTES_3D
			{
				position = pos.ToFMODVector(),
				forward = new VECTOR { z = 1f },
				up = new VECTOR { y = 1f },
			};
		}

		public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
		{
			return transform.position.To3DAttributes();
		}

		public static ATTRIBUTES_3D To3DAttributes(this GameObject go)
		{
			return go.transform.position.To3DAttributes();
		}
	}

	/// <summary>The integration's settings: where the Studio project file is. No project ships with the
	/// game, so it points at an "FMOD/Project.fspro" under the program's folder, which may not exist.</summary>
	public class Settings
	{
		private static Settings instance;

		public static Settings Instance { get { return instance ?? (instance = new Settings()); } }

		public string SourceProjectPath = global::System.AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/FMOD/Project.fspro";
	}
}
