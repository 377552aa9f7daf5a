using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a character's gacha upgrade gave: a new skin or a higher score bonus.
/// </summary>
public class UICharactersInfo : MonoBehaviour
{
	public Text m_textUpgradeInfo;

	public void SetChaUpgradeInfo(CharacterManager.UpgradeResult result)
	{
		if (result._uc == CharacterManager.eUpgradeCategory.UPGRADE_SKIN)
		{
			m_textUpgradeInfo.text = string.Format(TextHelper.Text("TXT_UPGRADE_INFO_SKIN"), result._upgradedSkinIndex);
		}
		else
		{
			m_textUpgradeInfo.text = TextHelper.Text("TXT_UPGRADE_INFO_BONUS");
		}
	}

	public void ClickBtnClose()
	{
		SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, false);
	}
}
