using UnityEngine;

public class Skill72ChangeFake : MonoBehaviour
{
	[SerializeField] private bool m_hasFakeSign = true;

	/// <summary>Moves this character's fake sign to the other character.</summary>
	public void TransferFakeSign(CharacterBase other)
	{
		Skill72ChangeFake target = other.GetComponent<Skill72ChangeFake>();
		if (target == null)
		{
			target = other.gameObject.AddComponent<Skill72ChangeFake>();
		}
		target.m_hasFakeSign = m_hasFakeSign;
		m_hasFakeSign = false;
	}
}
