/// <summary>
/// One mission of Resources/missions.txt; m_desc holds {0} for the target.
/// </summary>
public class RoDMission
{
	public int m_id;
	public string m_desc;
	public MissionEvent m_event;
	public int m_target;
	public int m_rewardGold;

	public string Description
	{
		get { return string.Format(m_desc, m_target); }
	}
}
