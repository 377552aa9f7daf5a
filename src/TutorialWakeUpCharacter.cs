/// <summary>
/// The wake-up lesson's state. The lesson's own script (not in the project) sets IsRunning and
/// raises Begin when it starts and End when it is done; nothing else raises them.
/// </summary>
public static class TutorialWakeUpCharacter
{
	public static event System.Action Begin;
	public static event System.Action End;
	public static bool IsRunning;
}
