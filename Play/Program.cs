// The Play host does the engine's part: it registers and loads the Main scene, then reads commands
// from standard input, one a line, and prints what the screen shows after each:
//   frames N                  run N frames of 1/60 s
//   tap NAME METHOD [ARG ...] call a public METHOD that the game's own classes (src/) declare on the
//                             components of the active object NAME, as a button's On Click would, or a
//                             component's get_ getter to read a value (get_position)
//   hold N                    press (the mouse or one touch) for N frames, then let go (one more frame)
//   show                      print the frame rate and volumes, and the tree of active objects with
//                             the text each Text shows
//   quit                      stop (so does the end of input)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
	static void Main()
	{
		Player.RegisterScene("Main", () => new GameObject("Main").AddComponent<global::Main>());
		SceneManager.LoadScene("Main");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "quit": return;
				case "frames":
					int n = words.Length > 1 ? int.Parse(words[1]) : 1;
					for (int i = 0; i < n; i++) Player.Frame(1f / 60f);
					PrintScreen();
					break;
				case "hold":
					Player.Pressed = true;
					for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--) Player.Frame(1f / 60f);
					Player.Pressed = false;
					Player.Frame(1f / 60f);
					PrintScreen();
					break;
				case "tap":
					Console.WriteLine(Tap(words.Skip(1).ToArray()));
					PrintScreen();
					break;
				case "show":
					AudioSource music = GameObject.Find("Global").GetComponent<AudioSource>();
					Console.WriteLine("frame rate " + Application.targetFrameRate + ", sound volume " + AudioListener.volume + ", music volume " + music.volume);
					foreach (GameObject go in Player.SceneObjects())
						if (go.activeInHierarchy && go.transform.parent == null) PrintTree(go.transform, "");
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		}
	}

	/// <summary>The active screens (the UIs and other canvases) with the texts they show.</summary>
	static void PrintScreen()
	{
		Console.WriteLine("  frame " + Time.frameCount + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
		foreach (GameObject go in Player.SceneObjects())
		{
			Transform p = go.transform.parent;
			bool screen = p == null ? go.GetComponent<Canvas>() != null : p.name == "UIManager" && p.parent == null;
			if (!screen || !go.activeInHierarchy) continue;
			var texts = go.GetComponentsInChildren<Text>().Where(t => t.text.Trim().Length > 0).Select(t => t.name + "=\"" + t.text.Trim().Replace("\n", "\\n") + "\"");
			Console.WriteLine("  [" + go.name + "] " + string.Join(" ", texts));
		}
	}

	static void PrintTree(Transform t, string indent)
	{
		Text text = t.GetComponent<Text>();
		string comps = string.Join(",", t.gameObject.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name));
		Console.WriteLine(indent + t.name + (comps.Length > 0 ? " (" + comps + ")" : "") + (text != null ? " \"" + text.text.Replace("\n", "\\n") + "\"" : ""));
		foreach (Transform c in t)
			if (c.gameObject.activeSelf) PrintTree(c, indent + "  ");
	}

	static GameObject FindActive(string name)
	{
		GameObject[] all = Player.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
		return all.FirstOrDefault(g => g.name == name) ?? all.FirstOrDefault(g => g.name == name + "(Clone)")
			?? all.FirstOrDefault(g => g.GetComponents<Component>().Any(c => c.GetType().Name == name));
	}

	static string Tap(string[] words)
	{
		if (words.Length < 2) return "usage: tap NAME METHOD [ARG ...]";
		GameObject go = FindActive(words[0]);
		if (go == null) return "no active object " + words[0];
		string[] args = words.Skip(2).ToArray();
		const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
		foreach (Component c in go.GetComponents<Component>())
		{
			for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(pub | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					bool tappable = m.IsSpecialName ? m.Name.StartsWith("get_") : t.Assembly == typeof(global::Main).Assembly;
					if (!tappable || m.Name != words[1] || args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
					object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
					return Call(c, m.Name, () => m.Invoke(c, values));
				}
			}
		}
		return "no method " + words[1] + " on " + go.name;
	}

	static string Call(Component c, string what, Func<object> call)
	{
		try
		{
			object r = call();
			return "called " + c.GetType().Name + "." + what + (r != null ? " -> " + r : "");
		}
		catch (TargetInvocationException e) { return "exception in " + what + ": " + e.InnerException; }
	}

	static object Convert(string arg, Type type)
	{
		if (type == typeof(string)) return arg;
		if (type.IsEnum) return Enum.Parse(type, arg, true);
		if (type == typeof(Vector2) || type == typeof(Vector3))
		{
			float[] v = arg.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f }).ToArray();
			return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
		}
		if (typeof(Object).IsAssignableFrom(type))
		{
			GameObject go = FindActive(arg);
			if (go == null || type == typeof(GameObject)) return go;
			return go.GetComponent(type);
		}
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}
}
