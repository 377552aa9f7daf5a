using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Which room comes next, and the bookkeeping of the rooms entered and passed.
/// </summary>
public class RoomOrderLogic : SingletonBehaviour<RoomOrderLogic>
{
	/// <summary>After every this many rooms entered in a run a transition or reward room follows.</summary>
	private const int SPECIAL_ROOM_EVERY = 4;

	/// <summary>Nothing to keep: the rooms entered in the run are GameController's count (GetEnteredRoom).</summary>
	public void OnEnterRoom(RoomBase room)
	{
	}

	public void OnExitRoom(RoomBase room)
	{
		RoomManager manager = Singleton<RoomManager>.Instance();
		RoomManager.RoomInfo info = manager.GetRoomInfo(room.GetRoomID());
		if (!info.IsPassed)
		{
			info.IsPassed = true;
			manager.Save();
		}
		Global.PassRoomCount++;
	}

	/// <summary>
	/// The target room (a prefab name) when there is one, else the first init room neither passed nor
	/// already placed, else a random unlocked room other than the last placed one.
	/// </summary>
	public RoomManager.RoomInfo PickNextRoom(string target, List<Room> placed)
	{
		List<RoomManager.RoomInfo> rooms = Singleton<RoomManager>.Instance().GetRoomList();
		RoomManager.RoomInfo pick = rooms.Find(r => r.m_prefabName == target);
		if (pick == null)
		{
			pick = rooms.Find(r => r.IsInitRoom && !r.IsPassed && !placed.Exists(p => p.GetRoomID() == r.m_index));
		}
		if (pick != null)
		{
			return pick;
		}

		Room last = placed.Count > 0 ? placed[placed.Count - 1] : null;
		int lastID = last != null ? last.GetRoomID() : 0;
		int entered = SingletonBehaviour<GameController>.Instance().GetEnteredRoom();
		bool special = entered > 0 && entered % SPECIAL_ROOM_EVERY == 0 && !(last is TransitionRoom || last is RewardRoom);
		List<RoomManager.RoomInfo> choices = rooms.FindAll(r => r.m_isUnlocked && (r.m_kind != "Room") == special && r.m_index != lastID);
		return choices[Random.Range(0, choices.Count)];
	}
}
