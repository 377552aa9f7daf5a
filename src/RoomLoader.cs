using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the main room and the rooms of a run, each placed at the right edge of the one before, and
/// keeps track of the active, loaded and entered rooms.
/// </summary>
public class RoomLoader : SingletonBehaviour<RoomLoader>
{
	/// <summary>Prefab name of the room to load next, used once.</summary>
	public string nextTargetRoom;
	public int m_difficultyCurveNextIndex;

	private MainRoom m_mainRoom;
	private Room m_activeRoom;
	// the rooms after the main room, left to right
	private List<Room> m_rooms = new List<Room>();
	private List<Room> m_enteredRooms = new List<Room>();
	private Dictionary<string, UnityEngine.Object> m_assets = new Dictionary<string, UnityEngine.Object>();

	// what the main room was told before PlayAgain replaced it
	private RoomManager.RoomInfo m_keptGachaedRoom;
	private bool m_keptGoingToGallery;

	/// <summary>The main room is there at once; onLoaded runs on the next frame.</summary>
	public void LoadMainRoomAsync(Action onLoaded)
	{
		m_mainRoom = ((GameObject)Instantiate(Resources.Load("Rooms/MainRoom"))).GetComponent<MainRoom>();
		m_mainRoom.gachaedRoomInfo = m_keptGachaedRoom;
		m_mainRoom.isGoingToRoomGallery = m_keptGoingToGallery;
		m_keptGachaedRoom = null;
		m_keptGoingToGallery = false;
		StartCoroutine(CallNextFrame(onLoaded));
	}

	private IEnumerator CallNextFrame(Action action)
	{
		yield return null;
		action();
	}

	public MainRoom GetMainRoom()
	{
		return m_mainRoom;
	}

	/// <summary>Loads the room prefabs, one a frame, showing the progress; then onLoaded.</summary>
	public bool LoadRoomAssets(Action onLoaded)
	{
		StartCoroutine(LoadAssets(onLoaded));
		return true;
	}

	public void UpdateRoomAssets(Action onLoaded)
	{
		LoadRoomAssets(onLoaded);
	}

	private IEnumerator LoadAssets(Action onLoaded)
	{
		GameController gc = SingletonBehaviour<GameController>.Instance();
		UILoading loading = gc.StartLoading();
		bool started = loading != null;
		List<RoomManager.RoomInfo> rooms = Singleton<RoomManager>.Instance().GetRoomList();
		yield return null;
		for (int i = 0; i < rooms.Count; i++)
		{
			string path = "Rooms/" + rooms[i].m_prefabName;
			if (!m_assets.ContainsKey(path))
			{
				ResourceRequest request = Resources.LoadAsync(path);
				while (!request.isDone)
				{
					yield return null;
				}
				m_assets[path] = request.asset;
			}
			if (loading)
			{
				loading.SetProgress(Mathf.CeilToInt(100f * (i + 1) / rooms.Count));
			}
		}
		if (started)
		{
			gc.StopLoading();
		}
		onLoaded();
	}

	public void LoadNextRoom(int count)
	{
		StartCoroutine(InnerLoadNextRoom(count));
	}

	/// <summary>
	/// Places rooms, one a frame, until count rooms follow the active one; a transition room does not
	/// count, so a room always follows it.
	/// </summary>
	public IEnumerator InnerLoadNextRoom(int count)
	{
		int ahead = m_rooms.Count - 1 - m_rooms.IndexOf(m_activeRoom);
		while (ahead < count)
		{
			RoomManager.RoomInfo info = SingletonBehaviour<RoomOrderLogic>.Instance().PickNextRoom(nextTargetRoom, m_rooms);
			nextTargetRoom = null;
			Room last = m_rooms.Count > 0 ? m_rooms[m_rooms.Count - 1] : m_mainRoom;
			Room room = Spawn(info, last.GetRightEdge());
			RoomBase roomBase = room as RoomBase;
			if (roomBase != null)
			{
				roomBase.m_difficultyIndex = m_difficultyCurveNextIndex++;
			}
			m_rooms.Add(room);
			if (!(room is TransitionRoom))
			{
				ahead++;
			}
			yield return null;
		}
	}

	private Room Spawn(RoomManager.RoomInfo info, Vector3 position)
	{
		string path = "Rooms/" + info.m_prefabName;
		UnityEngine.Object asset;
		if (!m_assets.TryGetValue(path, out asset))
		{
			asset = m_assets[path] = Resources.Load(path);
		}
		return ((GameObject)Instantiate(asset, position, Quaternion.identity)).GetComponent<Room>();
	}

	public void SetDifficultyCurveIndex(int index)
	{
		m_difficultyCurveNextIndex = index;
	}

	public void SetActiveRoom(Room room)
	{
		m_activeRoom = room;
	}

	public Room GetActiveRoom()
	{
		return m_activeRoom;
	}

	public Room GetNextRoom()
	{
		int next = m_rooms.IndexOf(m_activeRoom) + 1;
		return next < m_rooms.Count ? m_rooms[next] : null;
	}

	public TransformRoom GetTransformRoom()
	{
		Transform child = m_activeRoom != null ? m_activeRoom.transform.FindChild("TransformRoom") : null;
		return child != null ? child.GetComponent<TransformRoom>() : null;
	}

	public void AddEnteredRoom(Room room)
	{
		if (!m_enteredRooms.Contains(room))
		{
			m_enteredRooms.Add(room);
		}
	}

	/// <summary>Destroys the entered rooms but the active one and the main room.</summary>
	public void DestroyEnteredRoom()
	{
		List<Room> kept = new List<Room>();
		foreach (Room room in m_enteredRooms)
		{
			if (ReferenceEquals(room, m_activeRoom) || ReferenceEquals(room, m_mainRoom))
			{
				kept.Add(room);
				continue;
			}
			m_rooms.Remove(room);
			Destroy(room.gameObject);
		}
		m_enteredRooms = kept;
	}

	/// <summary>Destroys every loaded room, the main room too.</summary>
	public void DestroyLoadedRoom()
	{
		DestroyRooms(0);
		if (m_mainRoom != null)
		{
			m_keptGachaedRoom = m_mainRoom.gachaedRoomInfo;
			m_keptGoingToGallery = m_mainRoom.isGoingToRoomGallery;
		}
		DestroyMainRoom();
		m_enteredRooms.Clear();
		m_activeRoom = null;
	}

	private void DestroyRooms(int from)
	{
		for (int i = m_rooms.Count - 1; i >= from; i--)
		{
			Destroy(m_rooms[i].gameObject);
			m_enteredRooms.Remove(m_rooms[i]);
			m_rooms.RemoveAt(i);
		}
	}

	public void DestroyMainRoom()
	{
		if (m_mainRoom != null)
		{
			Destroy(m_mainRoom.gameObject);
		}
		m_enteredRooms.Remove(m_mainRoom);
		m_mainRoom = null;
	}

	/// <summary>Replaces the active room with a fresh copy at the same place (a revive).</summary>
	public void ReloadActiveRoom()
	{
		RoomBase old = m_activeRoom as RoomBase;
		if (old == null)
		{
			return;
		}
		RoomBase fresh = (RoomBase)Spawn(Singleton<RoomManager>.Instance().GetRoomInfo(old.GetRoomID()), old.transform.position);
		fresh.m_difficultyIndex = old.m_difficultyIndex;
		m_rooms[m_rooms.IndexOf(old)] = fresh;
		m_enteredRooms.Remove(old);
		Destroy(old.gameObject);
		m_activeRoom = fresh;
	}

	/// <summary>Drops the rooms after the main room and starts the difficulty again.</summary>
	public void Init()
	{
		DestroyRooms(0);
		m_activeRoom = m_mainRoom;
		m_difficultyCurveNextIndex = 0;
		nextTargetRoom = null;
	}

	/// <summary>Drops the rooms after the active room and loads the next one again.</summary>
	public void Reload()
	{
		DestroyRooms(m_rooms.IndexOf(m_activeRoom) + 1);
		LoadNextRoom(1);
	}
}
