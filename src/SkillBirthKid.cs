using UnityEngine;

/// <summary>On a revive the character comes back as this kid prefab (GameController.ReviveCharacter).</summary>
public class SkillBirthKid : MonoBehaviour
{
	public GameObject m_prefabKid;
}
