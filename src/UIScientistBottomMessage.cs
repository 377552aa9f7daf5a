using UnityEngine;
using UnityEngine.UI;

/// <summary>The scientist's message at the bottom of the screen; a tap calls OnClick.</summary>
public class UIScientistBottomMessage : MonoBehaviour
{
	public Text m_message;

	public System.Action OnClick;

	public void SetMessageKey(string key)
	{
		m_message.text = TextHelper.Text(key);
	}

	public void OnButtonClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
