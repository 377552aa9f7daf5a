/// <summary>
/// Payload for PlayerEventMgr.SendEvent: the player event and one integer parameter.
/// </summary>
public class PlayerEventParam
{
	public RoDPlayerEvent pe;
	public int paramN;
}
