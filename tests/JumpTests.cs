using StandIn;
using UnityEngine;
using Xunit;

public class JumpTests : GameTest
{
	static void Hold(int frames)
	{
		Player.Pressed = true;
		Frames(frames);
		Player.Pressed = false;
	}

	/// <summary>The runner's highest rise over the next frames.</summary>
	static float Rise(int frames)
	{
		Transform runner = Game.GetCharacter().transform;
		float floor = runner.position.y, top = floor;
		for (int i = 0; i < frames; i++)
		{
			Frames(1);
			top = Mathf.Max(top, runner.position.y);
		}
		return top - floor;
	}

	[Fact]
	public void APressLetGoInARunJumpsAndLandsTheHigherTheLongerItIsHeld()
	{
		FinishTutorial();
		Boot();
		StartRun();
		CharacterBase runner = Game.GetCharacter();
		Assert.True(RunUntil(() => runner.transform.position.x > 13f && !runner.IsNotControl()), Errors());
		float floor = runner.transform.position.y;

		// no jump from a press made in a pause and let go in the run, nor made in the run and let go in a pause
		UIInfo info = Find<UIInfo>();
		info.ClickBtnPauseInGameplay();
		Player.Pressed = true;
		Frames(1);
		info.ClickBtnPauseInGameplay();
		Frames(1);
		Player.Pressed = false;
		Frames(1);
		Hold(1);
		info.ClickBtnPauseInGameplay();
		Frames(1);
		info.ClickBtnPauseInGameplay();
		Assert.Equal(0f, Rise(30));

		Hold(1);
		float tap = Rise(60);
		Assert.Equal(floor, runner.transform.position.y, 3);
		Hold(18);
		Assert.True(tap > 0.5f && Rise(50) > tap + 1f, "tap " + tap);
	}
}
