/*
 * Tests of the mission feature, run through a booted game: each test writes a saved game into
 * PlayerPrefs with SavedMissions, boots the Main scene, then plays frames, calls UI handlers or
 * fires MissionManager events, and checks the panels' children and texts by path. The saved list
 * gives each mission as id, count and claimed flag (1 for claimed), comma-separated. Progress is
 * read by slot index through MissionManager.GetCounter, and the cool-down through the Missions
 * instance's events. The saved game must be written before Boot so the booted scene shows it; some
 * tests reload Main to check what was saved.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
	/// <summary>A saved game past the tutorial with these missions ("id:count:claimed,...").</summary>
	static void SavedMissions(string missions, long cooldownSeconds = 0)
	{
		// Missions do not count during the tutorial (see CountingAndCompletion), so every saved
		// mission game starts past it.
		FinishTutorial();
		PlayerPrefs.SetString("MissionManager.Missions", missions);
		PlayerPrefs.SetInt("MissionManager.Next", 3);
		// The end is stored as UTC ticks in decimal text: 600 seconds adds 600 × 10,000,000 ticks
		// to now; zero or less writes no cool-down at all.
		if (cooldownSeconds > 0)
			PlayerPrefs.SetString("MissionManager.CooldownEnd", (DateTime.UtcNow.Ticks + cooldownSeconds * TimeSpan.TicksPerSecond).ToString());
	}

	/// <summary>
	/// A missing child or Text component throws here instead of failing an assertion.
	/// </summary>
	static string TextAt(Component root, string path)
	{
		return root.transform.Find(path).GetComponent<Text>().text;
	}

	static MissionManager Missions { get { return MissionManager.Instance; } }

	/// <summary>Enters rooms in a run until the first mission's count reaches n (the run goes on).</summary>
	static void RunUntilCount(int n)
	{
		// 3000 frames of 1/60 s is 50 seconds of game time; slot 0 holds mission 1 in every saved
		// list here, counted on room entries.
		Assert.True(RunUntil(() => MissionManager.GetCounter(0).Count >= n, 3000), "rooms entered: " + MissionManager.GetCounter(0).Count + Errors());
	}

	/// <summary>
	/// Kills the runner through the game's own death call, so the usual end-of-run flow follows.
	/// </summary>
	static void DieWithScore0()
	{
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
	}

	[Fact]
	public void StartScreenShowsEachMissionWithItsDotOrCheckMark()
	{
		// Mission 1 is at 3 of its 3 rooms and claimed, so bar 0 shows its check mark; mission 2
		// is at 0 of 1 and keeps its dot.
		SavedMissions("1:3:1,2:0:0,3:4:0");
		Boot();
		UIMissionInfoPanel panel = Find<UIMissionInfoPanel>();
		Assert.NotNull(panel);
		Assert.Equal("Enter 3 rooms", TextAt(panel, "MissionInfo/m_infoBars0/m_text"));
		Assert.Equal("Get 1 room from the room gacha", TextAt(panel, "MissionInfo/m_infoBars1/m_text"));
		Assert.True(Shows(panel, "MissionInfo/m_infoBars0/m_checkMark"));
		Assert.False(Shows(panel, "MissionInfo/m_infoBars0/m_dot"));
		Assert.True(Shows(panel, "MissionInfo/m_infoBars1/m_dot"));
		Assert.False(Shows(panel, "MissionInfo/m_infoBars1/m_checkMark"));
		// The all-complete view stays hidden while any mission is still open.
		Assert.False(Shows(panel, "MissionsAllComplete"));
	}

	[Fact]
	public void AfterAllCompleteTheStartScreenShowsTheCooldownAndTheAdButtonClearsIt()
	{
		// All three missions are claimed and a 600-second cool-down is saved, so the panel swaps
		// MissionInfo for MissionsAllComplete.
		SavedMissions("1:3:1,2:1:1,3:10:1", 600);
		Boot();
		UIMissionInfoPanel panel = Find<UIMissionInfoPanel>();
		Assert.True(Shows(panel, "MissionsAllComplete"));
		Assert.False(Shows(panel, "MissionInfo"));
		Assert.False(Shows(panel, "MissionInfo/m_infoBars0/m_checkMark"));
		// The frames let the panel write its timer; since a little time passes after saving the
		// end, the text reads 10:00 or just under.
		Frames(2);
		Assert.Matches("^(10:00|9:5[0-9])$", TextAt(panel, "MissionsAllComplete/BtnMissionCooldown/Time"));
		Assert.False(panel.transform.Find("MissionsAllComplete/BtnMissionCooldown").GetComponent<Button>().interactable);
		panel.OnBtnCDClick();	// no ad: the cool-down stays
		Frames(2);
		Assert.True(Missions.IsAllComplete);

		// With a video ad loaded, RefreshView is needed before the button reads as interactable.
		Singleton<ADManager>.Instance().TestLoadVideoAd();
		panel.RefreshView();
		Assert.True(panel.transform.Find("MissionsAllComplete/BtnMissionCooldown").GetComponent<Button>().interactable);
		panel.OnBtnCDClick();
		// Clearing the cool-down brings the next set, whose first mission asks for 20 rooms and
		// starts unclaimed with its dot.
		Assert.False(Missions.IsAllComplete);
		Assert.False(Shows(panel, "MissionsAllComplete"));
		Assert.Equal("Enter 20 rooms", TextAt(panel, "MissionInfo/m_infoBars0/m_text"));
		Assert.True(Shows(panel, "MissionInfo/m_infoBars0/m_dot"));
	}

	[Fact]
	public void TwoMissionsCompletedAtOnceShowTheirTipsOneAtATimeForOneAndAHalfSecondsEach()
	{
		// Mission 1 at 2 of 3 and mission 3 at 9 of 10 both complete on the same third room entry,
		// so two tips queue.
		SavedMissions("1:2:0,2:0:0,3:9:0");
		Boot();
		StartRun();
		RunUntilCount(3);
		float start = Time.time;
		MissionCompleteTopBar bar = Find<MissionCompleteTopBar>();
		Assert.Equal("Enter 3 rooms", TextAt(bar, "MissionTipText"));
		Assert.True(RunUntil(() => TextAt(bar, "MissionTipText") == "Enter 10 rooms", 300));
		// Each tip shows for 1.5 seconds; the range allows for frame steps of 1/60 s.
		Assert.InRange(Time.time - start, 1.45f, 1.6f);

		// hidden and shown again while a tip shows, the bar still plays the next one
		bar.gameObject.SetActive(false);
		bar.gameObject.SetActive(true);
		// The bar is switched off and on within one frame; the GetRoom event then completes
		// mission 2, and its tip must show without another frame.
		MissionManager.OnEvent(MissionEvent.GetRoom, 1);
		Assert.Equal("Get 1 room from the room gacha", TextAt(bar, "MissionTipText"));
	}

	[Fact]
	public void PauseShowsTheMissionsWithProgressAndResumeContinuesTheRun()
	{
		// Mission 1 completes on the third room; mission 3 counts the same entries, so the pause
		// list reads (1/10) for it and (0/1) for mission 2.
		SavedMissions("1:2:0,2:0:0,3:0:0");
		Boot();
		StartRun();
		RunUntilCount(3);
		// A looping clip on the camera's source lets the test see the pause silence it and the
		// resume play it again.
		AudioSource cameraSound = Camera.main.GetComponent<AudioSource>();
		cameraSound.clip = Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().clip;
		cameraSound.loop = true;
		cameraSound.Play();
		Find<UIInfo>().ClickBtnPauseInGameplay();
		UIPauseScreen pause = Find<UIPauseScreen>();
		Assert.False(cameraSound.isPlaying);
		Assert.Equal(GameController.eGameState.PAUSE, Game.GetCurrentGameState());
		Assert.True(Shows(pause, "PauseMissionInfo"));
		Assert.True(Shows(pause, "PauseMissionInfo/m_barList0/m_checkMark"));
		Assert.False(Shows(pause, "PauseMissionInfo/m_barList1/m_checkMark"));
		Assert.Contains("(0/1)", TextAt(pause, "PauseMissionInfo/m_barList1/m_text"));
		Assert.Contains("(1/10)", TextAt(pause, "PauseMissionInfo/m_barList2/m_text"));
		// An unchanged x over 30 frames shows the run is frozen while paused.
		float x = Game.GetCharacter().transform.position.x;
		Frames(30);
		Assert.Equal(x, Game.GetCharacter().transform.position.x);
		pause.ClickBtnResume();
		Frames(30);
		Assert.Null(Find<UIPauseScreen>());
		Assert.Equal(GameController.eGameState.PLAYING, Game.GetCurrentGameState());
		Assert.True(Game.GetCharacter().transform.position.x > x);
		Assert.True(cameraSound.isPlaying);
	}

	[Fact]
	public void HomeOnThePauseScreenShowsOnlyPastTheTutorialAndReturnsToTheMainRoom()
	{
		// in the tutorial, the device's pause in the main room opens the pause screen without Home
		Boot();
		// The message stands in for the engine's device pause; this first boot has no
		// FinishTutorial, so the player is still in the tutorial.
		Find<UIInfo>().gameObject.SendMessage("OnApplicationPause", true);
		Assert.False(Shows(Find<UIPauseScreen>(), "BtnHome"));

		// past it, Home a few frames after a room entry (its coroutine must not run on)
		FinishTutorial();
		Boot();
		StartRun();
		Room first = Game.GetActiveRoom();
		// Pausing three frames after a new room becomes active catches the room entry's coroutine
		// mid-way.
		Assert.True(RunUntil(() => Game.GetActiveRoom() != first, 1200), Errors());
		Frames(3);
		Find<UIInfo>().ClickBtnPauseInGameplay();
		UIPauseScreen pause = Find<UIPauseScreen>();
		Assert.True(Shows(pause, "BtnHome"));
		pause.ClickBtnBackInGameplay();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Game.GetCurrentGameState() == GameController.eGameState.INIT), Errors());
		Frames(30);
		// No error may be logged in the 30 frames after going home, which shows the entry's
		// coroutine stopped.
		Assert.Equal("", Errors());
		Assert.Null(Find<UIPauseScreen>());
	}

	[Fact]
	public void ARunEndingWithScoreZeroOpensTheRewardsScreenEachClaimPaysAndNextOpensGameOver()
	{
		// Missions 1 and 2 are complete but unclaimed and mission 3 is open, so two reward buttons
		// show and Next stays hidden until both are claimed.
		SavedMissions("1:3:0,2:1:0,3:0:0");
		Boot();
		StartRun();
		int coins = Helper.GetCoin();
		DieWithScore0();
		Assert.True(RunUntil(() => Find<UIMissionRewardsScreen>() != null, 600), Errors());
		UIMissionRewardsScreen screen = Find<UIMissionRewardsScreen>();
		Assert.True(Shows(screen, "m_infoList0/m_rewardButton"));
		Assert.True(Shows(screen, "m_infoList1/m_rewardButton"));
		Assert.False(Shows(screen, "m_infoList2/m_rewardButton"));
		Assert.False(Shows(screen, "BtnRewardsNext"));
		screen.OnClickBtnReward(0);
		Assert.Equal(coins + 50, Helper.GetCoin());
		Assert.False(Shows(screen, "m_infoList0/m_rewardButton"));	// no second claim
		Assert.True(Shows(screen, "m_infoList0/m_checkMark"));
		Assert.Equal("Get 50 coins", TextAt(screen, "m_infoList0/m_text"));
		Assert.False(Shows(screen, "BtnRewardsNext"));
		screen.OnClickBtnReward(1);
		// Mission 1 paid 50 coins and mission 2 pays 80 more, 130 in all.
		Assert.Equal(coins + 130, Helper.GetCoin());
		Assert.True(MissionManager.GetCounter(0).IsGetRewards && MissionManager.GetCounter(1).IsGetRewards);
		Assert.True(Shows(screen, "BtnRewardsNext"));
		screen.OnClickBtnNext();
		Frames(2);
		Assert.Null(Find<UIMissionRewardsScreen>());
		Assert.NotNull(Find<UIGameOver>());
		// Once every complete mission is claimed, rewards are no longer enabled.
		Assert.False(MissionManager.IsRewardEnabled);
	}

	[Fact]
	public void WithoutAnUnclaimedMissionARunEndingAfterAPaidReviveOpensGameOver()
	{
		// The only complete mission is already claimed; the paid-revive flag is set directly, as a
		// revive bought with coins or an ad would.
		SavedMissions("1:3:1,2:0:0,3:0:0");
		Boot();
		StartRun();
		Frames(120);
		Game.revivedUseCoinOrAD = true;
		DieWithScore0();
		Assert.True(RunUntil(() => Find<UIGameOver>() != null, 600), Errors());
		Assert.Null(Find<UIMissionRewardsScreen>());
	}

	[Fact]
	public void CountingAndCompletion()
	{
		Boot();
		MissionManager.OnEvent(MissionEvent.EnterRoom, null);	// missions off during the tutorial
		Assert.Equal(0, MissionManager.GetCounter(0).Count);
		FinishTutorial();
		// Past the tutorial, GetRoom with 1 completes mission 2 and leaves slot 0's room counter
		// untouched.
		MissionManager.OnEvent(MissionEvent.GetRoom, 1);
		Assert.Equal(0, MissionManager.GetCounter(0).Count);
		Assert.True(MissionManager.GetCounter(1).IsComplete);
		// Counters are components; an open mission's counter stays enabled, and slot 0's is
		// disabled once it completes.
		Assert.True(MissionManager.GetCounter(0).isActiveAndEnabled);
		for (int i = 0; i < 4; i++) MissionManager.OnEvent(MissionEvent.EnterRoom, null);
		Assert.Equal(3, MissionManager.GetCounter(0).Count);	// stops at its target
		Assert.True(MissionManager.GetCounter(0).IsComplete);
		Assert.Equal(4, MissionManager.GetCounter(2).Count);
		Assert.True(MissionManager.GetCounter(2).isActiveAndEnabled);
		Assert.False(MissionManager.GetCounter(0).isActiveAndEnabled);
		Assert.Null(Find<MissionCompleteTopBar>());	// no tip outside a run
		// Mission 1 is peeked first although mission 2 completed before it.
		Assert.Equal(1, Missions.PeekCompeleteMission().m_id);
		// progress is saved: a restart finds it
		SceneManager.LoadScene("Main");
		// After the reload the counters come back only once the scene starts, so GetCounter(2) is
		// checked for null before its count.
		Assert.True(RunUntil(() => Find<UIMain>() != null && MissionManager.GetCounter(2) != null && MissionManager.GetCounter(2).Count == 4), Errors());
		Assert.True(MissionManager.GetCounter(1).IsComplete);
	}

	[Fact]
	public void TheCooldownStartsOnceAllAreClaimedOnTheRewardsScreenAndEndsWithTheNextMissions()
	{
		// Missions 1 and 2 are claimed and mission 3 is at 10 of 10 unclaimed, so rewards are
		// enabled and no cool-down runs yet.
		SavedMissions("1:3:1,2:1:1,3:10:0");
		Boot();
		Assert.True(MissionManager.IsRewardEnabled);
		long remain = 0;
		int refreshed = 0;
		// The handlers keep the last remaining seconds and count the refreshes; remain stays 0
		// until a cool-down starts.
		Missions.onCooldown += r => remain = r;
		Missions.onCooldonwRefresh += () => refreshed++;
		Frames(2);
		Assert.Equal(0, remain);
		StartRun();
		DieWithScore0();
		Assert.True(RunUntil(() => Find<UIMissionRewardsScreen>() != null, 600), Errors());
		UIMissionRewardsScreen screen = Find<UIMissionRewardsScreen>();
		Assert.True(Shows(screen, "m_infoList1/m_checkMark"));	// claimed when the screen showed before
		Assert.False(Shows(screen, "m_infoList1/m_rewardButton"));
		// Claiming the last reward starts the cool-down; 590 to 600 seconds remain after two
		// frames.
		screen.OnClickBtnReward(2);
		Frames(2);
		Assert.InRange(remain, 590, 600);
		Singleton<ADManager>.Instance().TestLoadVideoAd();
		// With an ad loaded, clearing raises the refresh event once and brings missions 4, 5 and 6
		// with fresh counters.
		Missions.ClearCooldown();
		Assert.Equal(1, refreshed);
		Assert.Equal(new[] { 4, 5, 6 }, Missions.GetCounterList().ConvertAll(c => c.m_id).ToArray());
		Assert.False(MissionManager.GetCounter(0).IsComplete || MissionManager.GetCounter(0).IsGetRewards);
		// a cool-down that ran out while the game was closed brings the next missions at start
		PlayerPrefs.SetString("MissionManager.Missions", "4:20:1,5:3:1,6:40:1");
		// An end one tick before now has already passed when Main loads.
		PlayerPrefs.SetString("MissionManager.CooldownEnd", (DateTime.UtcNow.Ticks - 1).ToString());
		SceneManager.LoadScene("Main");
		// After missions 4, 5 and 6 the next set starts again from mission 1, at count 0.
		Assert.True(RunUntil(() => Find<UIMain>() != null && MissionManager.GetCounter(0) != null && MissionManager.GetCounter(0).m_id == 1), Errors());
		Assert.Equal(0, MissionManager.GetCounter(0).Count);
	}
}
