using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The characters of Resources/characters.txt and their saved state (unlocked, level, skin, rest).
/// </summary>
public class CharacterManager
{
	public const string RarityColorHexCommon = "#FFFFFFFF";
	public const string RarityColorHexRare = "#4FC3FFFF";
	public const string RarityColorHexLegend = "#FFB300FF";

	private const string KEY = "CharacterManager.";
	private const string KEY_SELECTED = KEY + "Selected";

	public enum eUpgradeCategory
	{
		NONE,
		UPGRADE_SKIN,
		UPGRADE_BONUS
	}

	public class UpgradeResult
	{
		public bool _isSucceed;
		public eUpgradeCategory _uc;
		public int _upgradedSkinIndex;
	}

	public class CharacterInfo
	{
		public int m_index;
		public string m_name;
		public string m_prefabName;
		public string m_uiTexture;
		public int RarityLevel_;
		public string _skillName;
		public string _skillDesc;
		public bool m_isUnlocked;
		public bool m_isColdDown;
		public int SelectedSkinIndex;
		/// <summary>1-based; the max level is the count of bonus values.</summary>
		public int level = 1;

		private string m_enName;
		private int[] m_bonus;
		private int m_skinCount;
		private int m_restSeconds;
		private bool m_unlockedAtStart;
		private long m_restEndTicks;
		private Action<float> m_onCoolDownUpdate;

		/// <summary>Raised about once a second with the remaining rest seconds while it rests.</summary>
		public event Action<float> OnCoolDownUpdate
		{
			add { m_onCoolDownUpdate += value; EnsureTicker(); }
			remove { m_onCoolDownUpdate -= value; }
		}

		public CharacterInfo(string[] f)
		{
			m_index = int.Parse(f[0]);
			m_name = f[1];
			m_enName = f[2];
			m_prefabName = f[3];
			m_uiTexture = f[4];
			RarityLevel_ = int.Parse(f[5]);
			_skillName = f[6];
			_skillDesc = f[7];
			m_bonus = Array.ConvertAll(f[8].Split(','), v => int.Parse(v));
			m_skinCount = int.Parse(f[9]);
			m_restSeconds = int.Parse(f[10]);
			m_unlockedAtStart = f[11] == "1";
			SetDefaults();
			string[] s = PlayerPrefs.GetString(KEY + m_index, "").Split(',');
			if (s.Length == 4)
			{
				m_isUnlocked = s[0] == "1";
				level = int.Parse(s[1]);
				SelectedSkinIndex = int.Parse(s[2]);
				m_restEndTicks = long.Parse(s[3]);
				m_isColdDown = m_restEndTicks != 0;
			}
		}

		public void SetDefaults()
		{
			m_isUnlocked = m_unlockedAtStart;
			level = 1;
			SelectedSkinIndex = 0;
			m_restEndTicks = 0;
			m_isColdDown = false;
		}

		public void Save()
		{
			PlayerPrefs.SetString(KEY + m_index, (m_isUnlocked ? "1," : "0,") + level + "," + SelectedSkinIndex + "," + m_restEndTicks);
		}

		public void Tick()
		{
			if (m_isColdDown && IsColdDown() && m_onCoolDownUpdate != null)
			{
				m_onCoolDownUpdate(GetColdDownRemainingTime());
			}
		}

		/// <summary>Ends the rest once its end time has passed.</summary>
		public bool IsColdDown()
		{
			if (m_isColdDown && DateTime.UtcNow.Ticks >= m_restEndTicks)
			{
				ClearColdDown();
			}
			return m_isColdDown;
		}

		public float GetColdDownRemainingTime()
		{
			if (!m_isColdDown)
			{
				return 0f;
			}
			return Mathf.Max(0f, (float)TimeSpan.FromTicks(m_restEndTicks - DateTime.UtcNow.Ticks).TotalSeconds);
		}

		public void StartColdDown()
		{
			m_restEndTicks = DateTime.UtcNow.AddSeconds(m_restSeconds).Ticks;
			m_isColdDown = m_restSeconds > 0;
			Save();
		}

		public void ClearColdDown()
		{
			m_isColdDown = false;
			m_restEndTicks = 0;
			Save();
		}

		public bool IsMaxLevel()
		{
			return level >= m_bonus.Length;
		}

		public bool IsUpgradeable()
		{
			return m_isUnlocked && !IsMaxLevel();
		}

		/// <summary>
		/// The skins are spread over the levels: skin 0 at level 1, the last skin at the max level.
		/// </summary>
		private int SkinAt(int lv)
		{
			return m_bonus.Length > 1 ? (lv - 1) * (m_skinCount - 1) / (m_bonus.Length - 1) : 0;
		}

		public UpgradeResult Upgrade()
		{
			UpgradeResult result = new UpgradeResult();
			if (!IsUpgradeable())
			{
				return result;
			}
			int oldSkin = SkinAt(level);
			++level;
			int skin = SkinAt(level);
			result._isSucceed = true;
			result._uc = skin > oldSkin ? eUpgradeCategory.UPGRADE_SKIN : eUpgradeCategory.UPGRADE_BONUS;
			if (skin > oldSkin)
			{
				SelectedSkinIndex = skin;
			}
			result._upgradedSkinIndex = SelectedSkinIndex;
			Save();
			return result;
		}

		public float GetBonusNumber()
		{
			return m_bonus[Mathf.Clamp(level - 1, 0, m_bonus.Length - 1)];
		}

		public float GetPreviousBonusNumber()
		{
			return m_bonus[Mathf.Clamp(level - 2, 0, m_bonus.Length - 1)];
		}

		public string GetCharName()
		{
			return m_name;
		}

		/// <summary>withSpaces false gives the name without spaces (for event names).</summary>
		public string GetCharEnName(bool withSpaces)
		{
			return withSpaces ? m_enName : m_enName.Replace(" ", "");
		}
	}

	/// <summary>Raises the rest updates of the infos once a second (real time).</summary>
	private class Ticker : MonoBehaviour
	{
		private float m_time;

		void Update()
		{
			m_time += Time.unscaledDeltaTime;
			if (m_time < 1f)
			{
				return;
			}
			m_time = 0f;
			foreach (CharacterInfo info in Singleton<CharacterManager>.Instance().m_list)
			{
				info.Tick();
			}
		}
	}

	private static Ticker m_ticker;

	private static void EnsureTicker()
	{
		if (m_ticker == null)
		{
			m_ticker = new GameObject("CharacterManager.Ticker").AddComponent<Ticker>();
		}
	}

	private List<CharacterInfo> m_list = new List<CharacterInfo>();
	private List<CharacterInfo> m_randomList = new List<CharacterInfo>();

	/// <summary>The saved selection, 0 when nothing was saved.</summary>
	public static int LastSelectedCharIndex
	{
		get { return PlayerPrefs.GetInt(KEY_SELECTED, 0); }
	}

	public CharacterManager()
	{
		foreach (string[] f in Helper.ReadRows("characters"))
		{
			m_list.Add(new CharacterInfo(f));
		}
	}

	public List<CharacterInfo> GetCharacterList()
	{
		return m_list;
	}

	public CharacterInfo GetCharacterInfo(int id)
	{
		return m_list.Find(c => c.m_index == id);
	}

	public string GetCharacterResourcePathPrefix()
	{
		return "Characters/";
	}

	/// <summary>The saved selection, or the first unlocked character when nothing was saved.</summary>
	public int GetSelectedCharacter()
	{
		int id = LastSelectedCharIndex;
		if (id == 0)
		{
			CharacterInfo first = m_list.Find(c => c.m_isUnlocked);
			id = first != null ? first.m_index : 0;
		}
		return id;
	}

	public void SetSelectedCharacter(int id)
	{
		PlayerPrefs.SetInt(KEY_SELECTED, id);
	}

	public int GetLastSelectedChar()
	{
		return LastSelectedCharIndex;
	}

	/// <summary>
	/// Draws an unlocked character from a shuffled list without repeats; the list is shuffled again
	/// when it runs out or after ResetRandomCharList.
	/// </summary>
	public CharacterInfo GetRandomCharacter()
	{
		if (m_randomList.Count == 0)
		{
			List<CharacterInfo> pool = m_list.FindAll(c => c.m_isUnlocked);
			while (pool.Count > 0)
			{
				int i = UnityEngine.Random.Range(0, pool.Count);
				m_randomList.Add(pool[i]);
				pool.RemoveAt(i);
			}
		}
		if (m_randomList.Count == 0)
		{
			return null;
		}
		CharacterInfo info = m_randomList[0];
		m_randomList.RemoveAt(0);
		return info;
	}

	public void ResetRandomCharList()
	{
		m_randomList.Clear();
	}

	/// <summary>
	/// An unlocked character that is not resting; when all of them rest, any unlocked one
	/// (GameController loads it when nothing was selected; Play then offers the wake-up).
	/// </summary>
	public CharacterInfo GetRandomAvailableCharacter()
	{
		List<CharacterInfo> pool = m_list.FindAll(c => c.m_isUnlocked && !c.IsColdDown());
		if (pool.Count == 0)
		{
			pool = m_list.FindAll(c => c.m_isUnlocked);
		}
		return pool.Count > 0 ? pool[UnityEngine.Random.Range(0, pool.Count)] : null;
	}

	public bool Unlock(int id)
	{
		CharacterInfo info = GetCharacterInfo(id);
		if (info.m_isUnlocked)
		{
			return false;
		}
		info.m_isUnlocked = true;
		info.Save();
		return true;
	}

	public int GetSkillLevel(int id)
	{
		return GetCharacterInfo(id).level;
	}

	public void Reset()
	{
		foreach (CharacterInfo info in m_list)
		{
			info.SetDefaults();
		}
		m_randomList.Clear();
		PlayerPrefs.DeleteKey(KEY_SELECTED);
	}

	public void Save()
	{
		foreach (CharacterInfo info in m_list)
		{
			info.Save();
		}
		PlayerPrefs.Save();
	}
}
