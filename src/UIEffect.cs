using UnityEngine;
using UnityEngine.UI;

public static class UIEffect
{
	/// <summary>Plays the button's "Flash" animation.</summary>
	public static void SetButtonFlash(Button button)
	{
		button.GetComponent<Animator>().Play("Flash");
	}
}
