/// <summary>
/// Takes the player events of GameController and the gacha; nothing in the project listens to them.
/// </summary>
public class PlayerEventMgr
{
	public void SendEvent(PlayerEventParam param)
	{
	}
}
