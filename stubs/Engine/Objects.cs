// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): plain C#, driven by StandIn.Player, not the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj, float t = 0f) { Player.Destroy(obj, t); }

		public static Object Instantiate(Object original) { return Prefabs.Instantiate(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The rotation is ignored in this stub. Unity gives the copy that rotation.
			return Prefabs.Instantiate(original, position);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Prefabs.Instantiate(original, null); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		/// <summary>
		/// Any string is taken as a tag here. Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			m_isAsset = Prefabs.BuildingAsset;
			var t = new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			Player.Register(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_isAsset || m_destroyed || !m_activeSelf) return false;
				Transform p = transform.m_parent;
				return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) Player.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform))
			{
				if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
				return transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (activeInHierarchy) Player.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset) return;
			if (!includeInactive && go.m_isAsset && !go.m_activeSelf) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && c is T t) list.Add(t);
			foreach (Transform child in go.transform.m_children)
				Collect(child.gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) Player.CallMethod(mb, methodName, value, false);
		}

		/// <summary>The first active scene object with that name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.SceneObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		[SerializeField] internal Vector3 m_LocalPosition;
		[SerializeField] internal Vector3 m_LocalScale = Vector3.one;
		[SerializeField] internal Vector3 m_LocalEuler;

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		/// <summary>Keeps the world position and scale, as Unity's SetParent does.</summary>
		public void SetParent(Transform p)
		{
			if (ReferenceEquals(p, m_parent)) return;
			Vector3 pos = position, scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (!ReferenceEquals(m_parent, null)) Player.RemoveRef(m_parent.m_children, this);
			m_parent = p;
			if (!ReferenceEquals(p, null)) p.m_children.Add(this);
			position = pos;
			Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
			m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			if (was != gameObject.activeInHierarchy) Player.ActiveChanged(gameObject, !was);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void ReplaceWith(Transform t)
		{
			t.m_gameObject = m_gameObject;
			t.m_parent = m_parent;
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalScale = m_LocalScale;
			t.m_LocalEuler = m_LocalEuler;
			if (!ReferenceEquals(m_parent, null)) m_parent.m_children[m_parent.m_children.FindIndex(x => ReferenceEquals(x, this))] = t;
			foreach (Transform c in m_children) { c.m_parent = t; t.m_children.Add(c); }
			m_gameObject.m_components[0] = t;
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		/// <summary>
		/// Here eulerAngles and rotation read and write the local angles. In Unity both are world
		/// rotations, and the parent's rotation is never applied in this stub.
		/// </summary>
		public Vector3 eulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }
		public Quaternion rotation { get { return Quaternion.Euler(m_LocalEuler); } set { m_LocalEuler = value.eulerAngles; } }
		public void Rotate(Vector3 axis, float angle) { m_LocalEuler += axis * angle; }

		public Vector3 lossyScale
		{
			get
			{
				if (ReferenceEquals(m_parent, null)) return m_LocalScale;
				Vector3 p = m_parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		/// <summary>
		/// The parent's position and scale are applied but not its rotation. Unity also turns the
		/// offset by the parent's rotation.
		/// </summary>
		public Vector3 position
		{
			get
			{
				if (ReferenceEquals(m_parent, null)) return m_LocalPosition;
				Vector3 s = m_parent.lossyScale, l = m_LocalPosition;
				return m_parent.position + new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
			}
			set
			{
				if (ReferenceEquals(m_parent, null)) { m_LocalPosition = value; return; }
				Vector3 s = m_parent.lossyScale, d = value - m_parent.position;
				m_LocalPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}

		/// <summary>A direct child by name, or a path of names "a/b".</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (!c.m_destroyed && c.gameObject.name == part) { next = c; break; }
				if (ReferenceEquals(next, null)) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }
	}

	public class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		/// <summary>
		/// Here anchoredPosition is just the local position. In Unity they differ unless the
		/// anchors' reference point sits at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// The width is sizeDelta's x. That matches Unity only when the anchors do not stretch;
		/// other fields of the rect stay zero.
		/// </summary>
		public Rect rect { get { return new Rect { width = m_SizeDelta.x }; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		internal bool m_awoken, m_onEnabled, m_started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Player.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && !m_destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Player.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Player.StopCoroutines(this); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return Player.StartCoroutine(this, (IEnumerator)Player.CallMethod(this, methodName, value, true));
		}
	}
}
