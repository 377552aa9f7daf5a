using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The power-ups of Resources/powerups.txt (type | name | description | price), bought with coins;
/// the numbers owned are saved.
/// </summary>
public class PowerupManager
{
	public class Powerup
	{
		public string _Name;
		public string _Desc;
		public int _Price;
		public int _NumOwned;
	}

	private const string KEY = "PowerupManager.Owned";
	private Dictionary<int, Powerup> m_powerups = new Dictionary<int, Powerup>();

	public PowerupManager()
	{
		foreach (string[] f in Helper.ReadRows("powerups"))
		{
			Powerup p = new Powerup();
			p._Name = f[1];
			p._Desc = f[2];
			p._Price = int.Parse(f[3]);
			m_powerups[int.Parse(f[0])] = p;
		}
	}

	/// <summary>
	/// The power-up with the number owned read from the saved game, so a wiped game shows at once.
	/// </summary>
	public Powerup GetItemInfo(int type)
	{
		Powerup p;
		if (m_powerups.TryGetValue(type, out p))
		{
			p._NumOwned = PlayerPrefs.GetInt(KEY + type, 0);
		}
		return p;
	}

	/// <summary>
	/// Buys one for its price when the coins suffice; otherwise nothing changes.
	/// </summary>
	public void PurchaseItem(int type)
	{
		Powerup p = GetItemInfo(type);
		if (Helper.GetCoin() < p._Price)
		{
			return;
		}
		Helper.AddCoin(-p._Price);
		++p._NumOwned;
		PlayerPrefs.SetInt(KEY + type, p._NumOwned);
		PlayerPrefs.Save();
	}
}
