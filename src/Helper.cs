using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shortcuts to the managers, the player's coins and keys, the coins picked up in the run, and
/// effects.
/// </summary>
public static class Helper
{
	/// <summary>
	/// Rows of the data file Resources/name.txt: fields split at '|' and trimmed, '#' comment
	/// lines skipped.
	/// </summary>
	public static List<string[]> ReadRows(string name)
	{
		List<string[]> rows = new List<string[]>();
		foreach (string line in Resources.Load<TextAsset>(name).text.Split('\n'))
		{
			string l = line.Trim();
			if (l.Length > 0 && !l.StartsWith("#"))
			{
				rows.Add(System.Array.ConvertAll(l.Split('|'), f => f.Trim()));
			}
		}
		return rows;
	}

	public static GameController GetGameController()
	{
		return SingletonBehaviour<GameController>.Instance();
	}

	public static RoomManager GetRoomManager()
	{
		return Singleton<RoomManager>.Instance();
	}

	public static CharacterManager GetCharacterManager()
	{
		return Singleton<CharacterManager>.Instance();
	}

	public static ItemManager GetItemManager()
	{
		return Singleton<ItemManager>.Instance();
	}

	public static PowerupManager GetPowerupManager()
	{
		return Singleton<PowerupManager>.Instance();
	}

	/// <summary>
	/// Raises the subject T (each value's owner calls this when the value changes).
	/// </summary>
	public static void Notify<T>() where T : Subject
	{
		SingletonBehaviour<SubjectManager>.Instance().GetSubject<T>().Notify();
	}

	#region Coins and keys

	public static int GetCoin()
	{
		return Singleton<UserData>.Instance().Coins;
	}

	/// <summary>
	/// A plain integer string (UIInfo parses it back).
	/// </summary>
	public static string GetCoinToShow()
	{
		return GetCoin().ToString();
	}

	/// <summary>
	/// Negative values spend. UserData raises CoinChangedSubject.
	/// </summary>
	public static void AddCoin(int count)
	{
		Singleton<UserData>.Instance().Coins += count;
	}

	public static int GetKey()
	{
		return Singleton<UserData>.Instance().Keys;
	}

	#endregion

	#region Coins in the run

	public static int GetGoldInGame()
	{
		return Singleton<CoinsInGame>.Instance().m_gold;
	}

	public static int GetSliverInGame()
	{
		return Singleton<CoinsInGame>.Instance().m_silver;
	}

	public static int GetCopperInGame()
	{
		return Singleton<CoinsInGame>.Instance().m_copper;
	}

	/// <summary>
	/// Every coin picked up in the run: gold, silver and copper together.
	/// </summary>
	public static int GetGoldCoinsInGame()
	{
		return GetGoldInGame() + GetSliverInGame() + GetCopperInGame();
	}

	public static void ResetCoinsInGame()
	{
		CoinsInGame coins = Singleton<CoinsInGame>.Instance();
		coins.m_gold = 0;
		coins.m_silver = 0;
		coins.m_copper = 0;
		coins.NotifyAll();
	}

	public static void StatisticsCoins()
	{
		StatisticsAnalytics.CustomEvent("Run_Coins_" + GetGoldInGame() + "_" + GetSliverInGame() + "_" + GetCopperInGame());
	}

	#endregion

	#region VFX

	/// <summary>
	/// Instantiates the effect at pos and plays its particles. Unless keep is set, it is destroyed
	/// when its longest particle system ends; a kept one is the caller's to destroy.
	/// </summary>
	public static GameObject LoadVFX(string path, Vector3 pos, bool keep)
	{
		GameObject go = Object.Instantiate(Resources.Load(path), pos, Quaternion.identity) as GameObject;
		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Play();
		}
		if (!keep)
		{
			Object.Destroy(go, ParticleSystemLength(go.transform));
		}
		return go;
	}

	public static float ParticleSystemLength(Transform root)
	{
		float length = 0;
		foreach (ParticleSystem ps in root.gameObject.GetComponentsInChildren<ParticleSystem>(true))
		{
			length = Mathf.Max(length, ps.duration);
		}
		return length;
	}

	#endregion
}
