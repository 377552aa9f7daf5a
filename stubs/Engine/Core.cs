// Stand-in for the rest of the Unity engine API the scripts call: time, screen, logging, saved
// prefs, resources, scenes, camera, audio, animation, particles, renderers, colliders, 2D bodies,
// the player's press, yield instructions and the inspector attributes. Plain C#; nothing is drawn or
// heard.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public static class Time
	{
		static float s_timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * s_timeScale;
			time += deltaTime;
			unscaledTime += seconds;
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
		/// <summary>Nothing is drawn, so the resolution does not matter.</summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}

	public static class Debug
	{
		/// <summary>Every line goes to Player.Log; errors and exceptions also to standard error.</summary>
		static void Write(string kind, object message)
		{
			string line = kind + message;
			Player.Log.Add(line);
			if (kind != "") Console.Error.WriteLine(line);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message + " (" + (context ? context.name : "null") + ")"); }
		internal static void LogException(Exception e) { Write("Exception: ", e); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { object v; return s_values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return s_values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return s_values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void SetString(string key, string value) { s_values[key] = value; }
		public static void DeleteKey(string key) { s_values.Remove(key); }
		public static void DeleteAll() { s_values.Clear(); }
		/// <summary>Prefs live in memory for the life of the process.</summary>
		public static void Save() { }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Prefabs.Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return Prefabs.Load(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return Prefabs.Load(path, typeof(T)) as T; }
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(path); }
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Sprite : Object { }

	/// <summary>A placeholder clip lasts one second.</summary>
	public class AudioClip : Object
	{
		internal float length { get { return 1f; } }
	}

	public sealed class WaitForSeconds
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal object waitFor;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public class AsyncOperation
	{
		internal int m_frame = Time.frameCount;
		/// <summary>Done from the frame after the request.</summary>
		public bool isDone { get { return Time.frameCount > m_frame; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly string m_path;
		internal ResourceRequest(string path) { m_path = path; }
		public Object asset { get { return isDone ? Resources.Load(m_path) : null; } }
	}

	public class TouchScreenKeyboard { }

	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_OrthographicSize = 5f;
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Player.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Loop;
		[SerializeField] float m_Pitch = 1f, m_Volume = 1f;
		bool m_playing;
		float m_playedUntil, m_pausedAt = -1f;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = value; } }
		public int priority = 128;
		public bool ignoreListenerVolume;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		/// <summary>Playing from Play() until Stop() or Pause(), or until a clip that does not loop
		/// has played its length (real time; the time paused does not count).</summary>
		public bool isPlaying
		{
			get { return m_playing && m_pausedAt < 0f && m_Clip != null && (m_Loop || Time.unscaledTime < m_playedUntil); }
		}

		public void Play()
		{
			m_playing = true;
			m_pausedAt = -1f;
			m_playedUntil = Time.unscaledTime + (m_Clip != null ? m_Clip.length : 0f);
		}

		public void Stop() { m_playing = false; m_pausedAt = -1f; }
		public void Pause() { if (m_pausedAt < 0f) m_pausedAt = Time.unscaledTime; }

		public void UnPause()
		{
			if (m_pausedAt < 0f) return;
			m_playedUntil += Time.unscaledTime - m_pausedAt;
			m_pausedAt = -1f;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		public bool IsName(string name) { return m_name == name; }
	}

	/// <summary>Remembers the state that Play or SetTrigger last asked for.</summary>
	public class Animator : Behaviour
	{
		string m_state = "";
		public float speed = 1f;
		public void Play(string stateName) { m_state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime = 0f) { m_state = stateName; }
		public void Play(int stateNameHash) { m_state = "#" + stateNameHash; }
		public void SetTrigger(string name) { m_state = name; }
		public void Rebind() { m_state = ""; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 1f;
		public float duration { get { return m_Duration; } set { m_Duration = value; } }
		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
	}

	public class Renderer : Behaviour
	{
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Collider : Behaviour { }
	public class BoxCollider : Collider { }
	public class Collider2D : Behaviour { }

	/// <summary>A box of m_Size around m_Offset from its object, scaled with it (Unity's defaults: 1 by 1, no offset).</summary>
	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1f, 1f);
		[SerializeField] Vector2 m_Offset;
		internal Vector2 min { get { return Corner(-0.5f); } }
		internal Vector2 max { get { return Corner(0.5f); } }

		Vector2 Corner(float side)
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			return new Vector2(p.x + (m_Offset.x + m_Size.x * side) * Math.Abs(s.x), p.y + (m_Offset.y + m_Size.y * side) * Math.Abs(s.y));
		}
	}

	/// <summary>The player's press, set by the host (StandIn.Player.Pressed): the mouse's left button, or one touch, which Unity reports as button 0.</summary>
	public static class Input
	{
		public static bool GetMouseButton(int button) { return button == 0 && Player.Pressed; }
	}

	public enum ForceMode2D { Force }
	public enum RigidbodyInterpolation2D { None, Interpolate }

	/// <summary>Its velocity moves the object each frame (scaled time). Unless kinematic, gravity (the
	/// engine's default, 9.81 down) pulls it, and falling it stops on the top of a collider beneath it
	/// (StandIn.Player.Physics); no other collisions.</summary>
	public sealed class Rigidbody2D : Component
	{
		[SerializeField] float m_Mass = 1f;
		public Vector2 velocity;
		public bool isKinematic;
		public RigidbodyInterpolation2D interpolation;
		public float mass { get { return m_Mass; } set { m_Mass = value; } }

		/// <summary>A force acts for one 0.02 s physics step.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force / m_Mass * 0.02f;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame: every scene object is destroyed and the scene is built again.</summary>
		public static void LoadScene(string sceneName) { Player.LoadScene(sceneName); }
	}
}
