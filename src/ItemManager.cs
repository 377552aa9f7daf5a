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
		int equipped = PlayerPrefs.GetInt(KEY + "Equipped", -1);
		foreach (string[] f in Helper.ReadRows("items"))
		{
			int type = int.Parse(f[0]);
			m_items[type] = new Item { name = f[1], desc = f[2],
				isOwned = PlayerPrefs.GetInt(KEY + "Owned" + type, 0) == 1, isEquipped = type == equipped };
		}
	}

	public Item GetItemInfo(int type)
	{
		Item item;
		m_items.TryGetValue(type, out item);
		return item;
	}

	public int GetUnlockedItemNum()
	{
		int n = 0;
		foreach (Item item in m_items.Values)
		{
			if (item.isOwned)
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
		GetItemInfo(type).isOwned = true;
		PlayerPrefs.SetInt(KEY + "Owned" + type, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Equips an owned item; the one equipped before is unequipped.
	/// </summary>
	public void SetEquipItem(int type)
	{
		if (!GetItemInfo(type).isOwned)
		{
			return;
		}
		foreach (KeyValuePair<int, Item> p in m_items)
		{
			p.Value.isEquipped = p.Key == type;
		}
		PlayerPrefs.SetInt(KEY + "Equipped", type);
		PlayerPrefs.Save();
	}
}
