/*
 * Tests of the rooms and of the main room's character capsules, run either through a booted game
 * or straight on the managers. Chars, Rooms and Loader reach the singletons; Tube, Glass and
 * GalleryImage look up objects under the loaded main room by name, so they need Boot first, while
 * tests that touch only RoomManager run without booting. State set before Boot, such as a resting
 * character, an unlocked room or passed rooms, is what the booted scene then shows. RunToNextRoom
 * waits for a playing room other than the one given, so a test can walk a run room by room.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests : GameTest
{
	static CharacterManager Chars { get { return Singleton<CharacterManager>.Instance(); } }
	static RoomManager Rooms { get { return Singleton<RoomManager>.Instance(); } }
	static RoomLoader Loader { get { return SingletonBehaviour<RoomLoader>.Instance(); } }

	static UICharTube Tube(string name)
	{
		// Inactive children count too; First throws when no tube has that name.
		return Loader.GetMainRoom().GetComponentsInChildren<UICharTube>(true).First(t => t.name == name);
	}

	static SpriteRenderer Glass(UICharTube tube)
	{
		return tube.transform.Find("BackGlass").GetComponent<SpriteRenderer>();
	}

	static tk2dSprite GalleryImage()
	{
		return Loader.GetMainRoom().transform.Find("m_galleryImage").GetComponent<tk2dSprite>();
	}

	/// <summary>Runs until the character is inside a room of the run other than the one given.</summary>
	static RoomBase RunToNextRoom(Room after)
	{
		// 1800 frames is 30 seconds of game time; passing null accepts the run's first room.
		Assert.True(RunUntil(() => Game.GetActiveRoom() is RoomBase && Game.GetActiveRoom() != after && Game.GetCurrentGameState() == GameController.eGameState.PLAYING, 1800), "no next room" + Errors());
		return (RoomBase)Game.GetActiveRoom();
	}

	[Fact]
	public void MainRoomShowsACapsuleForEachCharacterAndTheSelectedOneOnStage()
	{
		// Character 110 is put to rest and 141 unlocked and upgraded to its limit before Boot, so
		// the tubes show these states as the room loads.
		Chars.GetCharacterInfo(110).StartColdDown();
		Chars.Unlock(141);
		while (Chars.GetCharacterInfo(141).IsUpgradeable()) Chars.GetCharacterInfo(141).Upgrade();
		Boot();
		Frames(10);

		foreach (var info in Chars.GetCharacterList())
		{
			Assert.NotNull(Tube("Char_" + info.m_index).charObject);
			Assert.True(Tube("Char_" + info.m_index).particle != null);	// the tube keeps its own effect
		}
		// Only the red part of 106's glass is compared with grey; 110 rests, so its glass is red
		// and its cool-down text is filled.
		Assert.Equal(Color.grey.r, Glass(Tube("Char_106")).color.r);
		Assert.Equal(new Color(1, 0, 0, 1), Glass(Tube("Char_110")).color);
		Assert.NotEqual("", Tube("Char_110").transform.Find("m_cooldownText").GetComponent<Text>().text);
		Assert.Equal("HighlightBackGlass", Glass(Tube("Char_141")).sprite.name);
		Assert.Equal("NormalBackGlass", Glass(Tube("Char_107")).sprite.name);

		// 110 rests, so the room loads another character: the stage and the selection follow it
		int inRoom = Game.GetCharacter().GetCharacterID();
		Assert.NotEqual(110, inRoom);
		Assert.Equal(inRoom, Chars.GetSelectedCharacter());
		Assert.NotNull(Tube("Stage_" + inRoom));
	}

	[Fact]
	public void PlayRunsThroughRoomsThatFollowOneAnother()
	{
		Boot();
		StartRun();
		// Each room is placed at the previous one's camera maximum x, so rooms chain end to end,
		// and the next room loads while the current one plays.
		Room previous = Loader.GetMainRoom();
		for (int i = 0; i < 3; i++)
		{
			RoomBase room = RunToNextRoom(previous);
			Assert.Equal(previous.GetCameraMaxPosition().x, room.transform.position.x);
			Assert.True(RunUntil(() => Loader.GetNextRoom() != null, 60), "the next room was not loaded");
			Assert.Equal(room.GetCameraMaxPosition().x, Loader.GetNextRoom().transform.position.x);
			// A room counts as passed once left, not while the runner is still inside it.
			if (previous is RoomBase) Assert.True(Rooms.GetRoomInfo(previous.GetRoomID()).IsPassed);
			Assert.False(Rooms.GetRoomInfo(room.GetRoomID()).IsPassed);
			previous = room;
		}
		Assert.Equal(3, Game.GetEnteredRoom());
		// After three rooms, time scale and music pitch follow the difficulty curve's entry at
		// index 2.
		DifficultyCurve.Data third = SingletonBehaviour<DifficultyCurve>.Instance().Get(2);
		Assert.Equal(third.GameSpeed, Time.timeScale);
		Assert.Equal(third.BackgroundMusicPitch, Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().pitch);

		// after every 4 rooms entered in a run a transition or reward room follows; a new run starts over
		RunToNextRoom(previous);
		Assert.True(RunUntil(() => Loader.GetNextRoom() is TransitionRoom || Loader.GetNextRoom() is RewardRoom, 60), "no transition or reward room");
		// PlayAgain goes back to the main room, whose next room is an ordinary one again.
		Game.PlayAgain();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Loader.GetNextRoom() != null, 600), "no main room" + Errors());
		Assert.False(Loader.GetNextRoom() is TransitionRoom || Loader.GetNextRoom() is RewardRoom, Loader.GetNextRoom().name);
	}

	[Fact]
	public void TheLastFreeWakeUpWakesARestingCharacter()
	{
		Boot();
		CharacterManager.CharacterInfo info = Loader.GetMainRoom().CurrentCharacterInfo;
		// Resting the character in the main room makes Play open the wake-up popup instead of
		// starting; one free wake-up left gives the Free style.
		info.StartColdDown();
		Global.FreeWakeupRemain = 1;
		Find<UIMain>().BtnPlay();
		Frames(30);
		UIPopupWakeup popup = Find<UIPopupWakeup>();
		Assert.NotNull(popup);
		Assert.Equal(UIPopupWakeup.ViewStyle.Free, popup.Style);
		Assert.Equal(GameController.eGameState.INIT, Game.GetCurrentGameState());

		// Confirming spends the last free wake-up and wakes the character, after which the run can
		// start.
		popup.OnClickButtonConfirm();
		Frames(1);
		Assert.Null(Find<UIPopupWakeup>());
		Assert.False(info.IsColdDown());
		Assert.Equal(0, Global.FreeWakeupRemain);
		StartRun();
	}

	[Fact]
	public void WithoutFreeWakeUpsAnAdWakesTheCharacterElseNothing()
	{
		Boot();
		CharacterManager.CharacterInfo info = Loader.GetMainRoom().CurrentCharacterInfo;
		info.StartColdDown();
		// No free wake-ups and no ad loaded give the NoAds style, and cancel just closes it.
		Global.FreeWakeupRemain = 0;
		Find<UIMain>().BtnPlay();
		Frames(1);
		Assert.Equal(UIPopupWakeup.ViewStyle.NoAds, Find<UIPopupWakeup>().Style);
		Find<UIPopupWakeup>().OnClickButtonCancel();
		Frames(1);

		// With an ad loaded the style turns to Ads; confirming wakes the character without
		// touching the free count.
		Singleton<ADManager>.Instance().TestLoadVideoAd();
		Find<UIMain>().BtnPlay();
		Frames(1);
		Assert.Equal(UIPopupWakeup.ViewStyle.Ads, Find<UIPopupWakeup>().Style);
		Find<UIPopupWakeup>().OnClickButtonConfirm();
		Assert.False(info.IsColdDown());
		Assert.Equal(0, Global.FreeWakeupRemain);
	}

	[Fact]
	public void TheRoomGalleryPicksTheRoomTheNextRunStartsIn()
	{
		Boot();
		UIMain ui = Find<UIMain>();
		ui.ClickBtnRoomGallery();
		Assert.True(GalleryImage().gameObject.activeSelf);
		Assert.True(Loader.GetMainRoom().isGoingToRoomGallery);
		ui.ClickBtnRoomGalleryExit();
		Assert.False(GalleryImage().gameObject.activeSelf);

		ui.ClickBtnRoomGallery();
		string picked = GalleryImage().spriteName;
		// Each SelectRandomRoom must show a sprite other than the one before, six times over.
		for (int i = 0; i < 6; i++)
		{
			string shown = picked;
			Assert.True(Loader.GetMainRoom().SelectRandomRoom());
			picked = GalleryImage().spriteName;
			Assert.NotEqual(shown, picked);
		}
		// The picked sprite names the prefab of an unlocked room.
		RoomManager.RoomInfo room = Rooms.GetRoomList().First(r => r.m_prefabName == picked);
		Assert.True(room.m_isUnlocked);
		Frames(60);
		Assert.True(ui.HUDRoomGalleryEnabled);

		// Selecting hides the gallery and reloads the rooms; the run's first room is then the
		// picked one.
		ui.ClickBtnSelectRoom();
		Assert.False(GalleryImage().gameObject.activeSelf);
		Assert.True(RunUntil(() => Loader.GetNextRoom() != null && Find<UILoading>() == null, 300), "the rooms did not load again");
		StartRun();
		Assert.Equal(room.m_index, RunToNextRoom(null).GetRoomID());
	}

	[Fact]
	public void ResetWipesProgressAndLoadsTheMainSceneAgain()
	{
		Boot();
		Rooms.Unlock(4);
		Rooms.GetRoomInfo(1).IsPassed = true;
		Rooms.GetRoomInfo(1).Upgrade();
		Find<UIMain>().ClickBtnReset();
		Frames(10);

		Assert.False(Rooms.GetRoomInfo(4).m_isUnlocked);
		Assert.False(Rooms.GetRoomInfo(1).IsPassed);
		Assert.Equal(1, Rooms.GetRoomInfo(1).RoomLevel);
		// A fresh RoomManager reads the saved game, so this shows the reset was saved too.
		Assert.False(new RoomManager().GetRoomInfo(4).m_isUnlocked);
		Assert.False(SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP));
		// The comic is no longer marked seen, so the reloaded scene shows it instead of the main
		// room.
		Assert.NotNull(Find<UIComic>());
		Assert.Null(Find<UIMain>());
	}

	[Fact]
	public void UnlockAndUpgradeStopAtTheirLimits()
	{
		int notified = 0;
		SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectUnlockedRoomsNumberChange>().OnNotify += () => notified++;
		// Without Boot, room 4 starts locked: not upgradeable, with 3 rooms unlocked.
		RoomManager.RoomInfo crushers = Rooms.GetRoomInfo(4);
		Assert.False(crushers.IsUpgradeable());
		Assert.False(crushers.Upgrade()._succeed);
		Assert.Equal(3, Rooms.GetUnlockedCount());

		// Unlocking room 4 succeeds once and notifies once; a second try and room 6 both fail.
		Assert.True(Rooms.Unlock(4));
		Assert.False(Rooms.Unlock(4));
		Assert.False(Rooms.Unlock(6));
		Assert.Equal(4, Rooms.GetUnlockedCount());
		Assert.Equal(1, notified);

		// The first upgrade is a LevelUp to coin level 2; the second reaches room level 3, past
		// which Upgrade fails with None.
		RoomManager.UpgradeRes res = crushers.Upgrade();
		Assert.True(res._succeed);
		Assert.Equal(RoomManager.UpgradeCode.LevelUp, res._uc);
		Assert.Equal(2, crushers.CoinLevel);
		crushers.Upgrade();
		Assert.Equal(3, crushers.RoomLevel);
		Assert.False(crushers.IsUpgradeable());
		Assert.False(crushers.IsUnlockable());
		res = crushers.Upgrade();
		Assert.False(res._succeed);
		Assert.Equal(RoomManager.UpgradeCode.None, res._uc);
		Assert.Equal(3, crushers.RoomLevel);
		Assert.False(Rooms.GetRoomInfo(6).IsUpgradeable());

		// A new RoomManager reads the saved unlock and level back.
		RoomManager reloaded = new RoomManager();
		Assert.True(reloaded.GetRoomInfo(4).m_isUnlocked);
		Assert.Equal(3, reloaded.GetRoomInfo(4).RoomLevel);
	}

	[Fact]
	public void TheScoreForTheNextRoomGrowsWithTheUnlockedRooms()
	{
		// Each unlocked room raises the score for the next by the same step.
		int before = Rooms.GetScoreUnlockNextRoom();
		Assert.True(before > 0);
		Rooms.Unlock(4);
		int after = Rooms.GetScoreUnlockNextRoom();
		Assert.True(after > before);
		Rooms.Unlock(5);
		Assert.Equal(after - before, Rooms.GetScoreUnlockNextRoom() - after);
	}

	[Fact]
	public void TutorialRoomsRunFirstUntilPassed()
	{
		// IsPausedInitRooms turns true only once rooms 1, 2 and 3 are all passed.
		Rooms.GetRoomInfo(1).IsPassed = true;
		Rooms.GetRoomInfo(2).IsPassed = true;
		Assert.False(Rooms.IsPausedInitRooms());
		Rooms.GetRoomInfo(3).IsPassed = true;
		Assert.True(Rooms.IsPausedInitRooms());
		Rooms.GetRoomInfo(3).IsPassed = false;

		// With room 3 left unpassed, the first room loaded after Boot is room 3.
		Boot();
		Assert.True(RunUntil(() => Loader.GetNextRoom() != null, 600), "no next room" + Errors());
		Assert.Equal(3, Loader.GetNextRoom().GetRoomID());
	}
}
