using UnityEngine;

/// <summary>The opening comic: one page at a time; the tap on the last page completes and closes it.</summary>
public class UIComic : MonoBehaviour
{
	public GameObject[] m_pages;

	public System.Action onComplete;

	private int m_page = 0;

	void OnEnable()
	{
		ShowPage(0);
	}

	public void OnClickNext()
	{
		if (m_page + 1 < m_pages.Length)
		{
			ShowPage(m_page + 1);
			return;
		}

		if (onComplete != null)
		{
			onComplete();
		}
		SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, true);
	}

	private void ShowPage(int page)
	{
		m_page = page;
		for (int i = 0; i < m_pages.Length; i++)
		{
			m_pages[i].SetActive(i == page);
		}
	}
}
