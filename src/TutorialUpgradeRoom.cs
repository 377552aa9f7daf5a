/// <summary>True while a room draw is being resolved and has not turned out to be an upgrade.</summary>
public static class TutorialUpgradeRoom
{
	public static bool CannotRunning;
}
