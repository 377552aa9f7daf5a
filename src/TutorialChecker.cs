using UnityEngine;

public static class TutorialChecker
{
	private const string FIRST_GACHAED_ROOM_KEY = "TutorialChecker.FirstGachaedRoom";

	/// <summary>Counts the teaching popup in the tutorial's analytics funnel.</summary>
	public static void OnUITeachInRoomShow()
	{
		StatisticsAnalytics.CustomEvent("Tutorial_TeachInRoom");
	}

	/// <summary>Saves the prefab name of the room won before the room gallery lesson.</summary>
	public static void SetFirstGachaedRoom(string prefabName)
	{
		PlayerPrefs.SetString(FIRST_GACHAED_ROOM_KEY, prefabName);
		PlayerPrefs.Save();
	}
}
