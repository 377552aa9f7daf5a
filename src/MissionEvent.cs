/// <summary>
/// What a mission counts (the event column of Resources/missions.txt).
/// </summary>
public enum MissionEvent
{
	EnterRoom,
	GetRoom,
}
