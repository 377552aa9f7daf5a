using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rooms of the game, from Resources/rooms.txt, with their saved progress.
/// The first rooms, which carry a tutorial message key, are the init (tutorial) rooms.
/// </summary>
public class RoomManager
{
	public enum UpgradeCode
	{
		None,
		LevelUp,
	}

	public class UpgradeRes
	{
		public bool _succeed;
		public UpgradeCode _uc;
	}

	public class RoomInfo
	{
		public int m_index;
		public string m_name;
		public string m_enName;
		public string m_prefabName;
		public bool m_isUnlocked;
		public string m_originStory;
		public string Action;
		public int CoinLevel;
		public int RoomLevel;
		public bool IsPassed;
		public bool IsRevivedTutorial;
		public string TutorialMessageKey;
		public string TeachAniName;

		/// <summary>Room, Transition or Reward.</summary>
		public string m_kind;
		public bool m_unlockable;
		public int m_maxLevel;

		public bool IsInitRoom
		{
			get { return TutorialMessageKey.Length > 0; }
		}

		public bool IsUnlockable()
		{
			return m_unlockable && RoomLevel < m_maxLevel;
		}

		public bool IsUpgradeable()
		{
			return m_isUnlocked && RoomLevel < m_maxLevel;
		}

		public bool Unlock()
		{
			if (m_isUnlocked || !IsUnlockable())
			{
				return false;
			}
			m_isUnlocked = true;
			return true;
		}

		/// <summary>A level up also raises the coin level.</summary>
		public UpgradeRes Upgrade()
		{
			UpgradeRes res = new UpgradeRes();
			if (IsUpgradeable())
			{
				RoomLevel++;
				CoinLevel++;
				res._succeed = true;
				res._uc = UpgradeCode.LevelUp;
				Singleton<RoomManager>.Instance().Save();
			}
			return res;
		}
	}

	private const string KEY = "RoomManager.";
	private List<RoomInfo> m_rooms;

	public RoomManager()
	{
		Load(true);
	}

	private void Load(bool readSaved)
	{
		m_rooms = new List<RoomInfo>();
		foreach (string[] f in Helper.ReadRows("rooms"))
		{
			RoomInfo info = new RoomInfo();
			info.m_index = int.Parse(f[0]);
			info.m_name = f[1];
			info.m_enName = f[2];
			info.m_prefabName = f[3];
			info.m_kind = f[4];
			info.m_isUnlocked = f[5] == "1";
			info.m_unlockable = f[6] == "1";
			info.m_maxLevel = int.Parse(f[7]);
			info.CoinLevel = int.Parse(f[8]);
			info.RoomLevel = 1;
			info.m_originStory = f[9];
			info.Action = f[10];
			info.TutorialMessageKey = f[11];
			info.TeachAniName = f[12];
			// Only the init rooms teach; the others count as passed.
			info.IsPassed = !info.IsInitRoom;

			// saved: unlocked,level,coin level,passed,revived
			string saved = readSaved ? PlayerPrefs.GetString(KEY + info.m_index, "") : "";
			if (saved.Length > 0)
			{
				string[] s = saved.Split(',');
				info.m_isUnlocked = s[0] == "1";
				info.RoomLevel = int.Parse(s[1]);
				info.CoinLevel = int.Parse(s[2]);
				info.IsPassed = s[3] == "1";
				info.IsRevivedTutorial = s[4] == "1";
			}
			m_rooms.Add(info);
		}
	}

	public RoomInfo GetRoomInfo(int id)
	{
		return m_rooms.Find(r => r.m_index == id);
	}

	public List<RoomInfo> GetRoomList()
	{
		return m_rooms;
	}

	/// <summary>Unlocked playing rooms (transition and reward rooms left out).</summary>
	public int GetUnlockedCount()
	{
		return m_rooms.FindAll(r => r.m_isUnlocked && r.m_kind == "Room").Count;
	}

	public bool Unlock(int id)
	{
		RoomInfo info = GetRoomInfo(id);
		if (!info.Unlock())
		{
			return false;
		}
		Save();
		SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectUnlockedRoomsNumberChange>().Notify();
		return true;
	}

	/// <summary>The score the game-over bar must reach to win the next room: 100 more per unlocked room.</summary>
	public int GetScoreUnlockNextRoom()
	{
		return 100 * (GetUnlockedCount() + 1);
	}

	public string GetCoinLevelText(int level)
	{
		return TextHelper.Text("TXT_COIN_LEVEL_" + level);
	}

	/// <summary>True once every init room is passed.</summary>
	public bool IsPausedInitRooms()
	{
		return !m_rooms.Exists(r => r.IsInitRoom && !r.IsPassed);
	}

	public bool NeverRevivedInitRooms()
	{
		return !m_rooms.Exists(r => r.IsInitRoom && r.IsRevivedTutorial);
	}

	public void Reset()
	{
		Load(false);
	}

	public void Save()
	{
		foreach (RoomInfo r in m_rooms)
		{
			PlayerPrefs.SetString(KEY + r.m_index, (r.m_isUnlocked ? "1," : "0,") + r.RoomLevel + "," + r.CoinLevel
				+ (r.IsPassed ? ",1" : ",0") + (r.IsRevivedTutorial ? ",1" : ",0"));
		}
		PlayerPrefs.Save();
	}
}
