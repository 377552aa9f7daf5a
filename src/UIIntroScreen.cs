/*
 * Runs the intro loading screen. Start counts logins in PlayerPrefs, subscribes to the room-loaded
 * and character-loaded subjects, hides the loading UI, silences the AudioListener and picks the
 * language icon. Each notification unsubscribes itself and sets its flag, and GameBereit destroys
 * the screen once both flags are set, in either order. The room notification also restores sound
 * according to the mute setting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
public class UIIntroScreen : MonoBehaviour
{
	Camera m_main;
	[SerializeField] float m_distanceToDecelerate;
	[SerializeField] float m_deceleration;
	[SerializeField] GameObject imgObj = null;

	[SerializeField]
	private Sprite[] langSprites = null;
	[SerializeField]
	private Image iconImage = null;
	bool m_roomLoaded = false;
	bool m_characterLoaded = false;
	List<GameObject> m_hidden = new List<GameObject> ();
	/// <summary>
	/// Being static, IsOver can be read without an instance; Start resets it and the room
	/// notification sets it.
	/// </summary>
	static bool m_isOver = false;

	void Start ()
	{
		m_main = Camera.main;
		m_roomLoaded = false;
		m_characterLoaded = false;
		m_isOver = false;

		// The first launch (stored count 0) also sends an analytics event. Every launch stores the
		// count plus one, so 0 becomes 1 and 4 becomes 5.
		Global.loginCount = PlayerPrefs.GetInt ("loginCount", 0);
		if (Global.loginCount == 0) {
			StatisticsAnalytics.CustomEvent ("ShowLoadingScreen");
			Global.loginCount++;
			PlayerPrefs.SetInt ("loginCount", Global.loginCount);
		} else {
			Global.loginCount++;
			PlayerPrefs.SetInt ("loginCount", Global.loginCount);
		}
        
		//Observer pattern room loaded notification.
		LoadingCompletedSubject roomSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<LoadingCompletedSubject> ();
            
		if (roomSubject) {
			roomSubject.OnNotify += RoomLoadNotify;
		}
        
		//Observer pattern character loaded notification.
		SubjectLoadingCharacter characterSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<SubjectLoadingCharacter> ();
		if (characterSubject) {
			characterSubject.OnNotify += CharacterLoadNotify;
		}
        
		//Hide UI Loading
		AddHiddenObject (SingletonBehaviour<UIManager>.Instance ().FindUI ("UILoading"));
        
		//Hide All Hidden Object
		for (int i = 0; i < m_hidden.Count; i++)
			m_hidden [i].SetActive (false);

		// The image object appears half a second after Start.
		Invoke ("StartImg", 0.5F);

		//Set Global Volume
		AudioListener.volume = 0;
		// All sound through the listener stays silent until the room has loaded, while the music
		// source follows its own mute setting right away.
		Singleton<GameManager>.Instance ().GetGlobal ().GetComponent<AudioSource> ().volume = Global.IsMuteMusic ? 0 : 1;

		iconImage.sprite = GetTargetLanguageIcon ();
	}

	private void StartImg ()
	{
		imgObj.SetActive (true);
	}

	public static bool IsOver {
		get {
			return m_isOver;
		}
	}

	void AddHiddenObject (GameObject hiddenObject)
	{
		if (hiddenObject != null && !m_hidden.Contains (hiddenObject))
			m_hidden.Add (hiddenObject);
	}

	void RoomLoadNotify ()
	{
		LoadingCompletedSubject roomSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<LoadingCompletedSubject> ();
            
		if (roomSubject) {
			// IsOver becomes true only when the subject is still found.
			m_isOver = true;
			roomSubject.OnNotify -= RoomLoadNotify;
		}
        
		m_roomLoaded = true;
        
		//Set AudioListener Volume
		AudioListener.volume = Global.IsMuteSound ? 0 : 1;

		GameBereit ();
	}

	void CharacterLoadNotify ()
	{
		SubjectLoadingCharacter characterSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<SubjectLoadingCharacter> ();
		if (characterSubject) {
			characterSubject.OnNotify -= CharacterLoadNotify;
		}
        
		m_characterLoaded = true;
        
		GameBereit ();
	}

	void GameBereit ()
	{
		// Both loads must report first; whichever notification arrives first only sets its own
		// flag.
		if (m_roomLoaded && m_characterLoaded) {
			SingletonBehaviour<UIManager>.Instance ().DestroyUI (this.gameObject, true);
		}
	}

	private Sprite GetTargetLanguageIcon()
	{
		// Falls back to the first sprite when no sprite name equals the current language string;
		// an empty langSprites array throws here.
		Sprite icon = langSprites [0];
		string language = TextHelper.CurrentLanguage ();
		foreach (Sprite langIcon in langSprites) {
			if (langIcon.name.Equals (language)) {
				icon = langIcon;
				break;
			}
		}

		return icon;
	}
}
