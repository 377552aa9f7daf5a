using UnityEngine;

/// <summary>
/// A bonus room: its coins go to the player when the character is inside.
/// </summary>
public class RewardRoom : RoomBase
{
	[SerializeField] private int m_coins = 10;

	public override void OnEnterRoomLoad()
	{
		base.OnEnterRoomLoad();
		Helper.AddCoin(m_coins);
	}
}
