using UnityEngine;

/// <summary>Adds AppendMultiple to the run's score multiplier (GameController.RefreshScoreMultiple).</summary>
public class SkillScoreMultiple : MonoBehaviour
{
	public int AppendMultiple = 1;
}
