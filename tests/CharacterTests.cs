/*
 * Drives the game through the GameTest helpers to check characters: choosing one in the main room,
 * a run's score, jump and death, the revive skill and paid revives, the rest that follows a death,
 * upgrades and the random draw. Most checks read the shared CharacterManager singleton, while a
 * fresh CharacterManager built inside a test reloads what was saved to PlayerPrefs, which is how
 * persistence is checked. Setup such as Choose or FinishTutorial goes before Boot; tests that play
 * then call StartRun, step with Frames or RunUntil and read HUD texts through Hud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests : GameTest
{
	/// <summary>
	/// Read anew on every use, so every assertion sees the singleton the booted game uses.
	/// </summary>
	static CharacterManager Characters { get { return Singleton<CharacterManager>.Instance(); } }

	/// <summary>
	/// Looks a child up under the UIInfo object by slash path and returns its text without
	/// surrounding spaces; a path that is not there fails with a null reference.
	/// </summary>
	static string Hud(string path)
	{
		return Find<UIInfo>().transform.Find(path).GetComponent<Text>().text.Trim();
	}

	/// <summary>
	/// The HUD multiplier equals this count, plus one while character 130 is selected.
	/// </summary>
	static int RoomsMultiple { get { return Helper.GetRoomManager().GetUnlockedCount(); } }

	/// <summary>Picks a character before the game starts, as a saved game would have it.</summary>
	static void Choose(int id)
	{
		Characters.Unlock(id);
		Characters.SetSelectedCharacter(id);
	}

	/// <summary>
	/// Read anew each time because a revive swaps in a new character object.
	/// </summary>
	static CharacterBase Runner { get { return Game.GetCharacter(); } }

	[Fact]
	public void ChoosingACharacterInTheMainRoom()
	{
		Boot();
		Characters.Unlock(106);
		Characters.Unlock(130);
		UIMain main = Find<UIMain>();
		// A fresh save starts on 110.
		Assert.Equal(110, Runner.GetCharacterID());

		main.BtnNextChar(); // 120 is locked
		Assert.Equal(130, Runner.GetCharacterID());
		// The static last-selected index follows every change of character.
		Assert.Equal(130, CharacterManager.LastSelectedCharIndex);
		Assert.Equal((RoomsMultiple + 1) + "X", Hud("Multiplier"));
		// The runner object for 130 is named Tally.
		Assert.Same(Runner.gameObject, FindObject("Tally"));

		main.BtnNextChar(); // 141 is locked; the walk wraps from 150 to 106
		Assert.Equal(106, Runner.GetCharacterID());
		Assert.Equal(106, CharacterManager.LastSelectedCharIndex);
		// Without 130's extra point the multiplier falls back to the bare room count.
		Assert.Equal(RoomsMultiple + "X", Hud("Multiplier"));

		// Going back wraps to the end of the list, skips the locked 150 and 141 and lands on 130.
		main.BtnPreviousChar(); // wraps from 106 to 150
		Assert.Equal(130, Runner.GetCharacterID());

		var shown = new HashSet<int>();
		// Random picks stay among the three unlocked characters; twelve picks must show more than
		// one of them.
		for (int i = 0; i < 12; i++)
		{
			main.BtnRandomChar();
			Assert.Contains(Runner.GetCharacterID(), new[] { 110, 106, 130 });
			Assert.Equal(Runner.GetCharacterID(), CharacterManager.LastSelectedCharIndex);
			shown.Add(Runner.GetCharacterID());
		}
		Assert.True(shown.Count > 1);
		int drawn = Runner.GetCharacterID();
		Frames(120);
		// After the stage settles, the main room and a manager reloaded from the save both hold
		// the last drawn character.
		Assert.Equal(drawn, Find<MainRoom>().CurrentCharacterInfo.m_index);
		Assert.Equal(drawn, new CharacterManager().GetSelectedCharacter());
	}

	[Fact]
	public void ARunScoresDistanceJumpsAndEndsInARest()
	{
		// Finishing the tutorial before Boot makes this an ordinary run.
		FinishTutorial();
		Boot();
		StartRun();
		CharacterBase runner = Runner;
		float x0 = runner.transform.position.x;
		Frames(60);
		int score = int.Parse(Hud("Score/Count"));
		Frames(60);
		Assert.True(runner.transform.position.x > x0 + 5f);
		// Both the x position and the HUD score have grown, and the score was already positive
		// after 60 frames.
		Assert.True(int.Parse(Hud("Score/Count")) > score && score > 0);

		float y0 = runner.transform.position.y;
		// An upward push of 500; ten frames later the character is over half a unit higher.
		Game.CharacterJump(new Vector2(0f, 500f));
		Frames(10);
		Assert.True(runner.transform.position.y > y0 + 0.5f);

		runner.Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(runner.IsDead());
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.GAMEOVER), Errors());
		CharacterManager.CharacterInfo info = Characters.GetCharacterInfo(110);
		Assert.True(info.IsColdDown());
		// A death puts the starter to rest for about 60 seconds, which the stage shows as a
		// countdown starting 0:5.
		Assert.InRange(info.GetColdDownRemainingTime(), 55f, 60f);
		Assert.True(RunUntil(() => Find<CharStage>().GetComponentsInChildren<Text>().Any(t => t.text.StartsWith("0:5")), 180));

		// the next run starts with the resting starter on stage, asking to wake it
		Game.PlayAgain();
		Assert.True(RunUntil(() => Find<UIMain>() != null && Runner != null), "no main room after the rest" + Errors());
		Assert.Equal(110, Runner.GetCharacterID());
	}

	[Fact]
	public void ReviveSkillOnceARunThenNormalAndReaperRevives()
	{
		// 120 has the skill that takes a death and revives the character.
		Choose(120);
		Boot();
		StartRun();
		Frames(60);
		CharacterBase first = Runner;
		first.Die(CharacterBase.eCharacterDeathCause.SPIKE);
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.REVIVE_FOR_SKILL), "the skill did not take the death" + Errors());
		// The dead body stays in the scene under the name Phoenix_Old.
		Assert.Equal("Phoenix_Old", first.name);
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.PLAYING), Errors());
		AssertRunsAgain(first);

		CharacterBase second = Runner;
		second.Die(CharacterBase.eCharacterDeathCause.SPIKE);
		// The skill works once a run, so the second death goes to game over.
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.GAMEOVER), "the skill revived twice" + Errors());

		Game.ReviveGameForNormal();
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.PLAYING), Errors());
		AssertRunsAgain(second);

		CharacterBase third = Runner;
		// The third death uses the laser cause and is revived by the reaper revive.
		third.Die(CharacterBase.eCharacterDeathCause.LASER);
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.GAMEOVER), Errors());
		Game.ReviveGameForReaper();
		Assert.True(RunUntil(() => Game.GetCurrentGameState() == GameController.eGameState.PLAYING), Errors());
		AssertRunsAgain(third);
	}

	static void AssertRunsAgain(CharacterBase dead)
	{
		CharacterBase runner = Runner;
		// A revive builds a new character object with the same id, alive, not resting, and back
		// under control within 120 frames.
		Assert.NotSame(dead, runner);
		Assert.Equal(120, runner.GetCharacterID());
		Assert.False(runner.IsDead());
		Assert.False(Characters.GetCharacterInfo(120).IsColdDown());
		Assert.True(RunUntil(() => !runner.IsNotControl(), 120));
		float x = runner.transform.position.x;
		Frames(30);
		Assert.True(runner.transform.position.x > x + 1f);
		// The new object takes the name Phoenix.
		Assert.Same(runner.gameObject, FindObject("Phoenix"));
	}

	[Fact]
	public void RestLastsItsTimeSurvivesARestartAndEnds()
	{
		CharacterManager.CharacterInfo rookie = Characters.GetCharacterInfo(110);
		CharacterManager.CharacterInfo rainbow = Characters.GetCharacterInfo(141);
		Characters.Unlock(141);
		rookie.StartColdDown();
		Assert.True(rookie.IsColdDown());
		Assert.InRange(rookie.GetColdDownRemainingTime(), 59f, 60f);
		// While 110 rests, 141 is the only other unlocked character, so every available pick is
		// 141.
		for (int i = 0; i < 10; i++) Assert.Same(rainbow, Characters.GetRandomAvailableCharacter());
		rainbow.StartColdDown();
		// Rest lengths differ per character: 60 seconds for 110, 180 for 141.
		Assert.InRange(rainbow.GetColdDownRemainingTime(), 179f, 180f);

		var updates = new List<float>();
		rookie.OnCoolDownUpdate += updates.Add;
		Frames(130);
		// Over 130 frames the rest reports twice, each time with 58 to 60 seconds left.
		Assert.Equal(2, updates.Count);
		Assert.All(updates, t => Assert.InRange(t, 58f, 60f));

		// A manager built again from the save still sees the rest, so the rest survives a restart.
		CharacterManager restarted = new CharacterManager();
		Assert.True(restarted.GetCharacterInfo(110).IsColdDown());
		Assert.InRange(restarted.GetCharacterInfo(110).GetColdDownRemainingTime(), 58f, 60f);

		rookie.ClearColdDown();
		Assert.False(rookie.IsColdDown());
		Assert.Equal(0f, rookie.GetColdDownRemainingTime());
		// Clearing is saved as well.
		Assert.False(new CharacterManager().GetCharacterInfo(110).IsColdDown());

		// a rest whose end time has passed is over
		PlayerPrefs.SetString("CharacterManager.141", "1,1,0," + DateTime.UtcNow.AddSeconds(-1).Ticks);
		Assert.False(new CharacterManager().GetCharacterInfo(141).IsColdDown());
	}

	[Fact]
	public void UpgradeRaisesBonusThenSkinUpToMaxLevel()
	{
		CharacterManager.CharacterInfo sprout = Characters.GetCharacterInfo(106);
		// A locked character cannot upgrade and stays at level 1.
		Assert.False(sprout.IsUpgradeable());
		Assert.False(sprout.Upgrade()._isSucceed);
		Assert.Equal(1, sprout.level);

		Characters.Unlock(106);
		// Each upgrade's expected kind, skin index and total bonus: two bonus steps of 5, then a
		// skin step that brings the bonus to 20.
		var expected = new[]
		{
			(CharacterManager.eUpgradeCategory.UPGRADE_BONUS, 0, 5f),
			(CharacterManager.eUpgradeCategory.UPGRADE_BONUS, 0, 10f),
			(CharacterManager.eUpgradeCategory.UPGRADE_SKIN, 1, 20f),
		};
		foreach (var (category, skin, bonus) in expected)
		{
			float before = sprout.GetBonusNumber();
			CharacterManager.UpgradeResult r = sprout.Upgrade();
			Assert.True(r._isSucceed);
			Assert.Equal(category, r._uc);
			Assert.Equal(skin, r._upgradedSkinIndex);
			Assert.Equal(skin, sprout.SelectedSkinIndex);
			Assert.Equal(bonus, sprout.GetBonusNumber());
			Assert.Equal(before, sprout.GetPreviousBonusNumber());
		}
		Assert.True(sprout.IsMaxLevel());
		Assert.False(sprout.IsUpgradeable());
		Assert.False(sprout.Upgrade()._isSucceed);
		// Three upgrades from level 1 give level 4, the maximum, after which nothing more
		// succeeds.
		Assert.Equal(4, Characters.GetSkillLevel(106));
		Assert.Equal(20f, sprout.GetBonusNumber());

		CharacterManager.CharacterInfo saved = new CharacterManager().GetCharacterInfo(106);
		Assert.Equal(4, saved.level);
		Assert.Equal(1, saved.SelectedSkinIndex);
		Assert.True(saved.IsMaxLevel());
	}

	[Fact]
	public void RandomDrawGivesEachUnlockedCharacterOnceARound()
	{
		// With only 110 unlocked every draw gives 110.
		Assert.Equal(110, Characters.GetRandomCharacter().m_index); // the only unlocked one
		foreach (CharacterManager.CharacterInfo c in Characters.GetCharacterList()) Characters.Unlock(c.m_index);
		Characters.ResetRandomCharList();
		int all = Characters.GetCharacterList().Count;
		for (int round = 0; round < 3; round++)
		{
			var drawn = Enumerable.Range(0, all).Select(_ => Characters.GetRandomCharacter().m_index).ToList();
			// After a reset each round of as many draws as there are characters gives every one
			// exactly once.
			Assert.Equal(all, drawn.Distinct().Count());
		}

		Characters.GetRandomCharacter();
		Characters.GetRandomCharacter();
		// Resetting two draws into a round starts a whole new round.
		Characters.ResetRandomCharList();
		Assert.Equal(all, Enumerable.Range(0, all).Select(_ => Characters.GetRandomCharacter().m_index).Distinct().Count());
	}
}
