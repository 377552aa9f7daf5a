/*
 * Checks startup: a new player passes the comic into the main room with the starting coins and
 * keys, and the intro screen stays until both the room and the character loading subjects have
 * notified. StartWatchingLoads subscribes to those two subjects and records their notifications in
 * static flags, which the tests poll between frames.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerSeesTheComicThenTheMainRoom()
	{
		BootNewPlayer();
		Assert.Null(Find<UIComic>());
		Transform hud = Find<UIInfo>().transform;
		Assert.Equal("100", hud.Find("MRHUD/CoinInfo/Count").GetComponent<Text>().text);
		Assert.Equal("0", hud.Find("MRHUD/KeyInfo/Count").GetComponent<Text>().text);
		// The comic step counts as finished once the new player reaches the main room.
		Assert.True(SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP));
		Assert.Equal(GameController.eGameState.INIT, Game.GetCurrentGameState());
	}

	/// <summary>
	/// Static so the subscribed lambdas can set them; they outlive a single test.
	/// </summary>
	static bool s_roomsLoaded, s_charactersLoaded;

	/// <summary>Loads the Main scene past the comic and notes when the rooms and the characters report loaded.</summary>
	static void StartWatchingLoads()
	{
		// Reset first, since the flags keep their values from earlier tests.
		s_roomsLoaded = s_charactersLoaded = false;
		PastComic();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
		SubjectManager subjects = SingletonBehaviour<SubjectManager>.Instance();
		// LoadScene completes on the next frame, so these subscriptions are in place before the
		// scene finishes loading.
		subjects.GetSubject<LoadingCompletedSubject>().OnNotify += () => s_roomsLoaded = true;
		subjects.GetSubject<SubjectLoadingCharacter>().OnNotify += () => s_charactersLoaded = true;
	}

	[Fact]
	public void IntroShowsLoadingPercentAndClosesWhenRoomsAndCharactersHaveLoaded()
	{
		StartWatchingLoads();
		var percents = new System.Collections.Generic.List<string>();
		// Runs at most 300 frames, stopping early once the intro closes, and fails if the intro is
		// still there after both loads reported.
		for (int i = 0; i < 300 && Find<UIIntroScreen>() != null; i++)
		{
			Assert.False(s_roomsLoaded && s_charactersLoaded, "the intro stayed after both loads");
			UILoading loading = Find<UILoading>();
			// With no loading panel the text is empty and nothing is recorded.
			string text = loading ? loading.GetComponentInChildren<Text>().text : "";
			if (text.StartsWith("Loading...") && text.EndsWith("%")) percents.Add(text);
			Frames(1);
		}
		Assert.Null(Find<UIIntroScreen>());
		Assert.True(s_roomsLoaded && s_charactersLoaded);
		Assert.Contains("Loading...13%", percents);
		Assert.NotNull(Find<UIMain>());
		Assert.Null(Find<UILoading>());
	}

	[Fact]
	public void IntroWaitsForTheCharactersWhenTheRoomsReportFirst()
	{
		StartWatchingLoads();
		Frames(1);
		Assert.False(s_charactersLoaded);
		// Reports the rooms as loaded by hand while the characters are not, so the intro must stay
		// open.
		SingletonBehaviour<SubjectManager>.Instance().GetSubject<LoadingCompletedSubject>().Notify();
		Frames(1);
		Assert.NotNull(Find<UIIntroScreen>());
		Assert.True(RunUntil(() => s_charactersLoaded, 60));
		Frames(1);
		Assert.Null(Find<UIIntroScreen>());
	}
}
