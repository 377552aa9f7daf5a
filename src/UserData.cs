using UnityEngine;

/// <summary>
/// The player's coins and keys, saved in PlayerPrefs. A change is saved and raises
/// CoinChangedSubject / KeyChangedSubject.
/// </summary>
public class UserData
{
	private const int START_COINS = 100;
	private const int START_KEYS = 0;

	private int m_coins;
	private int m_keys;

	public UserData()
	{
		m_coins = PlayerPrefs.GetInt("UserData.Coins", START_COINS);
		m_keys = PlayerPrefs.GetInt("UserData.Keys", START_KEYS);
	}

	public int Coins
	{
		get { return m_coins; }
		set
		{
			m_coins = value;
			Save();
			Helper.Notify<CoinChangedSubject>();
		}
	}

	public int Keys
	{
		get { return m_keys; }
		set
		{
			m_keys = value;
			Save();
			Helper.Notify<KeyChangedSubject>();
		}
	}

	public void Reset()
	{
		Coins = START_COINS;
		Keys = START_KEYS;
	}

	public void Save()
	{
		PlayerPrefs.SetInt("UserData.Coins", m_coins);
		PlayerPrefs.SetInt("UserData.Keys", m_keys);
		PlayerPrefs.Save();
	}
}
