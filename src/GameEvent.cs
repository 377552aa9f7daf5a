/// <summary>
/// Kinds of game event that GameEventMgr.SendEvent takes: a restart and entering a room.
/// </summary>
public enum GameEvent
{
	GE_RESTART,
	GE_ENTERROOM,
}
