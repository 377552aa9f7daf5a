/// <summary>
/// The mid-run "mission complete" bar: UIMissionCompleteHint's queue, fed with missions.
/// </summary>
public class MissionCompleteTopBar : UIMissionCompleteHint
{
	public void EnqueueCompleteMission(RoDMission mission)
	{
		ShowWithInfo(mission.Description);
	}
}
