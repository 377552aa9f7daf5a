using UnityEngine;

/// <summary>
/// The outcome of one gacha spin; m_succeed stays false when the spin gave nothing.
/// </summary>
public class SpinResult
{
	public bool m_succeed;
	public EResultType resTy;
	public EItemType itTy;
	public int _ItemID;
	public CharacterManager.UpgradeResult _chaUpgradeRes;
	public Sprite m_itemImage;
	public string m_itemName;
	public string m_title;

	public void ClearResult()
	{
		m_succeed = false;
		resTy = EResultType.RES_NONE;
		itTy = EItemType.ITEM_NONE;
		_ItemID = 0;
		_chaUpgradeRes = default(CharacterManager.UpgradeResult);
		m_itemImage = null;
		m_itemName = string.Empty;
		m_title = string.Empty;
	}
}
