using UnityEngine;

/// <summary>
/// Progress of one current mission. MissionManager keeps it enabled only while it is the mission in
/// progress (the first incomplete one), as the screens read isActiveAndEnabled.
/// </summary>
public class MissionDataCounter : MonoBehaviour
{
	public enum MissionDescTextStyle
	{
		Progress_White,
		Active,
		DESC_Green,
	}

	public int m_id;
	private int m_count;
	private bool m_isGetRewards;

	public RoDMission Mission;

	public int Count
	{
		get { return m_count; }
	}

	public bool IsComplete
	{
		get { return m_count >= Mission.m_target; }
	}

	public string MissionDesc
	{
		get { return Mission.Description; }
	}

	public int RewardGold
	{
		get { return Mission.m_rewardGold; }
	}

	/// <summary>
	/// Set once the reward is claimed; saved, and may start the cool-down before the next missions.
	/// </summary>
	public bool IsGetRewards
	{
		get { return m_isGetRewards; }
		set
		{
			m_isGetRewards = value;
			MissionManager.Instance.StageMissions();
		}
	}

	public void Setup(RoDMission mission, int count, bool isGetRewards)
	{
		Mission = mission;
		m_id = mission.m_id;
		m_count = count;
		m_isGetRewards = isGetRewards;
	}

	/// <summary>
	/// Counts n more; true when this completes the mission.
	/// </summary>
	public bool Add(int n)
	{
		if (IsComplete)
		{
			return false;
		}
		m_count = Mathf.Min(m_count + n, Mission.m_target);
		return IsComplete;
	}

	public string GetMissionDesc(MissionDescTextStyle style)
	{
		if (style == MissionDescTextStyle.DESC_Green)
		{
			return "<color=#00FF00>" + MissionDesc + "</color>";
		}
		string color = style == MissionDescTextStyle.Active ? "#FFD800" : "#FFFFFF";
		return string.Format("<color={0}>{1} ({2}/{3})</color>", color, MissionDesc, m_count, Mission.m_target);
	}
}
