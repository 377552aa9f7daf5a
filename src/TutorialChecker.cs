/// <summary>
/// The tutorial's checkpoints. The lessons they check are not in the project, so they do nothing.
/// </summary>
public static class TutorialChecker
{
	public static void OnUITeachInRoomShow()
	{
	}

	public static void SetFirstGachaedRoom(string prefabName)
	{
	}
}
