/*
 * Drives the main room screen's HUD. Camera-move events and button clicks switch between
 * character, room, mission, main and room-gallery groups of objects, and tutorial flags decide
 * which buttons are shown. Button handlers open one side panel at a time through the UI manager,
 * tracked in m_uiList, and start play through the main room, which is fetched lazily from the room
 * loader. Coin-change notifications make the character gacha button flash once enough coins are
 * held. A spotlight overlay is created in Awake only while the regular tutorial is unfinished, and
 * the spotlight methods do nothing without it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class UIMain : MonoBehaviour
{
	#region HUD Object
	/// <summary>
	/// Each HUD group is a set of objects switched on or off together by SetHUDGroup or the
	/// ShiftHUD methods.
	/// </summary>
	[SerializeField]
	private Transform[] CharHUDObjects;
	[SerializeField]
	private Transform[] RoomHUDObjects;
	[SerializeField]
	private Transform[] MissionHUDObjects;
	[SerializeField]
	private Transform[] MainHUDObjects;
	[SerializeField]
	private Transform[] RoomGalleryHUDObjects;

	/// <summary>
	/// Shown only when Yodo1SDK reports a debug device; see CheckDebugButtons.
	/// </summary>
	[SerializeField]
	private Transform[] DebugHUDObjects;

	#endregion

	public Text	TxtNumberChars;
	public GameObject	m_roomButton;

	public GameObject	m_characterButton;
	public GameObject	m_characterGachaButton;
	public GameObject	m_backButtonLeft;
	public GameObject	m_backButtonMiddle;
	public GameObject	m_gamePlayButton;
	public GameObject	m_randomCharButton;
	public GameObject	m_roomGalleryButton;
	public GameObject	m_randomRoomButton;
	public GameObject	m_returnMainRoomButton;
	public GameObject	m_selectRoomButton;


	[HideInInspector]
	public GameObject spotLight;

    private CameraMove cameraMove;

    /// <summary>
    /// Set when the room gallery is asked for while this object is inactive; Refresh, run from
    /// OnEnable, opens the gallery and clears the flag.
    /// </summary>
    private bool m_isGoingToRoomGallery = false;
    private MainRoom m_mainRoom;

    /// <summary>
    /// Panels opened by the ClickBtn handlers, so the next handler can close them before opening
    /// its own.
    /// </summary>
    private List<GameObject> m_uiList = new List<GameObject>();
    /// <summary>
    /// The tutorial handlers are kept so OnDestroy can remove exactly these delegates. They stay
    /// null when Awake skips them, and removing null is harmless.
    /// </summary>
    private System.Action m_onWakeUpBegin;
    private System.Action m_onWakeUpEnd;

    #region Callbacks

    void Awake()
	{
		// These tutorial hooks are added only while the wake-up lesson is unfinished, so the
		// character button stays hidden during that lesson; OnDestroy removes them.
		if( !TutorialManager.IsTeachWakeUpCharacter )
		{
			TutorialWakeUpCharacter.Begin += m_onWakeUpBegin = delegate(){
				if(m_characterButton)
				{
					m_characterButton.SetActive( false );
				}
			};

			TutorialWakeUpCharacter.End += m_onWakeUpEnd = delegate(){
				if(m_characterButton)
				{
					m_characterButton.SetActive( true );
				}
			};
		}

        var subject = SingletonBehaviour<SubjectManager>.Instance ().GetSubject<CoinChangedSubject> ();
		if (subject != null)
			subject.OnNotify += HandleOnNotify;

        // Uses the mover from GameCamera, and the same reference is used later by OnRoomSelected.
        // Moving the camera up, down or back shows the character, room or main HUD.
        cameraMove = GameCamera.Instance.Mover;
		if (cameraMove != null) {
			cameraMove.OnCameraMoveUp += delegate() {
				ShiftHUDChar ();
			};
			cameraMove.OnCameraMoveDown += delegate() {
				ShiftHUDRoom ();
			};
			cameraMove.OnCameraMoveBack += delegate() {
				ShiftHUDMain ();
			};
		}

		// The spotlight is created only while the regular tutorial steps are unfinished, so later
		// sessions have no spotlight.
		if( !TutorialManager.IsRegularStepEnd )
		{
			AddSpotLight();
		}
    }

    void Start()
	{
		HideButton ();
        // Removing before adding keeps a single subscription even if this handler was already
        // registered with the controller.
        SingletonBehaviour<GameController> .Instance ().OnLoadCharacterInMainRoom -= OnLoadCharacterInMainRoom;
        SingletonBehaviour<GameController> .Instance ().OnLoadCharacterInMainRoom += OnLoadCharacterInMainRoom;

    }

    void OnEnable()
	{
        ShowPlayButton(true);
        Refresh();

		if( TutorialManager.IsRegularStepEnd )
		{
			// An interstitial is shown each time the screen is enabled, but only after the regular
			// tutorial steps are done.
			SingletonBehaviour<KTPlaySDK>.Instance().ShowInterstitial();
		}
	}

    void OnDestroy()
	{
		TutorialWakeUpCharacter.Begin -= m_onWakeUpBegin;
		TutorialWakeUpCharacter.End -= m_onWakeUpEnd;
	}

    /// <summary>
    /// Plays the flash animation only when coins are at least the character gacha cost, and it is
    /// never stopped here.
    /// </summary>
    void HandleOnNotify ()
	{
		int coinNeeded = Global.CHARACTER_GACHA_COST;

		if (m_characterGachaButton != null)
		{
			Animator anim = m_characterGachaButton.GetComponent<Animator> ();
			if (anim != null && Helper.GetCoin () >= coinNeeded) {
				anim.Play ("Flash_Interval");
			}
		}
	}
	#endregion

	private void CheckDebugButtons()
	{
		bool bDebug = Yodo1SDK.IsDebuger();
		SetHUDGroup(DebugHUDObjects, bDebug);
	}

	void Refresh()
	{
		CheckDebugButtons();

		if( m_backButtonLeft )
		{
			m_backButtonLeft.SetActive(false);
		}

		if( m_backButtonMiddle )
		{
			m_backButtonMiddle.SetActive(true);
		}

		// Finishes a room-gallery request made while this object was inactive; see
		// ShowRoomGallery.
		if (m_isGoingToRoomGallery) {
			MainRoom.isGoingToRoomGallery = true;
			SetHUDGroup (MainHUDObjects, false);
			SetHUDGroup (RoomGalleryHUDObjects, true);
			m_isGoingToRoomGallery = false;
		}

		UIInfo info = SingletonBehaviour<UIManager> .Instance ().InfoUI ();
		if( info )
		{
			info.RefreshInfoButton( true );
		}

		// Called by name after one second, so the gacha button flash is checked again shortly
		// after the screen appears.
		Invoke("HandleOnNotify",1f);
	}

	void HideButton()
	{
		GameObject _gAD = GameObject.Find("RewardAD");

		GameObject _gLeaderBoard = GameObject.Find("LeaderBoard");

		if(_gAD && _gLeaderBoard)
		{
		}
	}

	void OnLoadCharacterInMainRoom(CharacterManager.CharacterInfo info)
	{
		if( !TutorialManager.IsTeachWakeUpCharacter )
		{
			return;
		}
	}

	#region UI callbacks

	private void AddUI(GameObject ui)
	{
		m_uiList.Add(ui);
	}

	/// <summary>
	/// Each tracked panel is destroyed through the UI manager and the list is cleared, so at most
	/// the newest panel stays tracked.
	/// </summary>
	private void DeleteAllUI()
	{
		foreach(GameObject ui in m_uiList)
		{
			SingletonBehaviour<UIManager>.Instance().DestroyUI(ui, false);
		}
		m_uiList.Clear();
	}

    /// <summary>
    /// The camera-move methods below look up CameraMove on Camera.main on each call and do nothing
    /// if it is absent.
    /// </summary>
    public void MoveCamera()
	{
        CameraMove cameraMove = Camera.main.GetComponent<CameraMove>();
        if (cameraMove != null)
		{
			cameraMove.Move();
        }
    }

    public void MoveCameraRight()
	{
        CameraMove cameraMove = Camera.main.GetComponent<CameraMove>();
        if (cameraMove != null)
		{
			cameraMove.MoveRight();
        }        
    }

    public void MoveCameraBack()
	{
        CameraMove cameraMove = Camera.main.GetComponent<CameraMove>();
        if (cameraMove != null)
		{
			cameraMove.MoveBack();
        }
    }

    public void MoveCameraDown()
	{
        CameraMove cameraMove = Camera.main.GetComponent<CameraMove>();
        if (cameraMove != null)
		{
            cameraMove.MoveDown();
        }

		// Moving down swaps the back buttons: left is shown and middle hidden, the reverse of what
		// Refresh sets.
		if( m_backButtonLeft )
		{
			m_backButtonLeft.SetActive(true);
		}

		if( m_backButtonMiddle )
		{
			m_backButtonMiddle.SetActive(false);
		}
    }

    /// <summary>
    /// Steps forward to the next unlocked character ID. The search starts at the current ID plus
    /// one and, after reaching 150, wraps to 106. It stops on a match or on coming back to the
    /// current ID. For example, with current ID 120 it tries 121 through 150, then 106 through 120.
    /// When nothing else is found, selectCharID stays 0 and nothing happens.
    /// </summary>
    public void BtnNextChar()
	{
        CharacterBase char_base = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (char_base != null)
		{
            int selectCharID = 0;
            List<CharacterManager.CharacterInfo> infoList = Singleton<CharacterManager>.Instance().GetCharacterList();
            // When the current ID plus one is 152 or more, the loop below never runs and no
            // character is selected.
            int curCharID = char_base.GetCharacterID() + 1;
            while (curCharID < 152)
            {
                bool isFind = false;
				// Each candidate ID needs a full scan of the character list, matching an unlocked
				// entry by m_index.
				for (int i = 0, max = infoList.Count; i < max; i++)
				{
					var v = infoList[i];
					if (v.m_isUnlocked && v.m_index == curCharID)
					{
						selectCharID = v.m_index;
						isFind = true;
						break;
					}
				}

                if (isFind || (curCharID == char_base.GetCharacterID()))
                {
                    break;
                }
                else
                {
                    if (curCharID >= 150)
                    {
                        curCharID = 106;
                    }
                    else
                    {
                        curCharID += 1;
                    }
                }
            }

            if (selectCharID != 0)
			{
                Singleton<CharacterManager>.Instance().SetSelectedCharacter(selectCharID);
				SingletonBehaviour<GameController>.Instance().LoadCharacterInMainRoom(true, 0);

				AudioSource audio = GetComponent<AudioSource>();
				if (audio != null) 
				{
					audio.Play ();
				}
            }
        }
    }

    /// <summary>
    /// Mirror of BtnNextChar: it searches downward from the current ID minus one, wrapping from 106
    /// or below up to 150, and stops on a match or on reaching the current ID.
    /// </summary>
    public void BtnPreviousChar()
	{
        CharacterBase char_base = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (char_base != null)
		{
            int selectCharID = 0;
            List<CharacterManager.CharacterInfo> infoList = Singleton<CharacterManager>.Instance().GetCharacterList();
            int curCharID = char_base.GetCharacterID() - 1;
            while (curCharID > 104)
            {
                bool isFind = false;
				for (int i = 0, max = infoList.Count; i < max; i++)
				{
					var v = infoList[i];
                    if (v.m_isUnlocked && v.m_index == curCharID)
                    {
                        selectCharID = v.m_index;
                        isFind = true;
                        break;
                    }
                }
                if (isFind || (curCharID == char_base.GetCharacterID()))
                {
                    break;
                }
                else
                {
                    if (curCharID <= 106)
                    {
                        curCharID = 150;
                    }
                    else
                    {
                        curCharID -= 1;
                    }
                }
            }

            if (selectCharID != 0)
			{
				Singleton<CharacterManager>.Instance().SetSelectedCharacter(selectCharID);
				SingletonBehaviour<GameController>.Instance().LoadCharacterInMainRoom(true, 0);

				AudioSource audio = GetComponent<AudioSource>();
				if (audio != null) 
				{
					audio.Play ();
				}
            }
        }
    }

    public void BtnRandomChar()
    {
        if (SelectRandomCharacter())
        {
        }
        else
        {
            Debug.Log(">>> Select Random Character Fail");
        }

        StatisticsAnalytics.CustomEvent("MainRoom_BtnRandomCharacter");
    }

    /// <summary>
    /// When the current character is unlocked but cooling down, and the wake-up tutorial is not
    /// running, a wake-up popup replaces starting the game. It offers a free wake-up while any
    /// remain, otherwise an ad when a video ad is ready, otherwise the no-ads style. Without a
    /// cooldown, the game starts at once when CreateCharInGame returns false, and after 0.2 seconds
    /// when it returns true.
    /// </summary>
    public void BtnPlay()
    {
		StatisticsAnalytics.CustomEvent ("MainRoom_BtnPlay");

		if (MainRoom != null) {
			CameraMove cameraMove = Camera.main.GetComponent<CameraMove> ();

			if (cameraMove != null) {
				var charStage = MainRoom.m_charsScroll.m_charStage;

				if (charStage.CheckCharIsUnlock ()) {
					CharacterManager.CharacterInfo cur_info = MainRoom.CurrentCharacterInfo;

					if (cur_info != null && cur_info.IsColdDown() && !TutorialWakeUpCharacter.IsRunning) {
						UIPopupWakeup ui = SingletonBehaviour<UIManager>.Instance ().LoadUI<UIPopupWakeup> ("UIPopup_Wakeup");

						if (ui != null) {
							ui.m_charName = cur_info.m_name;

							ui.onClickCancel = delegate () {
								// Do nothing
							};

							if (Global.FreeWakeupRemain > 0) {
								ui.Style = UIPopupWakeup.ViewStyle.Free;

								ui.onClickConfirm = delegate () {
									MainRoom.WakeupCharacterFree ();
								};
							} else if (Singleton<ADManager>.Instance().HasVideoAd()) {
								ui.Style = UIPopupWakeup.ViewStyle.Ads;

								ui.onClickConfirm = delegate () {
									// Wakeup character by showing ad
									MainRoom.WakeupCharacterAds ();
								};
							} else {
								ui.Style = UIPopupWakeup.ViewStyle.NoAds;
							}
						}
					} else if (!charStage.CreateCharInGame ()) {
						WaitForCharReady ();
					} else {
						Invoke ("WaitForCharReady", 0.2f);
					}
				}
			}
		}

		// Runs on every press, whichever branch above was taken.
		SingletonBehaviour<GameController>.Instance().gachaCharResult = GachaResultType.None;
	}

	void WaitForCharReady()
	{
		if (MainRoom != null)
			MainRoom.StartGame ();
	}

	public void ClickBtnDebug()
	{
		DeleteAllUI();
		AddUI(SingletonBehaviour<UIManager>.Instance().LoadUI("UIDebug"));
	}

	/// <summary>
	/// Clears all PlayerPrefs, then resets and saves the character, room and user data managers,
	/// and reloads the Main scene so play starts from the cleared data.
	/// </summary>
	public void ClickBtnReset()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		
		Singleton<CharacterManager>.Instance().Reset();
		Singleton<CharacterManager>.Instance().Save();

		Singleton<RoomManager>.Instance().Reset();
		Singleton<RoomManager>.Instance().Save();

		Singleton<UserData>.Instance().Reset();
		Singleton<UserData>.Instance().Save();
		
		SceneManager.LoadScene("Main");
	}

    public void ClickBtnRoom()
	{
		DeleteAllUI();
		AddUI(SingletonBehaviour<UIManager>.Instance().LoadUI("UIRooms"));
    }

    public void ClickBtnRoomGacha()
	{
		DeleteAllUI();
		AddUI(SingletonBehaviour<UIManager>.Instance().LoadUI("UIGachaRoom"));

		HideSpotLight();
    }

	public void ClickBtnCharacter()
	{
		DeleteAllUI();
		AddUI(SingletonBehaviour<UIManager>.Instance().LoadUI("UICharacters"));
    }

    /// <summary>
    /// The panel is found again after loading, so IsFromGameover is set on the instance just
    /// created.
    /// </summary>
    public void ClickBtnCharacterGacha()
	{
		DeleteAllUI();
		AddUI(SingletonBehaviour<UIManager>.Instance().LoadUI("UIGachaCharacter"));
		GameObject _g = SingletonBehaviour<UIManager>.Instance().FindUI("UIGachaCharacter");
		if( _g != null )
		{
			UIGachaCharacter _gc = _g.GetComponent<UIGachaCharacter>();
			if( _gc != null )
			{
				_gc.IsFromGameover = false;
			}
		}

		StatisticsAnalytics.CustomEvent ("MainRoom_CharacterGacha");
    }

	/// <summary>
	/// The four ShiftHUD methods each show one group and hide the other three. Character and room
	/// views enter battery saving, the main view leaves it, and the mission view leaves it
	/// unchanged.
	/// </summary>
	public void ShiftHUDChar()
	{
		GameController.EnterBatterySaving ();

		if (CharHUDObjects != null && CharHUDObjects.Length > 0) {
			for  (int i = 0; i < CharHUDObjects.Length; i++) {
				CharHUDObjects [i].gameObject.SetActive (true);
			}
		}

		if (RoomHUDObjects != null && RoomHUDObjects.Length > 0) {
			for  (int i = 0; i < RoomHUDObjects.Length; i++) {
				RoomHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MissionHUDObjects != null && MissionHUDObjects.Length > 0) {
			for  (int i = 0; i < MissionHUDObjects.Length; i++) {
				MissionHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MainHUDObjects != null && MainHUDObjects.Length > 0) {
			for  (int i = 0; i < MainHUDObjects.Length; i++) {
				MainHUDObjects [i].gameObject.SetActive (false);
			}
		}
	}

	public void ShiftHUDRoom()
	{
		GameController.EnterBatterySaving ();

		if (CharHUDObjects != null && CharHUDObjects.Length > 0) {
			for  (int i = 0; i < CharHUDObjects.Length; i++) {
				CharHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (RoomHUDObjects != null && RoomHUDObjects.Length > 0) {
			for  (int i = 0; i < RoomHUDObjects.Length; i++) {
				RoomHUDObjects [i].gameObject.SetActive (true);
			}
		}

		if (MissionHUDObjects != null && MissionHUDObjects.Length > 0) {
			for  (int i = 0; i < MissionHUDObjects.Length; i++) {
				MissionHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MainHUDObjects != null && MainHUDObjects.Length > 0) {
			for  (int i = 0; i < MainHUDObjects.Length; i++) {
				MainHUDObjects [i].gameObject.SetActive (false);
			}
		}
	}

	public void ShiftHUDMission()
	{
		if (CharHUDObjects != null && CharHUDObjects.Length > 0) {
			for  (int i = 0; i < CharHUDObjects.Length; i++) {
				CharHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (RoomHUDObjects != null && RoomHUDObjects.Length > 0) {
			for  (int i = 0; i < RoomHUDObjects.Length; i++) {
				RoomHUDObjects [i].gameObject.SetActive (false);
			}
		}

		if (MissionHUDObjects != null && MissionHUDObjects.Length > 0) {
			for  (int i = 0; i < MissionHUDObjects.Length; i++) {
				MissionHUDObjects [i].gameObject.SetActive (true);
			}
		}

		if (MainHUDObjects != null && MainHUDObjects.Length > 0) {
			for  (int i = 0; i < MainHUDObjects.Length; i++) {
				MainHUDObjects [i].gameObject.SetActive (false);
			}
		}
	}

	public void ShiftHUDMain()
	{
		GameController.LeaveBatterySaving ();

		SetHUDGroup(CharHUDObjects, false);
		SetHUDGroup(RoomHUDObjects, false);
		SetHUDGroup(MissionHUDObjects, false);
		SetHUDGroup(MainHUDObjects, true);


		if( m_characterButton )
		{
			// The character button appears only once both the scientist-introduction and
			// character-selection tutorial steps are done. The room button needs the room-gallery
			// step. Both are changed only when their state differs.
			bool bEnabled = (TutorialManager.IsIntroduceScientist && TutorialManager.IsSelectCharacter);

			if( m_characterButton.activeInHierarchy != bEnabled )
			{
				m_characterButton.SetActive( bEnabled );
			}
		}

		if( m_roomButton )
		{
			bool bEnabled = (TutorialManager.IsTeachRoomGallery);

			if( m_roomButton.activeInHierarchy != bEnabled )
			{
				m_roomButton.SetActive( bEnabled );
			}
		}
	}

	/// <summary>
	/// Main and room-gallery groups are hidden through their properties, so their stored flags
	/// become false as well. The debug group is left as is.
	/// </summary>
	public void HideAllHUD()
	{
		SetHUDGroup(CharHUDObjects, false);
		SetHUDGroup(RoomHUDObjects, false);
		SetHUDGroup(MissionHUDObjects, false);
		HUDMainEnabled = false;
		HUDRoomGalleryEnabled = false;
	}

	public void EnableButtonGachaRoom(bool enable)
	{
		// Looks for a child named SR_RoomButton and only toggles whether its Button accepts
		// clicks; the object stays visible.
		Transform roomBtn = transform.FindChild ("SR_RoomButton");
		if (roomBtn != null) {
			Button btn = roomBtn.GetComponent<Button> ();
			if (btn != null) {
				btn.interactable = enable;
			}
		}
	}

	public void ClickBtnSelectCharacterInMainRoom()
	{
		MoveCamera ();

		StatisticsAnalytics.CustomEvent("MainRoom_CharScroll");
	}

	public void OpenOptions()
	{
		GameController.EnterBatterySaving ();

        SingletonBehaviour<UIManager>.Instance().LoadUI("UI/Missions/OptionScreen");
	}

    #endregion

    /// <summary>
    /// The group array must not be null because its Length is read directly; null entries inside it
    /// are skipped.
    /// </summary>
    public void SetHUDGroup(Transform[] group, bool isActivity)
	{
		for (int i = 0, max = group.Length; i < max; i++) 
		{
			Transform tr = group[i];
			if (tr != null) 
			{
				tr.gameObject.SetActive (isActivity);
			}
		}
	}

	/// <summary>
	/// Fetched from the room loader on first use and cached. Unity's null check means a destroyed
	/// room is fetched again.
	/// </summary>
	private MainRoom MainRoom
	{
		get
		{
			if(m_mainRoom == null)
			{				
				m_mainRoom = SingletonBehaviour<RoomLoader>.Instance ().GetMainRoom ();
			}
			return m_mainRoom;
		}  
	}

	public void SetButtonStauts(GameObject btnObj, string statusName)
	{
		Animator anim = btnObj.GetComponent<Animator>();
		
		if(anim != null) 
		{
			// Checks only animator layer 0, so a trigger is not set again while that layer is
			// already in the named state.
			if (!anim.GetCurrentAnimatorStateInfo(0).IsName(statusName)) 
			{
				anim.SetTrigger(statusName);
			}
		}
	}

	public void ClickBtnRoomGallery()
	{
		ShowRoomGallery();

		StatisticsAnalytics.CustomEvent("MainRoom_BtnRoomGallery");

		HideSpotLight ();
    }

    #region Room Gallery

	private bool m_HUDRGEnabled = false;
    public bool HUDRoomGalleryEnabled
    {
        get { return m_HUDRGEnabled; }
        // On enabling, when neither the room-gallery nor the select-new-room tutorial step is
        // done, the random and return buttons are hidden and the select button flashes, leaving
        // select as the only choice.
        set
        {
            m_HUDRGEnabled = value;
            SetHUDGroup(RoomGalleryHUDObjects, value);

			if (m_HUDRGEnabled) 
			{
				if (!TutorialManager.IsTeachRoomGallery && !TutorialManager.IsSelectNewRoom) 
				{
					if (m_randomRoomButton != null) 
					{
						m_randomRoomButton.SetActive (false);
					}

					if (m_returnMainRoomButton != null) 
					{
						m_returnMainRoomButton.SetActive (false);
					}

					if (m_selectRoomButton != null) 
					{
						m_selectRoomButton.GetComponent<Animator> ().SetTrigger ("Flash");
					}
				}
			}
        }
    }

    private bool m_HUDMainEnabled = false;
    public bool HUDMainEnabled
    {
        get { return m_HUDMainEnabled; }
        set
        {
            m_HUDMainEnabled = value;
            SetHUDGroup(MainHUDObjects, value);
        }
    }

    /// <summary>
    /// When this object is inactive, the gallery is only marked for Refresh to open on the next
    /// enable. The zoom reset runs in both cases.
    /// </summary>
    public void ShowRoomGallery()
	{
        if (gameObject.activeInHierarchy)
		{
            SetHUDGroup(MainHUDObjects, false);
            SetHUDGroup(RoomGalleryHUDObjects, true);
            MainRoom.ShowRoomGallery(-1);
        }
		else 
		{
            m_isGoingToRoomGallery = true;
        }

        MainRoom.ResetZoomValue();
    }

    public void ClickBtnRoomGalleryExit()
	{
        MainRoom.OnExitRoomGallery(OnRoomSelected);
    }

    public void ClickBtnRandomRoom()
	{
        // The gallery HUD is hidden only when the main room reports that a random room was chosen.
        if (MainRoom.SelectRandomRoom())
		{
            SetHUDGroup(RoomGalleryHUDObjects, false);
        }
    }

    public void ClickBtnSelectRoom()
	{
        MainRoom.OnSelectedCurrentRoom(OnRoomSelected);
    }

    /// <summary>
    /// Callback used when leaving the gallery and when choosing a room: it returns the camera and
    /// restores the main HUD over the gallery HUD.
    /// </summary>
    private void OnRoomSelected()
	{
        cameraMove.ReturnFromRoomGallery();
        SetHUDGroup(MainHUDObjects, true);
        SetHUDGroup(RoomGalleryHUDObjects, false);
    }

    #endregion


	public void ShowPlayButton(bool dispaly)
	{
		m_gamePlayButton.SetActive(dispaly);
	}

	public void SetPlayButtonEnabled(bool isEnable)
	{
		Button btn = m_gamePlayButton.GetComponent<Button>();
		if (btn != null)
		{
			btn.interactable = isEnable;
		}
	}

	/// <summary>
	/// When the random pick equals the selected character, the random list is reset and drawn once
	/// more. Until the random-character tutorial step is done, any draw is replaced by a random
	/// available character. The scroll then jumps to the chosen tube, and a one-shot sound plays.
	/// </summary>
	private bool SelectRandomCharacter()
	{
		CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetRandomCharacter();
		if (info.m_index == Singleton<CharacterManager>.Instance().GetSelectedCharacter() )
		{
			Singleton<CharacterManager>.Instance().ResetRandomCharList();
			info = Singleton<CharacterManager>.Instance().GetRandomCharacter();
		}

		if ( !TutorialManager.IsUseRandomCharacter ) 
		{
			info = Singleton<CharacterManager>.Instance().GetRandomAvailableCharacter();
		}

		if (info != null)
		{
			Singleton<CharacterManager>.Instance().SetSelectedCharacter(info.m_index);
			SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().m_charsScroll.GoToTube(info.m_index, false);

			AudioSource audio = GetComponent<AudioSource>();
			if (audio != null) 
			{
				audio.loop = false;
				audio.Play ();
			}

			return true;
		}
		return false;
	}

	private void AddSpotLight()
	{
		string spotLightUI = "SceneObjects/SpotlightUI";
		if (spotLight == null) {
			// The spotlight is created as a child of this object, centred and inactive, and stays
			// hidden until ShowSpotLight is called.
			spotLight = Instantiate (Resources.Load (spotLightUI)) as GameObject;
			spotLight.transform.SetParent( this.gameObject.transform);

			spotLight.transform.localScale = Vector3.one;
			spotLight.transform.localPosition = Vector3.zero;
			spotLight.SetActive (false);
		}
	}

	public void ShowSpotLight(Vector2 pos, float delay)
	{
		if (spotLight != null )
		{
			// While the spotlight is already active, further calls are ignored, so a new position
			// or delay takes effect only after HideSpotLight.
			if( !spotLight.activeSelf )
			{
				spotLight.SetActive( true );
				spotLight.GetComponent<SpotLightUIAnim>().ShowAnimByDelay(delay);

				spotLight.transform.localPosition = pos;
			}
		}
	}

	public void ShowSpotButton()
	{
		if (spotLight != null )
		{
			spotLight.GetComponent<SpotLightUIAnim>().ShowClickButton();
		}
	}

	public void HideSpotLight()
	{
		if (spotLight != null )
		{
			spotLight.SetActive(false);
		}
	}


}
