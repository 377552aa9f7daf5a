using UnityEngine;
using UnityEngine.UI;

/// <summary>The teaching popup of a tutorial room: a message and an animation; a tap calls OnClick.</summary>
public class UITeachInRoom : MonoBehaviour
{
	public Text m_message;
	public Animator m_animator;

	public System.Action OnClick;

	public void SetMessageKey(string key)
	{
		m_message.text = TextHelper.Text(key);
	}

	public void SetTeachAnim(string animName)
	{
		m_animator.Play(animName);
	}

	public void OnButtonClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
