// Stand-in for the Unity player loop: it keeps the scene's objects, sends the messages Unity sends
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs Invoke and coroutines on
// scaled time, moves 2D bodies, destroys objects at the end of the frame, and loads scenes by name.
// A host (the Play program or a test) calls Player.Frame to run one frame and sets the player's press.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Player
	{
		class Invocation { public MonoBehaviour target; public string method; public float due; }
		class Delayed { public Object obj; public float due; }

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<Delayed> s_delayed = new List<Delayed>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static string s_pendingScene;
		static bool s_inFrame;

		/// <summary>The player's press (the mouse or one touch) held or not, as Input reports it; set by the host.</summary>
		public static bool Pressed;

		/// <summary>Every line logged through Debug, for a host or a test to read.</summary>
		public static readonly List<string> Log = new List<string>();

		public static void RegisterScene(string sceneName, Action build) { s_scenes[sceneName] = build; }

		public static IEnumerable<GameObject> SceneObjects() { return s_objects.ToArray(); }

		internal static void Register(GameObject go) { if (!go.m_isAsset) s_objects.Add(go); }

		/// <summary>Removes by reference: Unity's Equals takes two destroyed objects for equal.</summary>
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		internal static void LoadScene(string sceneName)
		{
			if (s_inFrame) { s_pendingScene = sceneName; return; }
			DoLoadScene(sceneName);
		}

		static void DoLoadScene(string sceneName)
		{
			Clear();
			Action build;
			if (!s_scenes.TryGetValue(sceneName, out build)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
			build();
		}

		/// <summary>Destroys every scene object at once (for a host or test starting over).</summary>
		public static void Clear()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && ReferenceEquals(go.transform.m_parent, null)) DestroyNow(go);
			s_objects.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_delayed.Clear();
			s_pendingScene = null;
			Pressed = false;
		}

		/// <summary>Runs one frame of the given length in real seconds.</summary>
		public static void Frame(float seconds = 1f / 60f)
		{
			Time.Advance(seconds);
			s_inFrame = true;
			try
			{
				Physics();
				foreach (Behaviour b in Behaviours())
					if (!b.m_started && b.m_awoken && b.isActiveAndEnabled) { b.m_started = true; Send(b, "Start"); }
				foreach (Behaviour b in Behaviours())
					if (b.m_started && b.isActiveAndEnabled) Send(b, "Update");
				RunInvokes();
				RunCoroutines();
				foreach (Behaviour b in Behaviours())
					if (b.m_started && b.isActiveAndEnabled) Send(b, "LateUpdate");
				foreach (Delayed d in s_delayed.ToArray())
					if (d.due <= Time.time) { s_delayed.Remove(d); s_destroyQueue.Add(d.obj); }
				while (s_destroyQueue.Count > 0)
				{
					Object o = s_destroyQueue[0];
					s_destroyQueue.RemoveAt(0);
					if (!o.m_destroyed) DestroyNow(o);
				}
			}
			finally { s_inFrame = false; }
			if (s_pendingScene != null) { string n = s_pendingScene; s_pendingScene = null; DoLoadScene(n); }
		}

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject go in s_objects.ToArray())
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		/// <summary>Moves each body by its velocity, after gravity for one not kinematic. Such a body, falling
		/// with its box collider on, stops on the top of a box beneath it (one without a body) that its
		/// box reaches: a top between the box's bottom after the move and its centre before it.</summary>
		static void Physics()
		{
			var bodies = new List<Rigidbody2D>();
			var ground = new List<BoxCollider2D>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
				if (rb != null) bodies.Add(rb);
				else if (go.GetComponent<BoxCollider2D>() is BoxCollider2D box && box.enabled) ground.Add(box);
			}
			foreach (Rigidbody2D rb in bodies)
			{
				BoxCollider2D box = rb.isKinematic ? null : rb.GetComponent<BoxCollider2D>();
				if (!rb.isKinematic) rb.velocity.y -= 9.81f * Time.deltaTime;
				float centre = box != null ? (box.min.y + box.max.y) / 2f : 0f;
				rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
				if (box == null || !box.enabled || rb.velocity.y >= 0f) continue;
				foreach (BoxCollider2D g in ground)
				{
					float top = g.max.y;
					if (top < box.min.y || top > centre || g.max.x < box.min.x || g.min.x > box.max.x) continue;
					rb.transform.position += Vector3.up * (top - box.min.y);
					rb.velocity.y = 0f;
					break;
				}
			}
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string methodName, int args)
		{
			MethodInfo found;
			if (s_methods.TryGetValue((type, methodName + args), out found)) return found;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && m.GetParameters().Length == args) { found = m; break; }
				if (found != null) break;
			}
			s_methods[(type, methodName + args)] = found;
			return found;
		}

		/// <summary>Calls a method by name (public or private) as Unity's messages do; an exception is logged.</summary>
		internal static object CallMethod(MonoBehaviour target, string methodName, object arg, bool withArg)
		{
			MethodInfo m = withArg || arg != null ? FindMethod(target.GetType(), methodName, 1) : null;
			object[] args = m != null ? new[] { arg } : null;
			if (m == null) m = FindMethod(target.GetType(), methodName, 0);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		static void Send(Behaviour b, string message)
		{
			if (b is MonoBehaviour mb && !b.m_destroyed) CallMethod(mb, message, null, false);
		}

		/// <summary>Awake once, then OnEnable when enabled: for a component whose object is active.</summary>
		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.m_destroyed) return;
			if (!b.m_awoken) { b.m_awoken = true; Send(b, "Awake"); }
			if (b.m_Enabled && !b.m_onEnabled && b.gameObject.activeInHierarchy) { b.m_onEnabled = true; Send(b, "OnEnable"); }
		}

		static void Disable(Behaviour b)
		{
			if (!b.m_onEnabled) return;
			b.m_onEnabled = false;
			Send(b, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject.activeInHierarchy || !b.m_awoken) return;
			if (b.m_Enabled) Awaken(b); else Disable(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is Behaviour b)) continue;
				if (nowActive) Awaken(b);
				else { Disable(b); StopCoroutines(b as MonoBehaviour); }
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) ActiveChanged(child.gameObject, nowActive);
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
			if (obj is GameObject g && g.m_isAsset) return;
			if (delay > 0f) s_delayed.Add(new Delayed { obj = obj, due = Time.time + delay });
			else if (s_destroyQueue.FindIndex(x => ReferenceEquals(x, obj)) < 0) s_destroyQueue.Add(obj);
		}

		static void DestroyNow(Object o)
		{
			if (o is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) DestroyComponent(c, active);
				Transform p = go.transform.m_parent;
				if (!ReferenceEquals(p, null)) RemoveRef(p.m_children, go.transform);
				go.m_destroyed = true;
				RemoveRef(s_objects, go);
			}
			else if (o is Component c && !(c is Transform)) DestroyComponent(c, c.gameObject.activeInHierarchy);
			else o.m_destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is Behaviour b)
			{
				if (active) Disable(b);
				if (b.m_awoken) Send(b, "OnDestroy");
				if (b is MonoBehaviour mb) { CancelInvoke(mb, null); StopCoroutines(mb); }
			}
			c.m_destroyed = true;
			if (!(c is Transform)) RemoveRef(c.gameObject.m_components, c);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			s_invokes.Add(new Invocation { target = target, method = method, due = Time.time + Math.Max(0f, delay) });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.target.m_destroyed) { s_invokes.Remove(i); continue; }
				if (i.due > Time.time || !s_invokes.Contains(i)) continue;
				s_invokes.Remove(i);
				CallMethod(i.target, i.method, null, false);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			if (routine == null || !owner.gameObject.activeInHierarchy) { co.done = true; return co; }
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null) return;
			foreach (Coroutine co in s_coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner)) { co.done = true; s_coroutines.Remove(co); }
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { co.done = true; s_coroutines.Remove(co); return; }
			co.waitFor = co.routine.Current;
			co.resumeAt = co.waitFor is WaitForSeconds w ? Time.time + w.m_seconds : 0f;
			co.frame = Time.frameCount;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.done || !s_coroutines.Contains(co)) continue;
				if (co.owner.m_destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; s_coroutines.Remove(co); continue; }
				if (co.frame == Time.frameCount) continue;
				if (co.waitFor is WaitForSeconds && Time.time < co.resumeAt) continue;
				if (co.waitFor is Coroutine inner && !inner.done) continue;
				if (co.waitFor is AsyncOperation op && !op.isDone) continue;
				Step(co);
			}
		}
	}
}
