/*
 * Checks the character gacha and the game-over flow. Gacha tests open the screen from the main
 * room, spin, wait for the popup that matches the result, then leave. The game-over tests run and
 * die through RunAndDie, which sets the saved progress (HistoryScore) beforehand to pick a case,
 * then check the progress bars, the saved total, the best score and the room won when the bar
 * fills. Coins are set exactly through Helper.AddCoin with the difference to the present balance;
 * every state is read back through the singletons and PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GachaTests : GameTest
{
	static CharacterManager Chars { get { return Singleton<CharacterManager>.Instance(); } }

	static UIGachaCharacter OpenGacha()
	{
		Find<UIMain>().ClickBtnCharacterGacha();
		// The gacha screen shows up two frames after the click.
		Frames(2);
		UIGachaCharacter gacha = Find<UIGachaCharacter>();
		Assert.NotNull(gacha);
		return gacha;
	}

	static Transform Popup(UIGachaCharacter gacha, string name)
	{
		// Gives null when no child has that name.
		return gacha.transform.Find(name);
	}

	static string TextOf(Transform t, string path)
	{
		return t.Find(path).GetComponent<Text>().text;
	}

	/// <summary>A returning player: the gacha's new-minion phase over, every character unlocked.</summary>
	static void AllCharactersUnlocked(int coins)
	{
		FinishTutorial();
		Boot();
		// Marks the new-minion phase as over; with every character unlocked, a spin then upgrades
		// instead of unlocking.
		PlayerPrefs.SetInt("GachaNewMinionCnt", 3);
		foreach (CharacterManager.CharacterInfo c in Chars.GetCharacterList()) Chars.Unlock(c.m_index);
		// Adds the difference, so the balance becomes exactly the given coins; 200 wanted with 100
		// held adds 100.
		Helper.AddCoin(coins - Helper.GetCoin());
	}

	[Fact]
	public void SpinGivesNewCharacterThenPlayReturnsToMainRoom()
	{
		Boot();
		UIGachaCharacter gacha = OpenGacha();
		gacha.ClickBtnSpin();
		Transform popup = Popup(gacha, "PopupNewChar");
		Assert.True(RunUntil(() => popup.gameObject.activeInHierarchy, 300), Errors());
		// A fresh save's 100 coins pay for one spin, leaving 0, and the spin unlocks 106, Sprout.
		Assert.Equal(0, Helper.GetCoin());
		Assert.True(Chars.GetCharacterInfo(106).m_isUnlocked);
		Assert.Equal("Sprout", TextOf(popup, "Text1"));
		Assert.Equal("First Steps", TextOf(popup, "Skills/TextSkillName"));
		Assert.Equal("+0%", TextOf(popup, "ScoreBonus/ScoreBonus"));
		// Sprout shows the middle rarity star and not the large one.
		Assert.True(popup.Find("RarityStars/starM").gameObject.activeSelf);
		Assert.False(popup.Find("RarityStars/starL").gameObject.activeSelf);

		gacha.ClickBtnPlayInCharacterGacha();
		Frames(2);
		Assert.Null(Find<UIGachaCharacter>());
		Assert.NotNull(Find<UIMain>());
		// Play closes the gacha and goes back to the main room in the INIT state.
		Assert.Equal(GameController.eGameState.INIT, Game.GetCurrentGameState());
	}

	[Fact]
	public void SpinCostsOncePerSpinUpgradesThenGivesMaxLevelAndWithoutCoinsOpensTheShop()
	{
		AllCharactersUnlocked(200);
		UIGachaCharacter gacha = OpenGacha();
		gacha.ClickBtnSpin();
		gacha.ClickBtnSpin();
		// The second spin click and the back click come while the first spin runs and are ignored,
		// so only 100 of the 200 coins go.
		gacha.ClickBtnBack();	// locked while it spins
		Transform popup = Popup(gacha, "PopupUpgradeChar");
		Assert.True(RunUntil(() => popup.gameObject.activeInHierarchy, 300), Errors());
		Assert.Equal(100, Helper.GetCoin());
		// One spin upgrades one character to level 2.
		CharacterManager.CharacterInfo up = Chars.GetCharacterList().Single(c => c.level == 2);
		Assert.Equal(up.m_name, TextOf(popup, "Text1"));
		Assert.Equal("", TextOf(popup, "TextUpgradeResult"));
		// The result text starts empty and is filled once the upgrade's text roll ends, within 120
		// frames.
		Assert.True(RunUntil(() => TextOf(popup, "TextUpgradeResult") != "", 120), "the upgrade's spin of texts did not end");
		Assert.Contains(TextOf(popup, "Text2"), new[] { TextHelper.Text("TXT_UPGRADE_NEW_SKIN"), TextHelper.Text("TXT_UPGRADE_BONUS_SCORE") });

		foreach (CharacterManager.CharacterInfo c in Chars.GetCharacterList())
			while (!c.IsMaxLevel()) c.Upgrade();
		// With every character at maximum level a spin again costs the last 100 coins and shows
		// the max-level popup with its prize button.
		gacha.ClickBtnSpinAgainInCharacterGacha();
		Transform max = Popup(gacha, "PopupMaxChar");
		Assert.True(RunUntil(() => max.gameObject.activeInHierarchy, 300), Errors());
		Assert.Equal(0, Helper.GetCoin());
		Assert.False(popup.gameObject.activeSelf);
		Assert.Contains(TextOf(max, "Text1"), Chars.GetCharacterList().Select(c => c.m_name));
		Assert.True(max.Find("ButtonPrize").gameObject.activeSelf);

		gacha.ClickBtnSpin();
		// At 0 coins a spin does nothing and spin-again opens the shop instead.
		gacha.ClickBtnSpinAgainInCharacterGacha();
		Frames(2);
		Assert.NotNull(Find<Shop>());
		Assert.Equal(0, Helper.GetCoin());
		gacha.ClickBtnBackInCharacterGacha();
		Frames(2);
		Assert.Null(Find<UIGachaCharacter>());
		Assert.NotNull(Find<UIMain>());
	}

	[Fact]
	public void FailedSpinShowsPrizeScreenThenMainRoom()
	{
		AllCharactersUnlocked(100);
		// With every character unlocked and the new-minion count at 0 the spin gives the prize
		// screen saying all characters are owned, and no character is upgraded.
		PlayerPrefs.SetInt("GachaNewMinionCnt", 0);
		UIGachaCharacter gacha = OpenGacha();
		gacha.ClickBtnSpin();
		Frames(2);
		UIPrizeScreen prize = Find<UIPrizeScreen>();
		Assert.NotNull(prize);
		Assert.Equal(TextHelper.Text("TXT_PRIZE_ALL_CHARACTERS"), prize.m_textPrize.text);
		Assert.True(Chars.GetCharacterList().All(c => c.level == 1));

		// Closing the prize screen closes the gacha too and returns to the main room.
		prize.ClickBtnClose();
		Frames(2);
		Assert.Null(Find<UIPrizeScreen>());
		Assert.Null(Find<UIGachaCharacter>());
		Assert.NotNull(Find<UIMain>());
	}

	// ---- game over

	const string HISTORY = "HistoryScore";

	static ProgressBar Bar(string name)
	{
		// Reads a ProgressBar from a named child of the game-over screen; its value is what the
		// bar shows.
		return Find<UIGameOver>().transform.Find(name).GetComponent<ProgressBar>();
	}

	/// <summary>
	/// A run past the tutorial rooms (all passed), ended by a death and "no" on the revive screen
	/// (past the mission rewards, which show while one is unclaimed); with toFill, the saved progress
	/// is set so that the score leaves that much to the next room. Waits for the score's tally.
	/// </summary>
	static int RunAndDie(int frames, int toFill = -1)
	{
		FinishTutorial();
		// Rests left by earlier deaths are cleared so the run can start.
		foreach (CharacterManager.CharacterInfo c in Chars.GetCharacterList()) c.ClearColdDown();
		StartRun();
		Frames(frames);
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
		// The progress is set after the death, once the score is fixed: with 500 needed, 120
		// scored and toFill 0 it saves 380, so the run fills the bar exactly.
		if (toFill >= 0) PlayerPrefs.SetFloat(HISTORY, Singleton<RoomManager>.Instance().GetScoreUnlockNextRoom() - Game.GetDistance() - toFill);
		Assert.True(RunUntil(() => Find<UIReviveScreen>() != null, 600), "no revive screen" + Errors());
		Find<UIReviveScreen>().ClickBtnNo();
		// The mission rewards screen shows only while a reward is unclaimed and must be passed
		// first.
		if (MissionManager.IsRewardEnabled) Find<UIMissionRewardsScreen>().OnClickBtnNext();
		Assert.True(RunUntil(() => Find<UIGameOver>() != null, 60), "game over did not show" + Errors());
		int score = Game.GetDistance();
		Assert.True(score > 1);
		// Leaves 300 frames for the score's tally to end before the caller checks.
		Frames(300);
		return score;
	}

	[Fact]
	public void GameOverScoreFillsBarFromSavedProgressAndKeepsBest()
	{
		Boot();
		PlayerPrefs.SetFloat(HISTORY, 30);
		PlayerPrefs.SetInt("BestScore", 100000);
		int score = RunAndDie(600);
		UIGameOver over = Find<UIGameOver>();
		Assert.Equal(score.ToString(), over.m_textScore.text);
		Assert.Equal(score.ToString(), over.m_textLevelScore.text);
		// The bar and the saved progress both add the score to the 30 saved before.
		Assert.Equal(30 + score, Bar("m_slider").value);
		Assert.Equal(30 + score, PlayerPrefs.GetFloat(HISTORY));
		Assert.Equal((Singleton<RoomManager>.Instance().GetScoreUnlockNextRoom() - 30 - score) + " to the next room", TextOf(over.transform, "m_textScoreNeeded"));
		// A lower score leaves the saved best of 100000 alone.
		Assert.Equal(100000, PlayerPrefs.GetInt("BestScore"));
		Assert.False(over.transform.Find("PopupGachaRoom").gameObject.activeSelf);

		over.ClickBtnPlayAgain();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Find<UIGameOver>() == null), Errors());
		PlayerPrefs.SetInt("BestScore", 0);
		int second = RunAndDie(400);
		// With the best at 0 the second run's score becomes the best and the best-score label
		// shows.
		Assert.Equal(second, PlayerPrefs.GetInt("BestScore"));
		Assert.True(FindObject("FImageBestScoreLabel") != null);
	}

	[Fact]
	public void AnExactlyFullBarUnlocksRoomAndPlayWithGachaRoomStartsThere()
	{
		Boot();
		RoomManager rooms = Singleton<RoomManager>.Instance();
		int unlocked = rooms.GetUnlockedCount();
		// An exactly full bar unlocks one room, shows it in the gacha-room popup and puts the
		// saved progress back to 0.
		RunAndDie(600, 0);
		Transform popup = Find<UIGameOver>().transform.Find("PopupGachaRoom");
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(unlocked + 1, rooms.GetUnlockedCount());
		// The won room is one of rooms 4, 5 and 8.
		RoomManager.RoomInfo won = rooms.GetRoomList().Single(r => r.m_isUnlocked && (r.m_index == 4 || r.m_index == 5 || r.m_index == 8));
		UIPopupGachaRoom view = popup.GetComponent<UIPopupGachaRoom>();
		Assert.Equal(won.m_name, view.NameText);
		Assert.Equal(won.m_originStory, view.StoryText);
		Assert.True(popup.Find("PlayButton").gameObject.activeSelf);
		Assert.False(popup.Find("ButtonPrize").gameObject.activeSelf);
		Assert.Equal(0f, PlayerPrefs.GetFloat(HISTORY));

		Find<ScoreToUnlockRoom>().PlayWithGachaRoom();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Find<UIGameOver>() == null), Errors());
		foreach (CharacterManager.CharacterInfo c in Chars.GetCharacterList()) c.ClearColdDown();
		StartRun();
		// Playing with the won room makes the next run reach that room.
		Assert.True(RunUntil(() => Game.GetActiveRoom().GetRoomID() == won.m_index, 600), "the next run did not start in the won room");
	}

	[Fact]
	public void ThreeFullBarsWinThreeRooms()
	{
		Boot();
		RoomManager rooms = Singleton<RoomManager>.Instance();
		int unlocked = rooms.GetUnlockedCount();
		for (int i = 0; i < 3; i++)
		{
			// Two short of the next room; RunAndDie asserts a score over 1, so each run fills the
			// bar.
			PlayerPrefs.SetFloat(HISTORY, rooms.GetScoreUnlockNextRoom() - 2);
			RunAndDie(300);
			Assert.True(Find<UIGameOver>().transform.Find("PopupGachaRoom").gameObject.activeSelf, "bar " + i + " won nothing");
			Find<ScoreToUnlockRoom>().PlayWithGachaRoom();
			Assert.True(RunUntil(() => Find<UIMain>() != null && Find<UIGameOver>() == null), Errors());
		}
		Assert.Equal(unlocked + 3, rooms.GetUnlockedCount());
	}

	/// <summary>
	/// At game over the revive screen shows its price and refuses an ad (none loaded) and too few
	/// coins; a revive for coins goes on with the play HUD from the revive point without scoring the
	/// move back, once a run.
	/// </summary>
	[Fact]
	public void TheReviveScreenRevivesForCoinsOnceARun()
	{
		FinishTutorial();
		Boot();
		StartRun();
		Frames(300);
		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(RunUntil(() => Find<UIReviveScreen>() != null, 600), "no revive screen" + Errors());
		UIReviveScreen screen = Find<UIReviveScreen>();
		int score = Game.GetDistance();
		// One coin short of the price; with no video ad loaded the ad button fails too, so the
		// game stays over and the coins are untouched.
		Helper.AddCoin(Global.REVIVE_COST - 1 - Helper.GetCoin());
		screen.ClickBtnReviveAD();
		screen.ClickBtnReviveCoin();
		Frames(2);
		Assert.Equal(Global.REVIVE_COST - 1, Helper.GetCoin());
		Assert.Equal(Global.REVIVE_COST.ToString(), screen.m_textPrice.text);
		Assert.Equal(GameController.eGameState.GAMEOVER, Game.GetCurrentGameState());

		Helper.AddCoin(1);
		screen.ClickBtnReviveCoin();
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.PLAYING, 60), Errors());
		Frames(1);
		Assert.Equal(0, Helper.GetCoin());
		Assert.Null(Find<UIReviveScreen>());
		Assert.True(Shows(Find<UIInfo>(), "GPHUD"));
		// The revive goes on from the revive point with the play HUD, and the score stays where it
		// was at the death.
		Assert.Equal(score, Game.GetDistance());

		Game.GetCharacter().Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.GAMEOVER, 600), Errors());
		Frames(1);
		// A second death in the same run gets no revive screen.
		Assert.Null(Find<UIReviveScreen>());
	}

	[Fact]
	public void SavedProgressAddsTheCharactersBonus()
	{
		Boot();
		CharacterManager.CharacterInfo info = Chars.GetCharacterInfo(Chars.GetSelectedCharacter());
		// One upgrade gives the selected character a positive score bonus.
		info.Upgrade();
		float bonus = info.GetBonusNumber();
		Assert.True(bonus > 0);
		int score = RunAndDie(600);
		// The extra is the score times the bonus percent, cut to a whole number: score 300 with a
		// bonus of 5 gives 15.
		int extra = (int)(score * bonus / 100f);
		Assert.True(extra > 0);
		Assert.Equal(score, Bar("m_slider").value);
		// The main bar shows the bare score, the bonus bar and the saved progress the score plus
		// the extra.
		Assert.Equal(score + extra, Bar("m_sliderBonus").value);
		Assert.Equal(score + extra, PlayerPrefs.GetFloat(HISTORY));
		Assert.Equal((score + extra).ToString(), Find<UIGameOver>().m_textLevelScore.text);
	}
}
