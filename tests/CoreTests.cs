/*
 * Checks that HUD texts follow coins, keys and the score multiplier, and that the target frame
 * rate is 60 in play and in the main view, 30 in the side views and in pause, and 30 throughout
 * once battery saving is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : GameTest
{
	static string Hud(string path)
	{
		return Find<UIInfo>().transform.Find(path).GetComponent<Text>().text;
	}

	[Fact]
	public void HudTextsFollowCoinsKeysAndScoreMultiplier()
	{
		// A saved game with Tally (130, whose skill adds 1 to the multiplier) selected.
		PlayerPrefs.SetString("CharacterManager.130", "1,1,0,0");
		PlayerPrefs.SetInt("CharacterManager.Selected", 130);
		Boot();
		// 4X is the three rooms of a fresh save plus one for 130.
		Assert.Equal("4X", Hud("Multiplier"));

		// The start balance is 100, so taking 30 leaves 70 in both the main-room and the play HUD.
		Helper.AddCoin(-30);
		Assert.Equal("70", Hud("MRHUD/CoinInfo/Count"));
		Assert.Equal("70", Hud("GPHUD/Coins/Count"));

		Singleton<UserData>.Instance().Keys = 2;
		Assert.Equal("2", Hud("MRHUD/KeyInfo/Count"));
		Assert.Equal("2", Hud("GPHUD/Keys/Count"));
	}

	[Fact]
	public void FrameRateDropsTo30InPauseAndSideViewsAndStaysThereWithBatterySaving()
	{
		FinishTutorial();
		Boot();
		UIMain main = Find<UIMain>();
		Assert.Equal(60, Application.targetFrameRate);
		main.MoveCamera();
		Assert.Equal(30, Application.targetFrameRate);
		main.MoveCameraBack();
		Assert.Equal(60, Application.targetFrameRate);
		main.MoveCameraDown();
		Assert.Equal(30, Application.targetFrameRate);
		main.MoveCameraBack();
		Assert.Equal(60, Application.targetFrameRate);

		StartRun();
		Assert.Equal(60, Application.targetFrameRate);
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Assert.Equal(30, Application.targetFrameRate);
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Assert.Equal(60, Application.targetFrameRate);

		// Set before a pause and unpause, battery saving keeps 30 even while playing.
		PlayerPrefs.SetInt("Main.BatterySaving", 1);
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Assert.Equal(GameController.eGameState.PLAYING, Game.GetCurrentGameState());
		Assert.Equal(30, Application.targetFrameRate);
	}
}
