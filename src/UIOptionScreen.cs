using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options screen: a switch each for music, sound and battery saving, saved at once (Main reads
/// them back at start), beside the item and power-up screens. The screen opens in battery saving
/// and leaves it when it goes, by its close button or theirs.
/// </summary>
public class UIOptionScreen : MonoBehaviour
{
	[SerializeField] Text m_textMusic = null;
	[SerializeField] Text m_textSound = null;
	[SerializeField] Text m_textBatterySaving = null;

	void Start ()
	{
		RefreshInfo ();
	}

	public void ClickBtnMusic ()
	{
		Global.IsMuteMusic = !Global.IsMuteMusic;
		PlayerPrefs.SetInt ("Global.IsMuteMusic", Global.IsMuteMusic ? 1 : 0);
		// Applied as UIIntroScreen does.
		Singleton<GameManager>.Instance ().GetGlobal ().GetComponent<AudioSource> ().volume = Global.IsMuteMusic ? 0 : 1;
		PlayerPrefs.Save ();
		RefreshInfo ();
	}

	public void ClickBtnSound ()
	{
		Global.IsMuteSound = !Global.IsMuteSound;
		PlayerPrefs.SetInt ("Global.IsMuteSound", Global.IsMuteSound ? 1 : 0);
		AudioListener.volume = Global.IsMuteSound ? 0 : 1;
		PlayerPrefs.Save ();
		RefreshInfo ();
	}

	/// <summary>
	/// Takes effect when the screen goes (GameController.LeaveBatterySaving).
	/// </summary>
	public void ClickBtnBatterySaving ()
	{
		Main.IsBatterySaving = !Main.IsBatterySaving;
		PlayerPrefs.Save ();
		RefreshInfo ();
	}

	public void Close ()
	{
		GameObject.Destroy (this.gameObject);
	}

	void OnDestroy ()
	{
		GameController.LeaveBatterySaving ();
	}

	void RefreshInfo ()
	{
		m_textMusic.text = "Music: " + (Global.IsMuteMusic ? "Off" : "On");
		m_textSound.text = "Sound: " + (Global.IsMuteSound ? "Off" : "On");
		m_textBatterySaving.text = "Battery saving: " + (Main.IsBatterySaving ? "On" : "Off");
	}
}
