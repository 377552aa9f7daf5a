using System;

/// <summary>
/// Hands each game event to the listeners of OnEvent.
/// </summary>
public class GameEventMgr
{
	public event Action<GameEvent, GameEventParam> OnEvent;

	public void SendEvent(GameEvent e, GameEventParam param)
	{
		if (OnEvent != null)
		{
			OnEvent(e, param);
		}
	}
}
