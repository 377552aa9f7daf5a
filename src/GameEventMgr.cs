/// <summary>
/// Takes GameController's game events; nothing in the project listens to them.
/// </summary>
public class GameEventMgr
{
	public void SendEvent(GameEvent e, GameEventParam param)
	{
	}
}
