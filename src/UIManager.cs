using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screens, keyed by the path they were loaded from and kept as children of this object.
/// </summary>
public class UIManager : SingletonBehaviour<UIManager>
{
	private Dictionary<string, GameObject> m_uis = new Dictionary<string, GameObject>();

	/// <summary>
	/// The live screen of that path, activated; else a new one from Resources named after the
	/// last part of the path.
	/// </summary>
	public GameObject LoadUI(string path)
	{
		GameObject ui = FindUI(path);
		if (ui != null)
		{
			ui.SetActive(true);
			return ui;
		}
		ui = Instantiate(Resources.Load(path)) as GameObject;
		ui.name = path.Substring(path.LastIndexOf('/') + 1);
		ui.transform.SetParent(transform);
		m_uis[path] = ui;
		return ui;
	}

	public T LoadUI<T>(string path) where T : Component
	{
		return LoadUI(path).GetComponent<T>();
	}

	public T CreateUIPopup<T>(string path) where T : Component
	{
		return LoadUI<T>(path);
	}

	public GameObject FindUI(string path)
	{
		GameObject ui;
		return m_uis.TryGetValue(path, out ui) && ui != null ? ui : null;
	}

	/// <summary>The HUD under this object; one being destroyed this frame still counts, as in Unity.</summary>
	public UIInfo InfoUI()
	{
		return GetComponentInChildren<UIInfo>();
	}

	public UIMain MainUI()
	{
		return GetComponentInChildren<UIMain>();
	}

	/// <summary>
	/// The flag (true for popups) is kept for the callers; every screen goes at the end of the
	/// frame.
	/// </summary>
	public void DestroyUI(string path, bool isPopup)
	{
		DestroyUI(FindUI(path), isPopup);
	}

	public void DestroyUI(GameObject ui, bool isPopup)
	{
		foreach (KeyValuePair<string, GameObject> pair in m_uis)
		{
			if (pair.Value == ui)
			{
				m_uis.Remove(pair.Key);
				break;
			}
		}
		Destroy(ui);
	}

	public void DestroyAllUI(bool isPopup)
	{
		foreach (GameObject ui in m_uis.Values)
		{
			Destroy(ui);
		}
		m_uis.Clear();
	}
}
