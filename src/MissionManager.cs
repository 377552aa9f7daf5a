using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component on the Global object. Keeps the three current missions (MissionDataCounter children),
/// counts mission events for them, and once all three are complete and claimed waits out a
/// wall-clock cool-down before drawing the next three, in order, from Resources/missions.txt.
/// </summary>
public class MissionManager : MonoBehaviour
{
	private const int MISSION_NUM = 3;
	private const long COOLDOWN_SECONDS = 600;
	private const string KEY = "MissionManager.";

	public static MissionManager Instance;

	public Action<long> onCooldown;
	public Action onCooldonwRefresh;

	private List<RoDMission> m_missions = new List<RoDMission>();
	private List<MissionDataCounter> m_counters = new List<MissionDataCounter>();
	private int m_next;
	private long m_cooldownEnd;	// UtcNow ticks when the cool-down ends; 0 = none
	private long m_lastRemain = -1;
	private Action<long> m_lastListeners;

	public static bool IsEnabled
	{
		get { return TutorialManager.IsRegularStepEnd; }
	}

	public static bool IsRewardEnabled
	{
		get { return Instance.PeekCompeleteMission() != null; }
	}

	public bool IsAllComplete
	{
		get { return m_counters.TrueForAll(c => c.IsComplete); }
	}

	void Awake()
	{
		Instance = this;
		foreach (string[] f in Helper.ReadRows("missions"))
		{
			RoDMission m = new RoDMission();
			m.m_id = int.Parse(f[0]);
			m.m_desc = f[1];
			m.m_event = (MissionEvent)Enum.Parse(typeof(MissionEvent), f[2]);
			m.m_target = int.Parse(f[3]);
			m.m_rewardGold = int.Parse(f[4]);
			m_missions.Add(m);
		}
		for (int i = 0; i < MISSION_NUM; ++i)
		{
			GameObject go = new GameObject("Mission" + i);
			go.transform.SetParent(transform);
			m_counters.Add(go.AddComponent<MissionDataCounter>());
		}

		m_next = PlayerPrefs.GetInt(KEY + "Next", 0);
		m_cooldownEnd = long.Parse(PlayerPrefs.GetString(KEY + "CooldownEnd", "0"));
		string saved = PlayerPrefs.GetString(KEY + "Missions", "");
		if (saved.Length == 0)
		{
			DrawMissions();
		}
		else
		{
			string[] slots = saved.Split(',');
			for (int i = 0; i < MISSION_NUM; ++i)
			{
				string[] s = slots[i].Split(':');
				int id = int.Parse(s[0]);
				m_counters[i].Setup(m_missions.Find(m => m.m_id == id), int.Parse(s[1]), s[2] == "1");
			}
		}
		RefreshActive();
	}

	void Update()
	{
		if (m_cooldownEnd == 0)
		{
			return;
		}
		long remain = (m_cooldownEnd - DateTime.UtcNow.Ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
		if (remain <= 0)
		{
			NextMissions();
		}
		else if (remain != m_lastRemain || onCooldown != m_lastListeners)
		{
			// A screen that subscribes mid-second gets the time at once, not up to a second later.
			m_lastRemain = remain;
			m_lastListeners = onCooldown;
			if (onCooldown != null)
			{
				onCooldown(remain);
			}
		}
	}

	/// <summary>
	/// Counts for the current missions of that event: arg is an int count, anything else (a Room)
	/// counts one. A mission completed during a run shows its tip.
	/// </summary>
	public static void OnEvent(MissionEvent e, object arg)
	{
		if (!IsEnabled)
		{
			return;
		}
		int n = arg is int ? (int)arg : 1;
		foreach (MissionDataCounter c in Instance.m_counters)
		{
			if (c.Mission.m_event == e && c.Add(n)
				&& GameController.Instance().GetCurrentGameState() == GameController.eGameState.PLAYING)
			{
				UIMissions.ShowCompleteMissionTip(c.Mission);
			}
		}
		Instance.RefreshActive();
		Instance.Save();
	}

	public List<MissionDataCounter> GetCounterList()
	{
		return m_counters;
	}

	public static MissionDataCounter GetCounter(int i)
	{
		return i < Instance.m_counters.Count ? Instance.m_counters[i] : null;
	}

	/// <summary>
	/// The first completed mission whose reward is not claimed yet, or null.
	/// </summary>
	public RoDMission PeekCompeleteMission()
	{
		MissionDataCounter c = m_counters.Find(x => x.IsComplete && !x.IsGetRewards);
		return c != null ? c.Mission : null;
	}

	/// <summary>
	/// Saves; once every current mission is complete and claimed, starts the cool-down.
	/// </summary>
	public void StageMissions()
	{
		if (m_cooldownEnd == 0 && m_counters.TrueForAll(c => c.IsComplete && c.IsGetRewards))
		{
			m_cooldownEnd = DateTime.UtcNow.Ticks + COOLDOWN_SECONDS * TimeSpan.TicksPerSecond;
			m_lastRemain = -1;
		}
		Save();
	}

	/// <summary>
	/// Skips the cool-down when a video ad plays to its end.
	/// </summary>
	public void ClearCooldown()
	{
		if (m_cooldownEnd == 0)
		{
			return;
		}
		Singleton<ADManager>.Instance().ShowVideoAd(ok =>
		{
			if (ok && m_cooldownEnd != 0)
			{
				NextMissions();
			}
		});
	}

	private void NextMissions()
	{
		m_cooldownEnd = 0;
		DrawMissions();
		RefreshActive();
		if (onCooldonwRefresh != null)
		{
			onCooldonwRefresh();
		}
	}

	private void DrawMissions()
	{
		foreach (MissionDataCounter c in m_counters)
		{
			c.Setup(m_missions[m_next], 0, false);
			m_next = (m_next + 1) % m_missions.Count;
		}
		Save();
	}

	private void RefreshActive()
	{
		MissionDataCounter active = m_counters.Find(c => !c.IsComplete);
		foreach (MissionDataCounter c in m_counters)
		{
			c.enabled = c == active;
		}
	}

	private void Save()
	{
		string s = "";
		foreach (MissionDataCounter c in m_counters)
		{
			s += (s.Length > 0 ? "," : "") + c.m_id + ":" + c.Count + ":" + (c.IsGetRewards ? 1 : 0);
		}
		PlayerPrefs.SetString(KEY + "Missions", s);
		PlayerPrefs.SetInt(KEY + "Next", m_next);
		PlayerPrefs.SetString(KEY + "CooldownEnd", m_cooldownEnd.ToString());
		PlayerPrefs.Save();
	}
}
