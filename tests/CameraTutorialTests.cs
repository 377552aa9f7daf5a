using System;
using StandIn;
using UnityEngine;
using Xunit;

public class CameraTutorialTests : GameTest
{
	static bool PauseShows()
	{
		return Find<UIInfo>().PauseButton.gameObject.activeInHierarchy;
	}

	/// <summary>Runs until the run is in its first room (past the main room), then a second more.</summary>
	static Room RunIntoFirstRoom()
	{
		Assert.True(RunUntil(() => Game.GetActiveRoom() is RoomBase, 600), "no room was entered");
		Frames(60);
		return Game.GetActiveRoom();
	}

	static RoomManager.RoomInfo Info(Room room)
	{
		return Singleton<RoomManager>.Instance().GetRoomInfo(room.GetRoomID());
	}

	/// <summary>Kills the run's character and runs until the tutorial rewind waits for the teaching popup's tap.</summary>
	static UITeachInRoom DieInTutorialRoom()
	{
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.REWIND_FOR_TUTORIAL_FINISHED, 600), "no tutorial rewind" + Errors());
		Frames(1);
		UITeachInRoom teach = Find<UITeachInRoom>();
		Assert.NotNull(teach);
		return teach;
	}

	[Fact]
	public void CameraViewsSwitchTheHudsAndTheRunIsFollowed()
	{
		Boot();
		UIMain main = Find<UIMain>();
		UIInfo info = Find<UIInfo>();
		Transform cam = Camera.main.transform;

		main.MoveCamera();
		Frames(60);
		Assert.True(Shows(main, "BtnNextChar") && Shows(main, "BtnBackMiddle"));
		Assert.False(Shows(main, "BtnPlay") || Shows(main, "SR_RoomButton") || Shows(info, "MRHUD"));
		Assert.True(cam.position.y > 5f);

		main.MoveCameraBack();
		Frames(60);
		Assert.True(Shows(main, "BtnPlay") && Shows(info, "MRHUD"));
		Assert.False(Shows(main, "BtnNextChar") || Shows(main, "SR_RoomButton"));
		Assert.Equal(new Vector3(0f, 0f, -10f), cam.position);

		main.MoveCameraDown();
		Frames(60);
		Assert.True(Shows(main, "SR_RoomButton") && Shows(main, "BtnBackLeft"));
		Assert.False(Shows(main, "BtnPlay") || Shows(main, "BtnNextChar") || Shows(info, "MRHUD"));
		Assert.True(cam.position.y < -5f);

		main.MoveCameraBack();
		Frames(60);
		Assert.True(Shows(main, "BtnPlay") && Shows(info, "MRHUD"));

		StartRun();
		Frames(240);
		Transform character = Game.GetCharacter().transform;
		Assert.True(character.position.x > 10f);
		Assert.InRange(cam.position.x, character.position.x - 2f, character.position.x + 2f);
		Assert.Equal(-10f, cam.position.z);
	}

	/// <summary>
	/// A spike death slows time and zooms in on the body. The slow motion's delay and length run
	/// on real time whatever the time scale and frame rate; the ratio scales the speed the run had.
	/// Slow motion ends at normal speed (GameController forces 1).
	/// </summary>
	[Fact]
	public void SpikeDeathSlowsTimeInRealTimeAndZooms()
	{
		Boot();
		StartRun();
		Frames(60);
		cfgDeathEffects.sDeathEffectParams p = Singleton<GameManager>.Instance().GetConfigsCenter().GetComponent<cfgDeathEffects>()
			.GetDeathEffectParams(CharacterBase.eCharacterDeathCause.SPIKE);
		Camera cam = Camera.main;
		float size = cam.orthographicSize;
		CharacterBase character = Game.GetCharacter();

		const float frame = 1f / 30f;
		Time.timeScale = 2f;
		character.Die(CharacterBase.eCharacterDeathCause.SPIKE);
		float start = Time.unscaledTime;
		while (Time.timeScale == 2f && Time.unscaledTime - start < 3f) Player.Frame(frame);
		float slowed = Time.unscaledTime;
		Assert.InRange(slowed - start, p.slowmoDelay - 0.001f, p.slowmoDelay + frame + 0.001f);
		Assert.Equal(2f * p.slowmoRatio, Time.timeScale, 4);

		while (Time.timeScale != 1f && Time.unscaledTime - slowed < 5f) Player.Frame(frame);
		// The first slow frame counts a whole frame at the new scale, so the length may end up to 0.1 s short.
		Assert.InRange(Time.unscaledTime - slowed, p.slowmoLength - 0.15f, p.slowmoLength + frame + 0.001f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(cam.orthographicSize < size * 0.7f, "the camera did not zoom in");
		Assert.InRange(cam.transform.position.x, character.DiedPosition.x - 0.5f, character.DiedPosition.x + 0.5f);
		Frames(60);
		Assert.Equal(size, cam.orthographicSize);
	}

	/// <summary>A crush slows time at once (no delay), by its ratio once, for its length.</summary>
	[Fact]
	public void CrushDeathSlowsAtOnceByItsRatioOnce()
	{
		Boot();
		StartRun();
		Frames(60);
		cfgDeathEffects.sDeathEffectParams p = Singleton<GameManager>.Instance().GetConfigsCenter().GetComponent<cfgDeathEffects>()
			.GetDeathEffectParams(CharacterBase.eCharacterDeathCause.CRUSH);
		Assert.Equal(0f, p.slowmoDelay);
		const float frame = 1f / 30f;
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.CRUSH);
		Player.Frame(frame);
		Player.Frame(frame);
		Assert.Equal(p.slowmoRatio, Time.timeScale, 4);
		float slowed = Time.unscaledTime;
		while (Time.timeScale != 1f && Time.unscaledTime - slowed < 3f) Player.Frame(frame);
		Assert.InRange(Time.unscaledTime - slowed, p.slowmoLength - 0.15f, p.slowmoLength + frame + 0.001f);
	}

	[Fact]
	public void NewPlayerTutorialComicRewindPopupAndOnYourOwnMessage()
	{
		BootNewPlayer();

		StartRun();
		Assert.False(PauseShows());
		Room room = RunIntoFirstRoom();
		Assert.False(Info(room).IsPassed);
		UITeachInRoom teach = DieInTutorialRoom();
		Assert.Equal(TextHelper.Text(Info(room).TutorialMessageKey), teach.m_message.text);
		Assert.Equal(room.GetRoomID(), Game.GetActiveRoom().GetRoomID());
		Assert.InRange(Game.GetCharacter().transform.position.x, room.transform.position.x, room.transform.position.x + 2f);

		teach.OnButtonClick();
		Frames(2);
		Assert.Equal(GameController.eGameState.PLAYING, Game.GetCurrentGameState());
		Assert.Null(Find<UITeachInRoom>());
		float x = Game.GetCharacter().transform.position.x;
		Frames(60);
		Assert.True(Game.GetCharacter().transform.position.x > x + 1f, "the run did not go on");
		Assert.False(PauseShows());

		Assert.True(RunUntil(() => Find<UIScientistBottomMessage>() != null, 3000), "no on-your-own message" + Errors());
		UIScientistBottomMessage message = Find<UIScientistBottomMessage>();
		Assert.Equal(TextHelper.Text("TXT_ON_YOUR_OWN"), message.m_message.text);
		Assert.Equal(GameController.eGameState.COMMON_PAUSE, Game.GetCurrentGameState());
		x = Game.GetCharacter().transform.position.x;
		Frames(30);
		Assert.InRange(Game.GetCharacter().transform.position.x, x, x + 0.2f);	// it stops a frame after the message
		message.OnButtonClick();
		Frames(1);
		Assert.Equal(GameController.eGameState.PLAYING, Game.GetCurrentGameState());
		Assert.True(SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(TutorialManager.eEventSequence.INIT_ROOMS_PAUSED));
		Assert.False(RunUntil(() => Find<UIScientistBottomMessage>() != null, 1200), "the message showed twice");
		Assert.False(PauseShows());
	}

	/// <summary>
	/// Without a rewind the tutorial ends once its first rooms are passed: missions count, a death
	/// ends the run, and the next run shows the pause button.
	/// </summary>
	[Fact]
	public void TheTutorialEndsOnceItsFirstRoomsArePassed()
	{
		BootNewPlayer();
		StartRun();
		Assert.True(RunUntil(() => Singleton<RoomManager>.Instance().IsPausedInitRooms(), 3000), "the first rooms were not passed" + Errors());
		Assert.False(SingletonBehaviour<TutorialManager>.Instance().IsActive());
		Assert.True(RunUntil(() => MissionManager.GetCounter(0).Count > 0, 1200), "no mission counted" + Errors());
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(RunUntil(() => Find<UIReviveScreen>() != null, 600), "the run did not end" + Errors());

		Game.PlayAgain();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Game.GetCharacter() != null), Errors());
		Singleton<CharacterManager>.Instance().GetCharacterInfo(Game.GetCharacter().GetCharacterID()).ClearColdDown();
		StartRun();
		Assert.True(PauseShows());
	}

	/// <summary>
	/// The first death in an unpassed tutorial room puts the score back to the room's entry and
	/// makes that the last reset; a later death in the room goes back to that last reset, and the
	/// way run back over is not scored again. The character restarts at the room's start.
	/// </summary>
	[Fact]
	public void TutorialRewindGoesBackToTheRoomStartThenTheLastReset()
	{
		Boot();
		StartRun();
		Assert.True(RunUntil(() => Game.GetActiveRoom() is RoomBase, 600));
		Room room = Game.GetActiveRoom();
		int entry = Game.GetDistance();
		Frames(90);
		Assert.True(Game.GetDistance() > entry + 2);

		DieInTutorialRoom().OnButtonClick();
		Assert.Equal(entry, Game.GetDistance());
		Assert.True(Info(room).IsRevivedTutorial);
		float restart = Game.GetCharacter().transform.position.x;
		Assert.InRange(restart, room.transform.position.x, room.transform.position.x + 2f);

		// On the way again the rewound way back is not scored.
		Frames(120);
		float ran = Game.GetCharacter().transform.position.x - restart;
		Assert.True(ran > 2f);
		Assert.InRange(Game.GetDistance(), entry + (int)ran - 1, entry + (int)ran + 1);

		DieInTutorialRoom();
		Assert.Equal(entry, Game.GetDistance());
		Assert.InRange(Game.GetCharacter().transform.position.x, room.transform.position.x, room.transform.position.x + 2f);
	}
}
