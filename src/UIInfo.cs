/*
 * Drives the in-game HUD. It switches among three groups of objects in response to camera and
 * game-controller events, and keeps the coin, key, score and multiplier texts in step with the
 * change subjects it subscribes to. It also runs a one-second countdown that can follow a
 * transform, shows and hides a skill message, and opens the shop at a given section. When the
 * application is paused while the pause button is showing, it pauses the game and opens the pause
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIInfo : MonoBehaviour
{
	/// <summary>
	/// A zero count's icon and text get this alpha, while any other count gets the full alpha
	/// below; the score texts reuse the same pair.
	/// </summary>
	private const float ALPHA_AS_ZERO = 0.5f;
	private const float ALPHA_AS_NO_ZERO = 1f;

	/// <summary>
	/// GPHUDObjects is the group ShiftHUDGamePlay turns on, MRHUDObjects the group ShiftHUDMainRoom
	/// turns on and GOHUDObjects the group ShiftHUDGameOver turns on. Each Shift method deactivates
	/// the other two, and HideHUD deactivates all three. A null or empty array is skipped.
	/// </summary>
	[SerializeField] Transform[] GPHUDObjects = null;
	[SerializeField] Transform[] MRHUDObjects = null;
	[SerializeField] Transform[] GOHUDObjects = null;

	[SerializeField] Text m_textGoldCount = null;
	[SerializeField] tk2dSprite m_iconGold = null;
	[SerializeField] Text m_textSliverCount = null;
	[SerializeField] tk2dSprite m_iconSliver = null;
	[SerializeField] Text m_textCopperCount = null;
	[SerializeField] tk2dSprite m_iconCopper = null;
	[SerializeField] Text m_textCoinCount = null;
	[SerializeField] Text m_textGPCoinCount = null;
	[SerializeField] Text m_textKeyCount = null;
	[SerializeField] Text m_textGPKeyCount = null;
	[SerializeField] Text m_textScoreCount = null;
	[SerializeField] Text m_textScoreLabel = null;
	[SerializeField] Text m_textCountDown = null;
	[SerializeField] Text m_textScoreMultipler = null;

	[SerializeField] public Button PauseButton;

	public Text m_textInfo;
    
	public GameObject m_skillMessage;

	public ShowScore m_comboGetCoin;

	public bool isEnablePause;

	/// <summary>
	/// Seconds left on the countdown text, truncated from the float passed to StartCountDown.
	/// </summary>
	int m_countDownTimer;
	/// <summary>
	/// Transform that the countdown text tracks in LateUpdate; when null, the text stays where it
	/// is.
	/// </summary>
	Transform m_followTarget;

	CoinGoldChangedSubject m_goldChangedSubject;
	CoinSliverChangedSubject m_sliverChangedSubject;
	CoinCopperChangedSubject m_copperChangedSubject;
	CoinChangedSubject m_coinChangedSubject;
	KeyChangedSubject m_keyChangedSubject;
	ScoreChangedSubject m_scoreChangedSubject;
	SubjectUnlockedRoomsNumberChange m_subNumberUnlockedRooms;

	/// <summary>
	/// Shop instance opened by PlusKeys or PlusCoin. The previous one is destroyed before the next
	/// is created, so this script holds at most one.
	/// </summary>
	GameObject _oShop;

	void Awake ()
	{
		//Observer pattern, the subject setup is in awake state, so can be observed by other script in Start state.
		m_goldChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<CoinGoldChangedSubject> ();
		m_sliverChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<CoinSliverChangedSubject> ();
		m_copperChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<CoinCopperChangedSubject> ();
		m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<CoinChangedSubject> ();
		m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<KeyChangedSubject> ();
		m_scoreChangedSubject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<ScoreChangedSubject> ();
		m_subNumberUnlockedRooms = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<SubjectUnlockedRoomsNumberChange> ();
		// Moving the camera up or down hides every HUD group; moving it back restores the
		// main-room layout.
		CameraMove cameraMove = Camera.main.GetComponent<CameraMove> ();
		if (cameraMove != null) {
			cameraMove.OnCameraMoveUp += delegate {
				HideHUD ();
			};
			cameraMove.OnCameraMoveDown += delegate {
				HideHUD ();
			};
			cameraMove.OnCameraMoveBack += delegate {
				ShiftHUDMainRoom ();
			};
		}

		//Endless Mode
		SingletonBehaviour<GameController>.Instance ().OnLoadCharacterInMainRoom += OnLoadCharacter;
		// Loading a character refreshes the multiplier text, and game start switches to the
		// gameplay layout.
		SingletonBehaviour<GameController>.Instance ().EventGameStart += delegate {
			ShiftHUDGamePlay ();
		};
		SingletonBehaviour<GameController>.Instance ().EventGameResume += delegate {
			OnGameResume ();
		};
	}

	// Use this for initialization
	void Start ()
	{
		// Each subject's OnNotify goes to a handler that rereads its value and rewrites the
		// matching text; the unlocked-rooms subject drives the multiplier text.
		m_goldChangedSubject.OnNotify += OnGoldChanged;
		m_sliverChangedSubject.OnNotify += OnSliverChanged;
		m_copperChangedSubject.OnNotify += OnCopperChanged;
		m_coinChangedSubject.OnNotify += OnCoinChanged;
		m_keyChangedSubject.OnNotify += OnKeyChanged;
		m_scoreChangedSubject.OnNotify += OnScoreChanged;
		m_subNumberUnlockedRooms.OnNotify += OnScoreMultiplerChanged;

		// The countdown, info text and skill message start hidden; RestAction hides them again on
		// every enable.
		m_textCountDown.gameObject.SetActive (false);
		m_textInfo.gameObject.SetActive (false);
		m_skillMessage.SetActive (false);
	}

	void OnEnable ()
	{
		// The layout follows the current state: PLAYING gives the gameplay layout, and any other
		// state gives the main-room layout.
		if (SingletonBehaviour<GameController>.Instance ().GetCurrentGameState () == GameController.eGameState.PLAYING) {
			ShiftHUDGamePlay ();
		} else {
			ShiftHUDMainRoom ();
		}

		// RestAction also touches m_skillMessage and m_comboGetCoin, so both references must be
		// assigned in the scene.
		this.RestAction ();
		CheckTutorialToHiddenGameObjects();
	}
	
	void CheckTutorialToHiddenGameObjects()
	{
		
		bool isFinishTap = true;
		bool isFinishScientist = true;
		TutorialManager tutorialManager = SingletonBehaviour<TutorialManager>.Instance();
		if(tutorialManager)
		{
			isFinishTap = tutorialManager.IsTutorialFinished(TutorialManager.eEventSequence.TAP_TO_START); 
			isFinishScientist = tutorialManager.IsTutorialFinished(TutorialManager.eEventSequence.INTRODUCE_SCIENTIST); 
		}
		// The object in m_ktplayButton is hidden each time this runs, which is on every enable and
		// every main-room shift.
		m_ktplayButton.SetActive (false);
	}
	/// <summary>
	/// In the main room, both buttons need the regular tutorial steps to be over. The video button
	/// also needs the platform's recording support, and m_yodoGmg needs a region check plus an
	/// online value equal to "on". Outside the main room, both are hidden.
	/// </summary>
	public void RefreshInfoButton(bool isMain){
		if (isMain) {
			bool isVideoButtonShow = TutorialManager.IsRegularStepEnd && ReplayKit.IsSupported ();
			m_videoButton.SetActive (isVideoButtonShow);

			bool isGmgButtonShow = TutorialManager.IsRegularStepEnd && Yodo1SDK.IsChinaRegion () && Yodo1SDK.OnlineValue ("Yodo1SDK_GMG").Equals ("on");
			m_yodoGmg.SetActive (isGmgButtonShow);
			// When only the video button shows, it takes the slot at x 80. Otherwise m_yodoGmg
			// takes x 80 and the video button x 200, even when one of them is hidden.
			if (!isGmgButtonShow && isVideoButtonShow) {
				m_videoButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (80f, -45f);
			} else {
				m_yodoGmg.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (80f, -45f);
				m_videoButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (200f, -45f);
			}
		} else {
			m_videoButton.SetActive (false);
			m_yodoGmg.SetActive (false);
		}
	}
	void OnLoadCharacter (CharacterManager.CharacterInfo info)
	{
		OnScoreMultiplerChanged ();
	}

	public void ShiftHUDGameOver ()
	{
		if (GPHUDObjects != null && GPHUDObjects.Length > 0) {
			for (int i = 0; i < GPHUDObjects.Length; i++) {
				GPHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MRHUDObjects != null && MRHUDObjects.Length > 0) {
			for (int i = 0; i < MRHUDObjects.Length; i++) {
				MRHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (GOHUDObjects != null && GOHUDObjects.Length > 0) {
			for (int i = 0; i < GOHUDObjects.Length; i++) {
				GOHUDObjects [i].gameObject.SetActive (true);
			}
		}
	}

	public void ShiftHUDGamePlay ()
	{
		if (MRHUDObjects != null && MRHUDObjects.Length > 0) {
			for (int i = 0; i < MRHUDObjects.Length; i++) {
				MRHUDObjects [i].gameObject.SetActive (false);
			}
		}
        
		if (GOHUDObjects != null && GOHUDObjects.Length > 0) {
			for (int i = 0; i < GOHUDObjects.Length; i++) {
				GOHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (GPHUDObjects != null && GPHUDObjects.Length > 0) {
			for (int i = 0; i < GPHUDObjects.Length; i++) {
				GPHUDObjects [i].gameObject.SetActive (true);
			}
		}
        
		// Pause stays off while the state is GAMEOVER, and EnablePause also keeps the button
		// hidden until the regular tutorial ends.
		if (SingletonBehaviour<GameController>.Instance ().GetGameState () == GameController.eGameState.GAMEOVER)
			EnablePause (false);
		else
			EnablePause (true);

		// Score and label return to full alpha here, undoing the dimming that GameOverScoreChange
		// applies to a zero score.
		Color color = this.m_textScoreCount.color;
		color.a = ALPHA_AS_NO_ZERO;
		this.m_textScoreCount.color = color;
		this.m_textScoreLabel.color = color;
	}

	public void ShiftHUDMainRoom ()
	{
		if (GOHUDObjects != null && GOHUDObjects.Length > 0) {
			for (int i = 0; i < GOHUDObjects.Length; i++) {
				GOHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (GPHUDObjects != null && GPHUDObjects.Length > 0) {
			for (int i = 0; i < GPHUDObjects.Length; i++) {
				GPHUDObjects [i].gameObject.SetActive (false);
			}
		}
    
		if (MRHUDObjects != null && MRHUDObjects.Length > 0) {
			for (int i = 0; i < MRHUDObjects.Length; i++) {
				MRHUDObjects [i].gameObject.SetActive (true);
			}
		}
        CheckTutorialToHiddenGameObjects();
	}

	public void EnablePause (bool enable)
	{
		// The button is both made non-interactable and deactivated, and isEnablePause records the
		// request only when the button exists.
		if (PauseButton != null && PauseButton.gameObject != null) {
			PauseButton.interactable = enable;
            
			PauseButton.gameObject.SetActive (enable);
            
			isEnablePause = enable;
		}
        
		// Until the regular tutorial steps end, the button is hidden even when enable is true.
		if (!TutorialManager.IsRegularStepEnd)
			PauseButton.gameObject.SetActive (false);
	}

	public void OpenOptions ()
	{

		SingletonBehaviour<UIManager>.Instance ().LoadUI ("UI/Missions/OptionScreen");
	}

	public void HideHUD ()
	{
		if (GPHUDObjects != null && GPHUDObjects.Length > 0) {
			for (int i = 0; i < GPHUDObjects.Length; i++) {
				GPHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MRHUDObjects != null && MRHUDObjects.Length > 0) {
			for (int i = 0; i < MRHUDObjects.Length; i++) {
				MRHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (GOHUDObjects != null && GOHUDObjects.Length > 0) {
			for (int i = 0; i < GOHUDObjects.Length; i++) {
				GOHUDObjects [i].gameObject.SetActive (false);
			}
		}
	}

	private void OnGameResume ()
	{
	}

	//implement Observer Pattern
	public void OnGoldChanged ()
	{
		// Each observer handler rereads the current in-game count from Helper and passes it
		// through SetCoinValue; the Set methods below pass a given value through the same rule.
		SetCoinValue (m_iconGold, m_textGoldCount, Helper.GetGoldInGame ());
	}

	public void OnSliverChanged ()
	{
		SetCoinValue (m_iconSliver, m_textSliverCount, Helper.GetSliverInGame ());
	}

	public void OnCopperChanged ()
	{
		SetCoinValue (m_iconCopper, m_textCopperCount, Helper.GetCopperInGame ());
	}

	public void SetGoldValue (int gold)
	{
		SetCoinValue (m_iconGold, m_textGoldCount, gold);
	}

	public void SetSliverValue (int sliver)
	{
		SetCoinValue (m_iconSliver, m_textSliverCount, sliver);
	}

	public void SetCopperValue (int copper)
	{
		SetCoinValue (m_iconCopper, m_textCopperCount, copper);
	}

	void SetCoinValue (tk2dSprite icon, Text lable, int coins)
	{
		// A zero count dims the icon and text to 0.5, and any other count, negative included,
		// keeps 1. For example, going from 3 to 0 sets both to 0.5 and turns the text's Outline
		// off; going back to 1 restores alpha 1 and the Outline.
		float alpha = (coins == 0 ? ALPHA_AS_ZERO : ALPHA_AS_NO_ZERO);
		Color color;

		if (icon) {
			color = icon.color;
			if (color.a != alpha) {
				color.a = alpha;
				icon.color = color;
			}
		}

		// Alpha and Outline are written only when the alpha actually changes, while the number
		// text is rewritten on every call.
		if (lable) {
			color = lable.color;
			if (color.a != alpha) {
				color.a = alpha;
				lable.color = color;

				Outline outLine = lable.GetComponent<Outline> ();
				if (outLine != null) {
					outLine.enabled = !(alpha == ALPHA_AS_ZERO);
				}
			} 
            
			lable.text = coins.ToString ();
		}
	}

	public void OnCoinChanged ()
	{
		// Helper supplies the count as a string, which is parsed to an int and reformatted for
		// both coin labels; int.Parse throws if the string is not an integer.
		string str = Utility.SetNumFormat (int.Parse (Helper.GetCoinToShow ()));
		m_textCoinCount.text = str;
		m_textGPCoinCount.text = str;
	}

	public void OnKeyChanged ()
	{
		m_textKeyCount.text = "" + Helper.GetKey ();
		m_textGPKeyCount.text = "" + Helper.GetKey ();
	}

	public void OnScoreChanged ()
	{
		// Shows the controller's distance, formatted and prefixed with a space, the same format
		// GameOverScoreChange uses.
		m_textScoreCount.text = " " + Utility.SetNumFormat (SingletonBehaviour<GameController>.Instance ().GetDistance ());
	}

	void OnScoreMultiplerChanged ()
	{
		int multipler = Helper.GetGameController ().GetScoreMultiple ();
		// For example, a multiple of 3 shows "3X".
		m_textScoreMultipler.text = multipler.ToString () + "X";
	}

	void LateUpdate ()
	{
		// Placing the text in LateUpdate puts it two units above the target after the target has
		// moved this frame, and only while the countdown text is active.
		if (m_textCountDown.IsActive () && m_followTarget) {
			m_textCountDown.transform.position = m_followTarget.position + Vector3.up * 2;
		}
	}

	public void StartCountDown (float countDownTime, Transform target = null)
	{
		m_followTarget = target;
		m_textCountDown.gameObject.SetActive (true);
		// The cast truncates, so 3.9 becomes 3: the text shows 3, then 2 and 1 a second apart, and
		// on reaching 0 EndCountDown hides it.
		m_countDownTimer = (int)countDownTime;
		m_textCountDown.text = m_countDownTimer.ToString ();
		Invoke ("CountDown", 1.0f);
	}

	public void EndCountDown ()
	{
		m_followTarget = null;
		m_textCountDown.gameObject.SetActive (false);
		// CancelInvoke with no arguments cancels every pending Invoke on this component, and
		// CountDown is the only one this class schedules.
		CancelInvoke ();
	}

	void CountDown ()
	{
		m_countDownTimer--;
		m_textCountDown.text = m_countDownTimer.ToString ();
		// A starting value of 0 or less still waits one second, then goes negative and ends here.
		if (m_countDownTimer > 0) {
			Invoke ("CountDown", 1.0f);
		} else {
			EndCountDown ();
		}
	}

	public void ShowSkillMessage (int characterID)
	{
		// The animation restarts from its first frame with speed reset to 1, and Init runs only
		// when an Animator is present.
		if (m_skillMessage) {
			m_skillMessage.SetActive (true);
			Animator anim = m_skillMessage.GetComponent<Animator> ();
			if (anim) {
				anim.speed = 1;
				anim.Play ("SkillMessage", -1, 0f);
				SkillMessageInit skillMessageInit = m_skillMessage.GetComponent<SkillMessageInit> ();
				if (skillMessageInit) {
					skillMessageInit.Init (characterID);
				}
			}
		}
	}

	public void HideSkillMessage ()
	{
		if (m_skillMessage) {
			Animator anim = m_skillMessage.GetComponent<Animator> ();
			if (anim) {
				// Hiding plays a separate animation state and leaves the object active.
				anim.Play ("HideMessage");
			}
		}
	}
    /// <summary>
    /// PlusKeys and PlusCoin load the same shop prefab and differ only in the section they pass: 1
    /// here, 0 for coins.
    /// </summary>
    public void PlusKeys()
    {
			if (null != this._oShop)
					Destroy(this._oShop);

			this._oShop = Instantiate(Resources.Load<GameObject>("UI/Shop/Shop"));
        
			Shop shop = this._oShop.GetComponent<Shop>();
			if (null != shop)
					shop.SetSection(1);
    }
    public void PlusCoin()
    {
			if (null != this._oShop)
					Destroy(this._oShop);

			this._oShop = Instantiate(Resources.Load<GameObject>("UI/Shop/Shop"));

			Shop shop = this._oShop.GetComponent<Shop>();
			if (null != shop)
					shop.SetSection(0);
    }
	/// <summary>
	/// Hides the countdown, the info text (also clearing it), the skill message and the combo coin
	/// display; OnEnable calls it on every enable.
	/// </summary>
	public void RestAction ()
	{
		m_textCountDown.gameObject.SetActive (false);
		m_textInfo.gameObject.SetActive (false);
		m_textInfo.text = "";
		m_skillMessage.SetActive (false);
		m_comboGetCoin.gameObject.SetActive (false);
	}

	public void ResectTextInfo ()
	{
		m_textInfo.gameObject.SetActive (false);
		m_textInfo.text = "";
	}

	public void ClickBtnPlusCoinInMainRoom ()
	{
		GameController.EnterBatterySaving ();
		PlusCoin ();
		StatisticsAnalytics.CustomEvent ("MainRoom_ClickPlusCoin");
	}

	public void ClickBtnPauseInGameplay ()
	{
		// Works as a toggle: a PAUSE state resumes the game, and any other state pauses it and
		// sends an analytics event.
		if (SingletonBehaviour<GameController>.Instance ().GetGameState () == GameController.eGameState.PAUSE) {
			SingletonBehaviour<GameController>.Instance ().GameResume ();
		} else {
			SingletonBehaviour<GameController>.Instance ().GamePause ();
			StatisticsAnalytics.CustomEvent ("Gameplay_Pause");
		}
	}
	[SerializeField]
	private GameObject m_ktplayButton;
	[SerializeField]
	private GameObject m_yodoGmg;
	[SerializeField]
	private GameObject m_coinInfo;
	[SerializeField]
	private GameObject m_settingButton;
	[SerializeField]
	private GameObject m_videoButton;
	public void ClickBtnShowGMG()
    {
        Yodo1SDK.ShowGmG();
    }

	/// <summary>
	/// Only a zero score dims the score and its label; a nonzero score leaves the alpha as it was,
	/// and ShiftHUDGamePlay restores it to full.
	/// </summary>
	public void GameOverScoreChange (int score)
	{
		m_textScoreCount.text = " " + Utility.SetNumFormat (score);
		if (score == 0) {
			Color color = this.m_textScoreCount.color;
			color.a = ALPHA_AS_ZERO;
			this.m_textScoreCount.color = color;
			this.m_textScoreLabel.color = color;
		}
	}

	private void OnApplicationPause (bool isPause)
	{
		// Reacts only to going into the background. It acts only while the pause button is
		// showing, and only when the pause screen is not already found and active.
		if (isPause) {
			if (PauseButton.gameObject.activeSelf) {
				string uiPauseScreen = "Missions/UIPauseScreen";
				GameObject p = SingletonBehaviour<UIManager>.Instance ().FindUI (uiPauseScreen);
				if (p == null || !p.activeSelf) {
					ClickBtnPauseInGameplay ();
					p = SingletonBehaviour<UIManager>.Instance ().LoadUI (uiPauseScreen);
					p.GetComponent<UIPauseScreen> ().RefreshView (UIPauseScreen.PauseType.Normal);
				}
			}
		}
	}
}
