using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items of Resources/items.txt (type | name | description); which are owned and the one
/// equipped are saved.
/// </summary>
public class ItemManager
{
	public class Item
	{
		public string name;
		public string desc;
		public bool isOwned;
		public bool isEquipped;
	}

	private const string KEY = "ItemManager.";
	private Dictionary<int, Item> m_items = new Dictionary<int, Item>();

	public ItemManager()
	{
		foreach (string[] f in Helper.ReadRows("items"))
		{
			Item item = new Item();
			item.name = f[1];
			item.desc = f[2];
			m_items[int.Parse(f[0])] = item;
		}
	}

	/// <summary>
	/// The item with its state read from the saved game, so a wiped game shows at once.
	/// </summary>
	public Item GetItemInfo(int type)
	{
		Item item;
		if (m_items.TryGetValue(type, out item))
		{
			item.isOwned = PlayerPrefs.GetInt(KEY + "Owned" + type, 0) == 1;
			item.isEquipped = PlayerPrefs.GetInt(KEY + "Equipped", -1) == type;
		}
		return item;
	}

	public int GetUnlockedItemNum()
	{
		int n = 0;
		foreach (int type in m_items.Keys)
		{
			if (GetItemInfo(type).isOwned)
			{
				++n;
			}
		}
		return n;
	}

	public int GetItemsCount()
	{
		return m_items.Count;
	}

	public void UnlockItem(int type)
	{
		PlayerPrefs.SetInt(KEY + "Owned" + type, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Equips the item; the one equipped before is unequipped.
	/// </summary>
	public void SetEquipItem(int type)
	{
		PlayerPrefs.SetInt(KEY + "Equipped", type);
		PlayerPrefs.Save();
	}
}
