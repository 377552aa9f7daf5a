using UnityEngine;

/// <summary>The tutorial spotlight of the main HUD: its animation shows after a delay, its click button on demand.</summary>
public class SpotLightUIAnim : MonoBehaviour
{
	public GameObject m_anim;
	public GameObject m_clickButton;

	public void ShowAnimByDelay(float delay)
	{
		m_anim.SetActive(false);
		m_clickButton.SetActive(false);
		CancelInvoke("ShowAnim");
		Invoke("ShowAnim", delay);
	}

	public void ShowClickButton()
	{
		m_clickButton.SetActive(true);
	}

	private void ShowAnim()
	{
		m_anim.SetActive(true);
	}
}
