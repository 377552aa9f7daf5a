using System;

/// <summary>
/// Hands each player event to the listeners of OnEvent.
/// </summary>
public class PlayerEventMgr
{
	public event Action<PlayerEventParam> OnEvent;

	public void SendEvent(PlayerEventParam param)
	{
		if (OnEvent != null)
		{
			OnEvent(param);
		}
	}
}
