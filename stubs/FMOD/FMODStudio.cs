// Stand-in for the FMOD Studio API (see README): FMOD.Studio.EventInstance, EventDescription, Bank,
// System, PLAYBACK_STATE and STOP_MODE. No sound is played: an instance keeps its playback state
// (STOPPED until started, PLAYING after start, STOPPED after stop), pause flag, volume, 3D attributes
// and parameters; the system keeps global parameters and the events it has been asked for.
using System.Collections.Generic;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE
	{
		PLAYING,
		SUSTAINING,
		STOPPED,
		STARTING,
		STOPPING,
	}

	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE,
	}

	/// <summary>What is known of one event (no banks exist, so the defaults follow the event's path).</summary>
	internal class EventInfo
	{
		internal string path;
		internal GUID id;
		internal bool is3D;
		internal bool oneshot = true;
		internal bool stream;
		internal int lengthMs;
		internal float minDistance = 1f;
		internal float maxDistance = 20f;
	}

	/// <summary>State shared by every copy of one EventInstance handle.</summary>
	internal class InstanceState
	{
		internal EventInfo info;
		internal PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
		internal bool paused;
		internal bool released;
		internal float volume = 1f;
		internal int timelinePosition;
		internal ATTRIBUTES_3D attributes;
		internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
	}

	public struct EventDescription
	{
		internal EventInfo info;

		internal EventDescription(EventInfo info) { this.info = info; }

		public bool isValid() { return info != null; }

		public RESULT getPath(out string path)
		{
			path = info != null ? info.path : null;
			return Result();
		}

		public RESULT getID(out GUID id)
		{
			id = info != null ? info.id : new GUID();
			return Result();
		}

		public RESULT getLength(out int length)
		{
			length = info != null ? info.lengthMs : 0;
			return Result();
		}

		public RESULT is3D(out bool is3D)
		{
			is3D = info != null && info.is3D;
			return Result();
		}

		public RESULT isOneshot(out bool oneshot)
		{
			oneshot = info != null && info.oneshot;
			return Result();
		}

		public RESULT isStream(out bool isStream)
		{
			isStream = info != null && info.stream;
			return Result();
		}

		public RESULT getMinMaxDistance(out float min, out float max)
		{
			min = info != null ? info.minDistance : 0f;
			max = info != null ? info.maxDistance : 0f;
			return Result();
		}

		public RESULT createInstance(out EventInstance instance)
		{
			instance = info != null ? new EventInstance(new InstanceState { info = info }) : new EventInstance();
			return Result();
		}

		private RESULT Result() { return info != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
	}

	public struct EventInstance
	{
		internal InstanceState state;

		internal EventInstance(InstanceState state) { this.state = state; }

		/// <summary>False for an unset handle and for a released instance once it has stopped.</summary>
		public bool isValid() { return state != null && !(state.released && state.playback == PLAYBACK_STATE.STOPPED); }

		public RESULT start()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.playback = PLAYBACK_STATE.PLAYING;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.playback = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		/// <summary>Frees the instance when it stops (at once when it is not playing).</summary>
		public RESULT release()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
		{
			playbackState = isValid() ? state.playback : PLAYBACK_STATE.STOPPED;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setPaused(bool paused)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.paused = paused;
			return RESULT.OK;
		}

		public RESULT getPaused(out bool paused)
		{
			paused = isValid() && state.paused;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setVolume(float volume)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.volume = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume)
		{
			volume = isValid() ? state.volume : 0f;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		/// <summary>Moves the playback position (milliseconds) of the event's timeline.</summary>
		public RESULT setTimelinePosition(int position)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.timelinePosition = position;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.attributes = attributes;
			return RESULT.OK;
		}

		public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterByName(string name, out float value)
		{
			value = 0f;
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			state.parameters.TryGetValue(name, out value);
			return RESULT.OK;
		}
	}

	/// <summary>A bank: the events it lists. No bank files exist, so the system's one bank lists the
	/// events the game has asked for.</summary>
	public struct Bank
	{
		internal string path;
		internal System owner;

		public bool isValid() { return owner != null; }

		public RESULT getPath(out string bankPath)
		{
			bankPath = path;
			return RESULT.OK;
		}

		public RESULT getEventCount(out int count)
		{
			count = owner != null ? owner.events.Count : 0;
			return RESULT.OK;
		}

		public RESULT getEventList(out EventDescription[] array)
		{
			var list = new List<EventDescription>();
			if (owner != null)
				foreach (EventInfo info in owner.events.Values)
					list.Add(new EventDescription(info));
			array = list.ToArray();
			return RESULT.OK;
		}
	}

	/// <summary>The Studio system: global parameters and the registry of known events.</summary>
	public class System
	{
		internal const string MasterBankPath = "bank:/Master";

		internal readonly Dictionary<string, EventInfo> events = new Dictionary<string, EventInfo>();
		private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		/// <summary>The event at that path; with no banks any "event:/…" path names an event.</summary>
		internal EventInfo FindEvent(string path)
		{
			if (path == null || !path.StartsWith("event:/") || path.Length <= "event:/".Length)
				return null;
			EventInfo info;
			if (!events.TryGetValue(path, out info))
			{
				byte[] hash = global::System.Security.Cryptography.MD5.HashData(global::System.Text.Encoding.UTF8.GetBytes(path));
				events[path] = info = new EventInfo { path = path, id = new GUID(new global::System.Guid(hash)), is3D = path.EndsWith("_3D") };
			}
			return info;
		}

		internal EventInfo FindEvent(GUID id)
		{
			foreach (EventInfo info in events.Values)
				if (info.id.Equals(id))
					return info;
			return null;
		}

		public RESULT getBankList(out Bank[] array)
		{
			array = new[] { new Bank { path = MasterBankPath, owner = this } };
			return RESULT.OK;
		}

		public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
		{
			parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterByName(string name, out float value)
		{
			parameters.TryGetValue(name, out value);
			return RESULT.OK;
		}
	}
}
