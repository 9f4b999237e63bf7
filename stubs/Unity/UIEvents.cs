// Stand-in for Unity's UnityEngine.Events (see README): UnityEvent and UnityAction. Listeners are kept in lists
// and called in order by Invoke. "Persistent" listeners are the ones a scene would have set in the inspector:
// the host adds them with AddPersistentListener, and GetPersistentEventCount counts them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> persistent = new List<Delegate>();
		protected readonly List<Delegate> runtime = new List<Delegate>();

		public int GetPersistentEventCount() { return persistent.Count; }

		// Copied first, so a listener may add or remove listeners while the event runs.
		protected List<T> Snapshot<T>() where T : Delegate
		{
			List<T> all = new List<T>();
			foreach (Delegate d in persistent) all.Add((T)d);
			foreach (Delegate d in runtime) all.Add((T)d);
			return all;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { runtime.Add(call); }
		public void AddPersistentListener(UnityAction call) { persistent.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction a in Snapshot<UnityAction>()) a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
		public void AddPersistentListener(UnityAction<T0> call) { persistent.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in Snapshot<UnityAction<T0>>()) a(arg0);
		}
	}
}
