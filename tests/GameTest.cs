using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a clean slate (no scene, no saved game, the game's statics as at start)
/// and boots the game through Main, as the Play host does.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Player.Clear();
		Player.Log.Clear();
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1f;
		AudioListener.pause = false;
		AppStore.TestPays = false;
		foreach (var pair in InitialStatics()) pair.Key.SetValue(null, pair.Value);
		Player.RegisterScene("Main", () => new GameObject("Main").AddComponent<Main>());
	}

	static Dictionary<FieldInfo, object> s_initial;

	/// <summary>The game's static fields as their initializers left them (with the singletons' instances).</summary>
	static Dictionary<FieldInfo, object> InitialStatics()
	{
		if (s_initial != null) return s_initial;
		var types = new List<Type> { typeof(Singleton<ADManager>) };
		foreach (Type t in typeof(Main).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			types.Add(t);
			if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(t))
				types.Add(typeof(Singleton<>).MakeGenericType(t));
			else if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
				types.Add(typeof(SingletonBehaviour<>).MakeGenericType(t));
		}
		s_initial = new Dictionary<FieldInfo, object>();
		foreach (Type t in types)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) s_initial[f] = f.GetValue(null);
		}
		return s_initial;
	}

	/// <summary>Marks the comic seen in the saved game.</summary>
	protected static void PastComic()
	{
		PlayerPrefs.SetInt("TutorialManager." + TutorialManager.eEventSequence.COMIC_STRIP, 1);
	}

	/// <summary>An old player: the first minion made and the tutorial's first rooms passed (Boot sees the comic).</summary>
	protected static void FinishTutorial()
	{
		PlayerPrefs.SetInt("TutorialManager." + TutorialManager.eEventSequence.MAKE_A_MINION, 1);
		foreach (RoomManager.RoomInfo room in Singleton<RoomManager>.Instance().GetRoomList()) room.IsPassed = true;
	}

	/// <summary>Loads the Main scene; past the comic, runs frames until the main room's HUD shows.</summary>
	protected static void Boot(bool pastComic = true)
	{
		if (pastComic) PastComic();
		SceneManager.LoadScene("Main");
		if (pastComic) Assert.True(RunUntil(() => Find<UIIntroScreen>() == null && Find<UIMain>() != null), "the main room did not show" + Errors());
	}

	/// <summary>A new player: the comic shows first; three taps go through it to the main room.</summary>
	protected static void BootNewPlayer()
	{
		Boot(false);
		Frames(120);
		UIComic comic = Find<UIComic>();
		Assert.NotNull(comic);
		Assert.Null(Find<UIMain>());
		comic.OnClickNext();
		comic.OnClickNext();
		comic.OnClickNext();
		Assert.True(RunUntil(() => Find<UIIntroScreen>() == null && Find<UIMain>() != null), Errors());
	}

	/// <summary>The errors logged so far, for a failing assertion's message.</summary>
	protected static string Errors()
	{
		return string.Concat(Player.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).Take(3).Select(l => "\n" + l));
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Player.Frame(1f / 60f);
	}

	protected static bool RunUntil(Func<bool> done, int maxFrames = 1200)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Player.Frame(1f / 60f);
		return done();
	}

	/// <summary>The first active component of that type in the scene, or null.</summary>
	protected static T Find<T>() where T : Component
	{
		return Player.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	/// <summary>Whether the child at that path shows.</summary>
	protected static bool Shows(Component root, string path)
	{
		Transform t = root.transform.Find(path);
		return t != null && t.gameObject.activeInHierarchy;
	}

	protected static GameObject FindObject(string name)
	{
		return Player.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
	}

	protected static GameController Game { get { return SingletonBehaviour<GameController>.Instance(); } }

	/// <summary>Presses Play in the main room and runs frames until the run has started.</summary>
	protected static void StartRun()
	{
		Find<UIMain>().BtnPlay();
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.PLAYING, 120), "the run did not start");
	}
}
