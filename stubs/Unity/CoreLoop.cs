// Stand-in for Unity's player loop (see README): UnityEngine.Engine runs one frame per RunFrame call (Time,
// Start, FixedUpdate, mouse messages, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines,
// deferred Destroy), sends the messages that Unity sends by name (found on public or private methods up the
// class hierarchy), and keeps the scene's root objects. Also the coroutine types (Coroutine, YieldInstruction,
// WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction, WaitWhile, WaitUntil)
// and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> s_Roots = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		internal static readonly List<Camera> s_Cameras = new List<Camera>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<Object> s_DestroyQueue = new List<Object>();
		private static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static GameObject s_Hover, s_MouseDownOn;

		private class InvokeCall { public MonoBehaviour target; public string method; public float time; }

		// --- the frame -------------------------------------------------------------------------------------

		public static void RunFrame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			FlushDestroyed();
			RunStarts();
			while (Time.NextFixedStep())
			{
				ForEachBehaviour("FixedUpdate");
				FlushDestroyed();
			}
			Time.EndFixedSteps();
			SendMouseEvents();
			FlushDestroyed();
			ForEachBehaviour("Update");
			FlushDestroyed();
			ResumeCoroutines(false);
			RunInvokes();
			FlushDestroyed();
			ForEachBehaviour("LateUpdate");
			FlushDestroyed();
			// As Unity's: OnGUI gets a Layout event first, then the frame's event.
			Event e = Event.current;
			GUILayoutUtility.BeginPass(new Event { type = EventType.Layout, mousePosition = e.mousePosition });
			ForEachBehaviour("OnGUI");
			GUILayoutUtility.BeginPass(e);
			ForEachBehaviour("OnGUI");
			FlushDestroyed();
			ResumeCoroutines(true);
			FlushDestroyed();
			Input.EndFrame();
		}

		// Destroys every object and resets Time, Input, Screen, Cursor and Application, for a fresh start.
		public static void Reset()
		{
			GameObject[] roots = s_Roots.ToArray();
			Object[] queued = s_DestroyQueue.ToArray();
			s_Roots.Clear(); s_Behaviours.Clear(); s_Colliders.Clear(); s_Cameras.Clear();
			s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
			foreach (GameObject go in roots) MarkDestroyed(go);
			foreach (Object o in queued) o.m_Destroyed = true;
			s_Hover = s_MouseDownOn = null;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Cursor.visible = true;
			Application.Reset();
		}

		internal static void AddRoot(GameObject go) { s_Roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
		internal static GameObject[] Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_Roots) if (!go.m_Destroyed && go.m_InWorld) list.Add(go);
			return list.ToArray();
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
			if (c is Collider2D col) s_Colliders.Add(col);
			if (c is Camera cam) s_Cameras.Add(cam);
		}

		private static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
					mb.m_Started = true;
					any = true;
					Send(mb, "Start");
				}
				FlushDestroyed();
				if (!any) break;
			}
		}

		private static void ForEachBehaviour(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || FindMethod(mb.GetType(), message) == null) continue;
				if (mb.m_GameObject.activeInHierarchy) Send(mb, message);
			}
		}

		// --- messages --------------------------------------------------------------------------------------

		// A method of that name without parameters, public or private, declared on the type or a base class.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			lock (s_Methods)
			{
				if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo>();
				if (byName.TryGetValue(name, out MethodInfo cached)) return cached;
				MethodInfo found = null;
				for (Type t = type; t != null && found == null && t != typeof(object); t = t.BaseType)
					found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (found != null && found.IsAbstract) found = null;
				byName[name] = found;
				return found;
			}
		}

		// Sends a message; one returning IEnumerator runs as a coroutine. Exceptions are logged, not thrown.
		internal static void Send(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return;
			try
			{
				object result = m.Invoke(mb, null);
				// Any message that returns IEnumerator is started as a coroutine here, Update
				// included; Unity does that only for some messages, such as Start, and reports an
				// error for Update and similar per-frame ones.
				if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void AwakeAndEnable(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		// The object has become active in the hierarchy: Awake (first time) and OnEnable through the active branch,
		// each object's children before its own components (Unity queues the branch so as it activates it).
		internal static void Activate(GameObject go)
		{
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.m_GameObject);
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				AwakeAndEnable(c);
			}
		}

		// The object has become inactive: OnDisable down the branch that was active, and its coroutines end.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				StopCoroutines(mb);
				if (mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed) Send(mb, "OnDisable");
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.m_InWorld || !mb.m_GameObject.activeInHierarchy) return;
			Send(mb, mb.m_Enabled ? "OnEnable" : "OnDisable");
		}

		// --- destroying ------------------------------------------------------------------------------------

		internal static void QueueDestroy(Object o)
		{
			if (!o.m_Destroyed && !s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o);
		}

		private static void FlushDestroyed()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object o = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			if (o is GameObject go)
			{
				if (go.m_InWorld && go.activeInHierarchy) Deactivate(go);
				SendDestroy(go);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				else s_Roots.Remove(go);
				MarkDestroyed(go);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy) Send(mb, "OnDisable");
					if (mb.m_Awoken) Send(mb, "OnDestroy");
				}
				c.m_GameObject.m_Components.Remove(c);
				Unregister(c);
				c.m_Destroyed = true;
			}
			else o.m_Destroyed = true;
		}

		private static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && mb.m_Awoken) Send(mb, "OnDestroy");
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendDestroy(child.m_GameObject);
		}

		private static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				Unregister(c);
				c.m_Destroyed = true;
				if (c is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
		}

		private static void Unregister(Component c)
		{
			if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); s_Invokes.RemoveAll(i => i.target == mb); }
			if (c is Collider2D col) s_Colliders.Remove(col);
			if (c is Camera cam) s_Cameras.Remove(cam);
		}

		// --- coroutines ------------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			s_Coroutines.RemoveAll(c => { if (c.m_Owner == owner) { c.m_Done = true; return true; } return false; });
		}

		// Runs the coroutine to its next yield. A yielded IEnumerator (also CustomYieldInstruction) runs nested
		// at once; the caller goes on when it ends.
		private static void Step(Coroutine c)
		{
			c.m_Wait = null;
			c.m_StepFrame = Time.frameCount;
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = y;
				if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
				if (y is WaitForSecondsRealtime wr) c.m_ResumeAt = Time.realtimeSinceStartup + wr.m_Seconds;
				return;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); continue; }
				object w = c.m_Wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || c.m_StepFrame >= Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.m_ResumeAt;
				else if (w is WaitForSecondsRealtime) ready = Time.realtimeSinceStartup >= c.m_ResumeAt;
				else if (w is Coroutine other) ready = other.m_Done;
				else ready = true;
				if (ready) Step(c);
			}
		}

		// --- Invoke ----------------------------------------------------------------------------------------

		internal static void Invoke(MonoBehaviour target, string method, float time)
		{
			s_Invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}

		private static void RunInvokes()
		{
			foreach (InvokeCall call in s_Invokes.ToArray())
			{
				if (Time.time < call.time || !s_Invokes.Remove(call)) continue;
				if (!call.target.m_Destroyed && call.target.m_GameObject.activeInHierarchy) Send(call.target, call.method);
			}
		}

		// --- mouse -----------------------------------------------------------------------------------------

		// OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton go to every MonoBehaviour of the GameObject whose
		// enabled Collider2D lies under the pointer, the nearest to the camera (smallest z; among equal z the
		// latest created).
		private static void SendMouseEvents()
		{
			// Only enabled Collider2D components under Camera.main are tested here; in Unity,
			// OnMouse messages also come from 3D colliders.
			Camera cam = Camera.main;
			GameObject hit = null;
			if (cam != null)
			{
				Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
				Vector2 point = new Vector2(p.x, p.y);
				float bestZ = float.MaxValue;
				foreach (Collider2D col in s_Colliders)
				{
					if (col.m_Destroyed || !col.m_Enabled || !col.m_GameObject.activeInHierarchy || !col.OverlapPoint(point)) continue;
					float z = col.transform.position.z;
					if (z <= bestZ) { bestZ = z; hit = col.m_GameObject; }
				}
			}
			if (s_Hover != null && (s_Hover.m_Destroyed || !s_Hover.activeInHierarchy)) s_Hover = null;
			if (hit != s_Hover)
			{
				if (s_Hover != null) SendToObject(s_Hover, "OnMouseExit");
				if (hit != null) SendToObject(hit, "OnMouseEnter");
				s_Hover = hit;
			}
			if (hit != null) SendToObject(hit, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && hit != null)
			{
				s_MouseDownOn = hit;
				SendToObject(hit, "OnMouseDown");
			}
			if (s_MouseDownOn != null && (s_MouseDownOn.m_Destroyed || !s_MouseDownOn.activeInHierarchy)) s_MouseDownOn = null;
			if (s_MouseDownOn != null && Input.GetMouseButton(0)) SendToObject(s_MouseDownOn, "OnMouseDrag");
			if (s_MouseDownOn != null && Input.GetMouseButtonUp(0))
			{
				GameObject down = s_MouseDownOn;
				s_MouseDownOn = null;
				SendToObject(down, "OnMouseUp");
				if (down == hit) SendToObject(down, "OnMouseUpAsButton");
			}
		}

		private static void SendToObject(GameObject go, string message)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) Send(mb, message);
		}
	}

	public class YieldInstruction { }

	// The handle of a running coroutine; yielding it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_StepFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>
	/// Unity's WaitForSecondsRealtime derives from CustomYieldInstruction; here it is a plain
	/// YieldInstruction that ResumeCoroutines checks against realtimeSinceStartup, so it can't be
	/// iterated as an IEnumerator.
	/// </summary>
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSecondsRealtime(float time) { m_Seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A wait that lasts while keepWaiting is true, checked once per frame.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	// Frame time, advanced by Engine.RunFrame: scaled by timeScale, and fixed steps of fixedDeltaTime (during
	// FixedUpdate, deltaTime and time are the fixed step's).
	public static class Time
	{
		private static float s_DeltaTime, s_Time, s_UnscaledDeltaTime, s_UnscaledTime, s_FixedTime;
		private static bool s_InFixedStep;
		private static int s_FrameCount;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
		public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
		/// <summary>
		/// Unity reads the real clock for this; here it is only the sum of the unscaled dt values
		/// given to RunFrame, so it stands still between frames and ignores how long a frame really
		/// took.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame(float dt)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			s_UnscaledTime += dt;
			// Unity caps deltaTime at Time.maximumDeltaTime (a third of a second by default); here
			// dt is taken whole, so a 1-second frame at the default fixedDeltaTime of 0.02 runs
			// about 50 FixedUpdate steps instead of being cut short.
			s_DeltaTime = dt * timeScale;
			s_Time += s_DeltaTime;
		}

		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time) return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() { s_InFixedStep = false; }

		internal static void Reset()
		{
			s_DeltaTime = s_Time = s_UnscaledDeltaTime = s_UnscaledTime = s_FixedTime = 0f;
			s_InFixedStep = false;
			s_FrameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
