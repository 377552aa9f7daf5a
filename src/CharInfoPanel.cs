using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while the selected character is locked: its name and the price to buy it.
/// </summary>
public class CharInfoPanel : MonoBehaviour
{
	[SerializeField] private Text m_nameText;
	[SerializeField] private Text m_priceText;
	[SerializeField] private string m_price = "0.99 USD";

	private CharacterManager.CharacterInfo Shown
	{
		get { return SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().CurrentCharacterInfo; }
	}

	public void Refresh()
	{
		CharacterManager.CharacterInfo info = Shown;
		gameObject.SetActive(info != null && !info.m_isUnlocked);
		m_nameText.text = GetCharacterName();
		m_priceText.text = m_price;
	}

	public string GetCharacterName()
	{
		CharacterManager.CharacterInfo info = Shown;
		return info != null ? info.m_name : string.Empty;
	}

	public string GetCharacterPrice()
	{
		return m_price;
	}

	/// <summary>Buys the character from the store; once paid it is unlocked.</summary>
	public void PurchaseCharacter()
	{
		int charID = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
		AppStore.Purchase("character_" + charID, paid => {
			if (paid && Singleton<CharacterManager>.Instance().Unlock(charID))
			{
				SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().m_charsScroll.m_charStage.RefreshStageTube();
			}
		});
	}
}
