using UnityEngine;
using UnityEngine.UI;

public static class UIEffect
{
	public static void SetButtonFlash(Button button)
	{
		Animator anim = button.GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play("Flash");
		}
	}
}
