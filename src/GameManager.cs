using UnityEngine;

/// <summary>
/// Reaches the scene objects that Main builds ("Global", "ConfigsCenter") and saves every manager.
/// </summary>
public class GameManager
{
	private GameObject m_global;
	private GameObject m_configsCenter;

	public GameObject GetGlobal()
	{
		if (m_global == null)
		{
			m_global = GameObject.Find("Global");
		}
		return m_global;
	}

	public GameObject GetConfigsCenter()
	{
		if (m_configsCenter == null)
		{
			m_configsCenter = GameObject.Find("ConfigsCenter");
		}
		return m_configsCenter;
	}

	public void SaveAll()
	{
		Singleton<UserData>.Instance().Save();
		Singleton<CharacterManager>.Instance().Save();
		Singleton<RoomManager>.Instance().Save();
	}
}
