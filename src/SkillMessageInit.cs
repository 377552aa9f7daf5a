using UnityEngine;
using UnityEngine.UI;

public class SkillMessageInit : MonoBehaviour
{
	[SerializeField] private Text m_text;

	/// <summary>Shows the skill name of that character.</summary>
	public void Init(int characterID)
	{
		m_text.text = Singleton<CharacterManager>.Instance().GetCharacterInfo(characterID)._skillName;
	}
}
