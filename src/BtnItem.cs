using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item's button on the item screen; its Text shows the item and whether it is owned or equipped.
/// </summary>
public class BtnItem : MonoBehaviour
{
	public int itemType;

	void Start()
	{
		RefreshState();
	}

	public void RefreshState()
	{
		ItemManager.Item item = Helper.GetItemManager().GetItemInfo(itemType);
		GetComponentInChildren<Text>().text = item.name + (item.isEquipped ? " (Equipped)" : item.isOwned ? " (Owned)" : "");
	}
}
