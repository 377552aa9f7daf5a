using UnityEngine;

/// <summary>
/// Once a run (from the character's STATE_INIT in the main room), takes a death so that the
/// character revives through GameController.ReviveGameForSkill instead of the game ending.
/// </summary>
public class SkillRevive : MonoBehaviour
{
	[SerializeField] private ParticleSystem m_reviveVfx;

	private static bool m_usedThisRun;
	private bool m_isReviving;

	public static void NewRun()
	{
		m_usedThisRun = false;
	}

	/// <summary>True when this death is taken: the character is reviving until RewindFinish.</summary>
	public bool TakeDeath()
	{
		if (m_usedThisRun)
		{
			return false;
		}
		m_isReviving = true;
		return true;
	}

	public bool IsReveving()
	{
		return m_isReviving;
	}

	public void RewindFinish()
	{
		m_isReviving = false;
	}

	public void SetUsed()
	{
		m_usedThisRun = true;
	}

	public void ReviveVfx()
	{
		m_reviveVfx.Play();
	}
}
