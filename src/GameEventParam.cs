/// <summary>
/// Payload that goes with a game event to GameEventMgr.SendEvent, carrying one integer.
/// </summary>
public class GameEventParam
{
	public int _nParam;
}
