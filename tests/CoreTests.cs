using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : GameTest
{
	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	static Text HudText(string field)
	{
		return Field<Text>(Find<UIInfo>(), field);
	}

	[Fact]
	public void HudTextsFollowCoinsKeysAndScoreMultiplier()
	{
		// A saved game with Tally (130, whose skill adds 1 to the multiplier) selected.
		PlayerPrefs.SetString("CharacterManager.130", "1,1,0,0");
		PlayerPrefs.SetInt("CharacterManager.Selected", 130);
		Boot();
		Assert.Equal("4X", HudText("m_textScoreMultipler").text);

		Helper.AddCoin(-30);
		Assert.Equal("70", HudText("m_textCoinCount").text);
		Assert.Equal("70", HudText("m_textGPCoinCount").text);
		Helper.AddCoin(5);
		Assert.Equal("75", HudText("m_textCoinCount").text);

		Singleton<UserData>.Instance().Keys = 2;
		Assert.Equal("2", HudText("m_textKeyCount").text);
		Assert.Equal("2", HudText("m_textGPKeyCount").text);
	}

	[Fact]
	public void CountDownShowsThreeTwoOneZeroOnePerSecondThenHides()
	{
		Boot();
		Text text = HudText("m_textCountDown");
		Find<UIInfo>().StartCountDown(3);
		var shown = new List<string>();
		int frames = 0;
		while (text.gameObject.activeInHierarchy && frames < 400)
		{
			if (shown.Count == 0 || shown[shown.Count - 1] != text.text) shown.Add(text.text);
			Frames(1);
			frames++;
		}
		Assert.Equal(new[] { "3", "2", "1" }, shown);
		Assert.Equal("0", text.text);
		Assert.False(text.gameObject.activeSelf);
		Assert.InRange(frames, 178, 184);
	}

	[Fact]
	public void LoadingTextFormatsItsProgress()
	{
		Boot();
		UILoading loading = SingletonBehaviour<UIManager>.Instance().LoadUI("UILoading").GetComponent<UILoading>();
		Frames(1);
		Text text = Field<Text>(loading, "m_loadingText");
		loading.SetProgress(50);
		Assert.Equal("Loading...50%", text.text);
		loading.SetProgress("Rooms");
		Assert.Equal("Loading...Rooms", text.text);
		loading.SetProgress("Rooms ", 1, 3);
		Assert.Equal("Loading...Rooms 34%", text.text);
		loading.SetProgress(50, 2, 4);
		Assert.Equal("Loading...50%(2/4)", text.text);
		loading.ClearProgress();
		Assert.Equal("Loading...", text.text);
	}

	[Fact]
	public void MessageShowsTitleAndContentWithTheirSizes()
	{
		GameObject go = new GameObject("UIMessage");
		go.SetActive(false);
		Text title = new GameObject("Title").AddComponent<Text>();
		Text content = new GameObject("Content").AddComponent<Text>();
		title.text = "stale";
		content.fontSize = 40;
		UIMessage message = go.AddComponent<UIMessage>();
		typeof(UIMessage).GetField("m_textTitle", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(message, title);
		typeof(UIMessage).GetField("m_textContent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(message, content);
		go.SetActive(true);
		Assert.Equal("", title.text);
		Assert.Equal(20, content.fontSize);

		message.SetTitle("Out of coins", 32);
		message.SetContent("Watch a video for more?");
		Assert.Equal("Out of coins", title.text);
		Assert.Equal(32, title.fontSize);
		Assert.Equal("Watch a video for more?", content.text);
		Assert.Equal(20, content.fontSize);
	}

	[Fact]
	public void FrameRateDropsTo30InPauseAndSideViewsAndStaysThereWithBatterySaving()
	{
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

		PlayerPrefs.SetInt("Main.BatterySaving", 1);
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Find<UIInfo>().ClickBtnPauseInGameplay();
		Assert.Equal(GameController.eGameState.PLAYING, Game.GetCurrentGameState());
		Assert.Equal(30, Application.targetFrameRate);
	}
}
