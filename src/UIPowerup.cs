/*
 * Power-up shop panel. Selecting an item button shows that item's name, description, price and
 * owned count from PowerupManager, along with the player's coins. A purchase goes through
 * PowerupManager for the selected item and then redraws the panel. OnDestory hides the object
 * named BtnMask and destroys this panel's parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPowerup : MonoBehaviour {
	public Text textCoin;		// 游戏金币值
	public Text textItemName;	// 道具名称
	public Text textItemDescribe;	// 道具描述
	public Text textOwned; // 拥有道具数
	public Text textPrice;	// 道具价格

	private BtnPowerup m_SelectedItem = null;

	// Use this for initialization
	void Start () {
		// 显示金币数量
		textCoin.text = "Coins: " + Helper.GetCoinToShow();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// 刷新游戏金币界面
	private void RefreshInfo()
	{
		PowerupManager powerupManager = Helper.GetPowerupManager ();
		// Nothing is shown until an item is selected, and an item type that PowerupManager does
		// not know leaves the labels unchanged.
		if(powerupManager != null && m_SelectedItem)
		{
			PowerupManager.Powerup item = powerupManager.GetItemInfo(m_SelectedItem.itemType);
			if(item == null)
			{
				return;
			}
			textItemName.text = item._Name;
			textItemDescribe.text = item._Desc;
			textPrice.text = "Coins: " + item._Price;
			textOwned.text = "Owned: " + item._NumOwned;

			textCoin.text = "Coins: " + Helper.GetCoinToShow();
		}
	}

	// 选择道具
	public void SelectItem(BtnPowerup btnItem)
	{
		// Selecting the same button again skips the redraw.
		if (m_SelectedItem == btnItem)
						return;
		m_SelectedItem = btnItem;
		RefreshInfo ();
	}

	// 购买点击回调
	public void BtnPurchaseOnClick()
	{
		PowerupManager powerupManager = Helper.GetPowerupManager ();
		if (m_SelectedItem && powerupManager != null)
		{
			// The RefreshInfo call afterwards picks up the new owned count and coin total.
			powerupManager.PurchaseItem(m_SelectedItem.itemType);
			RefreshInfo();
		}
	}

	public void OnDestory()
	{
		// GameObject.Find returns only active objects, so a mask that is already hidden is not
		// found and is left alone.
		GameObject obj = GameObject.Find("BtnMask");
		if(obj != null)
		{
			obj.SetActive(false);
		}

		// 销毁gameobject
		Destroy(this.transform.parent.gameObject);
	}
}
