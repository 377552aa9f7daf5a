/*
 * Shows the item screen: coin total, unlocked-item count and the selected item's name and
 * description, and switches between a spin button and an equip button depending on whether that
 * item is owned. The two buttons are found by name in Awake, so they must exist in the scene
 * before this object wakes, and the item handlers use the button stored by SelectItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItem : MonoBehaviour
{
	public Text textUnlockItems;
	public Text textItemName;
	public Text textItemDescribe;
	public Text textCoin;

	/// <summary>
	/// Found by name in Awake rather than assigned in the Inspector, as are the label and btnSpin
	/// below.
	/// </summary>
	GameObject	btnEquip;
	Text		btnEquipText;
	GameObject	btnSpin;
	BtnItem		selectedItem;

    void Awake()
	{
		btnSpin = GameObject.Find("BtnSpin");
		btnEquip = GameObject.Find ("BtnEquip");
		if (btnEquip) {
			btnEquipText = btnEquip.GetComponentInChildren<Text>();
		}
    }

    void Start()
	{
		RefreshInfo ();
	}

    void Update()
	{
	}

	/// <summary>
	/// Coins come from Helper, and the unlocked count is left unchanged when no item manager
	/// exists.
	/// </summary>
	void RefreshInfo()
	{
		textCoin.text = "Coins: " + Helper.GetCoinToShow();

		ItemManager itemMgr = Helper.GetItemManager ();
		if (itemMgr != null) {
			textUnlockItems.text = 
				"Items Unlocked: " + itemMgr.GetUnlockedItemNum() 
					+ "/" + itemMgr.GetItemsCount();
		}
	}

	public void SelectItem (BtnItem btnItem)
	{
		// Clicking the already selected button again leaves the panel as it is.
		if (selectedItem == btnItem) return;

		ItemManager itemMgr = Helper.GetItemManager ();
		if (itemMgr == null) return;

		ItemManager.Item iteminfo = itemMgr.GetItemInfo (btnItem.itemType);
		if (iteminfo == null) return;

		selectedItem = btnItem;
		textItemName.text = iteminfo.name;
		textItemDescribe.text = iteminfo.desc;

		// The label is reset first so a previous "Equipped" does not carry over to an owned but
		// unequipped item.
		btnEquipText.text = "Equip";
		if (iteminfo.isOwned) {
			btnSpin.SetActive (false);
			btnEquip.SetActive (true);
			if (iteminfo.isEquipped) {
				btnEquipText.text = "Equipped";
			}
		} else {
			btnSpin.SetActive (true);
			btnEquip.SetActive (false);
		} 
	}

	/// <summary>
	/// Refreshes the item button and the counts after unlocking, so both show the new owned state.
	/// </summary>
	public void UnlockItem()
	{
		ItemManager itemMgr = Helper.GetItemManager ();
		if (selectedItem && itemMgr != null) {
			itemMgr.UnlockItem (selectedItem.itemType);
			selectedItem.RefreshState ();
			RefreshInfo ();
			// Now owned: the equip button takes the spin button's place.
			btnSpin.SetActive (false);
			btnEquip.SetActive (true);
		}
	}

	public void ClickedSpin()
	{
		GameObject _g = GameObject.Find("GachaButton");
		if( _g != null )
		{
		}

	}

	public void BtnEquipOnClick()
	{
		ItemManager itemMgr = Helper.GetItemManager ();
		if ( selectedItem && itemMgr != null ) {
			itemMgr.SetEquipItem( selectedItem.itemType );
			btnEquipText.text = "Equipped";
		}
	}

    /// <summary>
    /// Hides the mask object if present and destroys the parent object, which takes this panel with
    /// it.
    /// </summary>
    public void OnDestory()
    {
        GameObject cover = GameObject.Find("BtnMask");

		if (cover != null) {
			cover.SetActive (false);
		}


		GameObject btn = GameObject.Find("ItemButton");

		if (btn != null) {
		}

		Destroy (transform.parent.gameObject);
    }
}
