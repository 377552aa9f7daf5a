using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the gacha screens. A spin costs kSpinCostCount of the subclass's currency; from the
/// spin until a result popup (a child named "Popup...") shows, the buttons do nothing.
/// </summary>
public class UIGacha : MonoBehaviour
{
	protected int kSpinCostCount = Global.CHARACTER_GACHA_COST;
	protected string kSpinCostName = "Coins";

	[SerializeField] protected Button m_btnSpin;
	[SerializeField] protected Button m_btnBack;
	[SerializeField] protected Button m_btnCheatAddCoin;
	[SerializeField] protected Button m_btnCheatAddKey;

	protected SpinResult _curSpinResult = new SpinResult();

	private bool m_locked;
	private GameObject m_spotLight;

	protected void OnEnable()
	{
		OnInit();
	}

	protected virtual void OnInit()
	{
		UnlockUI();
	}

	protected virtual SpinResult OnSpin()
	{
		return _curSpinResult;
	}

	protected virtual void OnSpinFailed()
	{
	}

	protected virtual int OnGetCurrency()
	{
		return 0;
	}

	protected virtual void OnSpendCurrency(int count)
	{
	}

	protected virtual void OnBtnAwesomeDown()
	{
	}

	protected int GetCurrency()
	{
		return OnGetCurrency();
	}

	/// <summary>
	/// Does nothing without enough currency; OnSpin fills _curSpinResult (its return value is not used).
	/// </summary>
	public void Spin()
	{
		if (OnGetCurrency() < kSpinCostCount)
		{
			return;
		}
		LockUI();
		OnSpendCurrency(kSpinCostCount);
		OnSpin();
		if (!_curSpinResult.m_succeed)
		{
			OnSpinFailed();
		}
	}

	public void ClickBtnSpin()
	{
		if (!m_locked)
		{
			Spin();
		}
	}

	public void ClickBtnAwesome()
	{
		OnBtnAwesomeDown();
	}

	public void ClickBtnBack()
	{
		if (!m_locked)
		{
			SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, false);
		}
	}

	protected void LockUI()
	{
		if (m_locked)
		{
			return;
		}
		m_locked = true;
		SetButtonsInteractable(false);
		StartCoroutine(UnlockWhenResultShows());
	}

	void UnlockUI()
	{
		m_locked = false;
		SetButtonsInteractable(true);
	}

	void SetButtonsInteractable(bool interactable)
	{
		foreach (Button b in new Button[] { m_btnSpin, m_btnBack, m_btnCheatAddCoin, m_btnCheatAddKey })
		{
			b.interactable = interactable;
		}
	}

	/// <summary>
	/// Waits a frame first, so a popup still open from the last spin does not count as the result.
	/// </summary>
	IEnumerator UnlockWhenResultShows()
	{
		do
		{
			yield return null;
		}
		while (m_locked && !IsResultShown());
		UnlockUI();
	}

	bool IsResultShown()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name.StartsWith("Popup") && child.gameObject.activeSelf)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The tutorial's spotlight on the spin button, made once.
	/// </summary>
	protected void AddSpotLight()
	{
		if (m_spotLight == null)
		{
			m_spotLight = Instantiate(Resources.Load("SceneObjects/SpotlightUI")) as GameObject;
			m_spotLight.transform.SetParent(m_btnSpin.transform);
			m_spotLight.transform.localScale = Vector3.one;
			m_spotLight.transform.localPosition = Vector3.zero;
		}
	}

	protected void ShowSpotLight()
	{
		if (m_spotLight != null)
		{
			m_spotLight.SetActive(true);
			m_spotLight.GetComponent<SpotLightUIAnim>().ShowAnimByDelay(0);
		}
	}
}
