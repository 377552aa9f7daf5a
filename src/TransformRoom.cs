using UnityEngine;

/// <summary>
/// The walls that close over a room while it loads (InRoom) and open again (OutRoom). A child of every
/// RoomBase; it watches no character itself.
/// </summary>
public class TransformRoom : Room
{
	public enum RoomStatus
	{
		Wait,
		InRoom,
		OutRoom,
	}

	protected override bool WatchesCharacter
	{
		get { return false; }
	}

	public void SetStatus(RoomStatus status)
	{
		GetComponent<Animator>().Play(status.ToString());
	}
}
