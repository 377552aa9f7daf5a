using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerSeesTheComicThenTheMainRoom()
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
		Assert.Null(Find<UIComic>());
		Assert.NotNull(Find<UIInfo>());
		Assert.True(SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP));
		Assert.Equal(GameController.eGameState.INIT, Game.GetCurrentGameState());
	}
}
