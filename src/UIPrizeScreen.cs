using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when a gacha has nothing left to give: every character collected, or a room at its top level.
/// </summary>
public class UIPrizeScreen : MonoBehaviour
{
	public enum PrizeType
	{
		GETALLCAHRACTERS,
		GACHAMAXLEVEL
	}

	public Text m_textCharacterName;
	public Text m_textPrize;

	public event System.Action OnCloseScreen;

	public void SetCharacterName(string name)
	{
		m_textCharacterName.text = name;
	}

	public void SetPrize(PrizeType type)
	{
		m_textPrize.text = TextHelper.Text(type == PrizeType.GETALLCAHRACTERS ? "TXT_PRIZE_ALL_CHARACTERS" : "TXT_PRIZE_MAX_LEVEL");
	}

	public void ClickBtnClose()
	{
		if (OnCloseScreen != null)
		{
			OnCloseScreen();
		}
		SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, false);
	}
}
