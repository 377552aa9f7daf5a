/*
 * Drives the game-over panel's progress bar toward the score needed for the next room, and spends
 * a full bar on a random room unlock or upgrade. Each score gain is spawned by ScoreEffect as a
 * pooled effect that flies to the bar's current fill point. When the effect lands, SaveScoreEffect
 * returns it to the pool and calls FillProgressBar, so the bar advances only as effects arrive.
 * The unlock path runs only after StartScoreAnimation has set m_startFill. FinishScoreAnimation
 * and StopScoreAnimation then decide whether the partial fill is stored in the HistoryScore pref
 * for the next Init or reset to zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;


public class ScoreToUnlockRoom : MonoBehaviour
{
    /// <summary>
    /// Unused timing constants for the fill sequence; nothing in this class reads them.
    /// </summary>
    private const float TIME_FILL_PROGRESS_BAR = 2.0f;
    private const float TIME_START_FILLING = 4.0f;
    private const string FUN_NAME_START_FILL = "StartFill";

	[SerializeField] private UIGameOver uiGameOver;

    [SerializeField] Animator AnimatorScore;

    [SerializeField] public Animator AnimatorBanners;

    [SerializeField] Animator AnimatorScoreText;
    [SerializeField] Animator AnimatorBonusText;

    [SerializeField]
    UnityEngine.UI.Image FImageBestScoreLabel; // 너 베스트 스코어에 갯따!

    [SerializeField]
    UnityEngine.UI.Text FTextBestScore;

    [SerializeField]
    UIRoomGacha m_UIRoomGacha;

    [SerializeField]
    Transform PopupGachaRoom;

    [SerializeField]
    ProgressBar m_slider;


    [SerializeField]
    ProgressBar m_sliderBonus;

    [SerializeField]
    UnityEngine.UI.Image m_sliderFill;

    [SerializeField]
    UnityEngine.UI.Text m_textLevelScore;

    [SerializeField]
    UnityEngine.UI.Text m_textScoreNeeded;
    

    [SerializeField] Transform scoreEffectStartPos;
    [SerializeField] Transform scoreEffectBonusPos;
    [SerializeField] GameObject scoreEffect;
    [SerializeField] GameObject scoreFX;
    [SerializeField] GameObject progressLight;
    [SerializeField] Transform effectStartTrans;
    [SerializeField] Transform effectEndTrans;

    /// <summary>
    /// Room chosen by the last UnlockRoom call, later handed to GameController and MainRoom by
    /// PlayWithGachaRoom; null when nothing could be picked.
    /// </summary>
    RoomManager.RoomInfo gachaedRoom;
    /// <summary>
    /// True only when the last UnlockRoom newly unlocked a room, as opposed to upgrading one.
    /// </summary>
    bool gachaResult_isNew;

	#region coins anim
    /// <summary>
    /// Raised by StartAnimation; the coin animation itself lives with whoever subscribes.
    /// </summary>
    public static event DelegateVV StartCoinsAnim;
	#endregion coins animx


    /// <summary>
    /// Missing slider or text references are only logged, so later calls will still throw on them.
    /// Pause is disabled because the panel stays up until the player leaves it.
    /// </summary>
    void Awake()
    {
        if (m_slider == null)
        {
            Debug.LogError("need slider.", gameObject);
        }

        if (m_textLevelScore == null)
        {
            Debug.LogError("need text level score.", gameObject);
        }

        if (m_textScoreNeeded == null)
        {
            Debug.LogError("need text score needed.", gameObject);
        }

        PopupGachaRoom.gameObject.SetActive(false);
        UIInfo  uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if ( uiInfo != null )
        {

            uiInfo.EnablePause( false );
        }
    }

    public AudioSource fillaudio;
    public AudioSource fullaudio;
    /// <summary>
    /// Called from every OnEnable, so each showing of the panel resumes from the stored partial
    /// fill. The HistoryScore default reads m_slider.value just after it was zeroed, so a missing
    /// pref starts at 0. With a need of 1000 and history 600, the label reads "400 ...".
    /// </summary>
    void Init()
    {
        // Resets the rising pitch used by SaveScoreEffect so each run starts its sound climb at 1
        // again.
        audioPitch = 1f;
        m_slider.value = 0;
        m_sliderBonus.value = 0;

        int maxValue = Singleton<RoomManager>.Instance().GetScoreUnlockNextRoom();
        float historyValue = PlayerPrefs.GetFloat("HistoryScore", m_slider.value);

        m_slider.maxValue = m_sliderBonus.maxValue = maxValue;
        m_slider.value = m_sliderBonus.value = historyValue;

        m_textScoreNeeded.text = string.Format(
                "{0:N0} {1}",
                Mathf.Max(0, maxValue - m_slider.value), TextHelper.Text("TXT_UNTIL_NEXT_ROOM"));

        fillaudio.pitch = 1;
        m_startFill = false;
        progressLight.SetActive(false);
    }

    public AudioClip m_binnerAudio;

    public AudioClip m_GameOverScoreUp;

    /// <summary>
    /// Init must run before the panel's pieces are hidden, so the bars are already set when the
    /// panel first draws.
    /// </summary>
    void OnEnable()
    {
        Init();

        PopupGachaRoom.gameObject.SetActive(false);
        AnimatorBanners.gameObject.SetActive(false);
        AnimatorBonusText.gameObject.SetActive(false);
        FImageBestScoreLabel.gameObject.SetActive(false);

        if (FTextBestScore != null)
        {
            int currentBest = PlayerPrefs.GetInt("BestScore", 0);
            FTextBestScore.text = currentBest.ToString();
        }
    }

    private float audioPitch = 1f;


    void Update()
    {
    }

    /// <summary>
    /// Subscribes to uiGameOver only when StartCoinsAnim has listeners; OnCoinsAnimOver removes the
    /// handler again, so each run adds at most one.
    /// </summary>
    public void StartAnimation()
    {
		if (StartCoinsAnim != null)
		{
			uiGameOver.onCoinsAnimOver += OnCoinsAnimOver;
			StartCoinsAnim();
		}

        if (FTextBestScore != null)
        {
            int currentBest = PlayerPrefs.GetInt("BestScore", 0);
            // A new best is written to prefs immediately, and the best-score badge is shown only
            // in that case.
            if (SingletonBehaviour<GameController>.Instance().GetDistance() > currentBest)
            {
                currentBest = SingletonBehaviour<GameController>.Instance().GetDistance();
                PlayerPrefs.SetInt("BestScore", currentBest);

                if (FImageBestScoreLabel != null)
                {
                    FImageBestScoreLabel.gameObject.SetActive(true);
                }
            }
            FTextBestScore.text = " " + currentBest;
        }
    }

    /// <summary>
    /// Gate for the unlock path in FillProgressBar. It is set by StartScoreAnimation and cleared by
    /// an unlock, FinishScoreAnimation or StopScoreAnimation.
    /// </summary>
    bool m_startFill = false;

    public void StartScoreAnimation()
    {
        m_startFill = true;

    }
    
    /// <summary>
    /// Advances both bars by one landed score effect. baseScore moves the base bar as well, while
    /// the bonus bar always moves. bonusScore is the room still left on the bar. When the bar would
    /// fill while m_startFill is set, UnlockRoom runs and the added amount is clipped to what was
    /// left. Example: max 1000, value 950, addScore 80 gives bonusScore 50, adds 50 and shows 0
    /// remaining. The level score text still grows by the full 80.
    /// </summary>
    public void FillProgressBar( int  addScore, bool baseScore )
    {

        if ( addScore > 0 )
        {
            int nextAddScore = addScore;

            int bonusScore = (int)(m_sliderBonus.maxValue - m_sliderBonus.value);
            if ( nextAddScore >= bonusScore && m_startFill == true)
            {
                // A successful unlock or upgrade ends filling and clears the stored history
                // through StopScoreAnimation. On false, m_startFill stays set.
                if (UnlockRoom())
                {
                    m_startFill = false;
                    StopScoreAnimation();
                    AnimatorBanners.gameObject.SetActive(false);
                }
                nextAddScore = bonusScore;
                StartCoroutine(ContinuousProgressLight());
            }
            else
            {
                // Each non-filling hit raises the fill sound by 0.02, capped at 1.5, so rapid hits
                // sound higher.
                fillaudio.pitch += 0.02f;
                if (fillaudio.pitch >= 1.5f)
                {
                    fillaudio.pitch = 1.5f;
                }
                fillaudio.Play();
                DisplayProgressLight();
            }

            if(baseScore)
            {
                m_slider.value += nextAddScore;
            }

            m_sliderBonus.value += nextAddScore;

            m_textScoreNeeded.text = string.Format(
                    "{0:N0} {1}",
                    Mathf.Max(0, bonusScore - nextAddScore), TextHelper.Text("TXT_UNTIL_NEXT_ROOM"));

            // The level score label is also the running total: its current text is parsed back to
            // an int and re-formatted with the new amount.
            uiGameOver.m_textLevelScore.text = Utility.SetNumFormat( ( int.Parse(uiGameOver.m_textLevelScore.text) + addScore ) );

            Animator animator = uiGameOver.m_textLevelScore.GetComponent<Animator>();
            // The pulse restarts only when it is not already playing. The end state is scheduled
            // one second later, so a burst of hits shares one pulse.
            if ( animator.GetCurrentAnimatorStateInfo(0).IsName("ScoreTextStart") == false )
            {
                animator.Play("ScoreTextStart");

                CancelInvoke("ScoreAnimationOver");
                Invoke("ScoreAnimationOver", 1);
            }
        }
	}

    /// <summary>
    /// Plays the closing text animation only if the pulse state is still active, so no end is
    /// played over a different state.
    /// </summary>
    void ScoreAnimationOver()
    {
        Animator animator = uiGameOver.m_textLevelScore.GetComponent<Animator>();
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("ScoreTextStart") == true)
        {
            animator.Play("ScoreTextEnd");
        }
    }

    /// <summary>
    /// Called when scoring ends without an unlock. It stores the bonus bar's value so the next Init
    /// continues from it, and shows the banners with their sound.
    /// </summary>
    public void FinishScoreAnimation()
    {
        if (m_startFill == true)
        {
            m_startFill = false;

            PlayerPrefs.SetFloat("HistoryScore", m_sliderBonus.value);
            if (AnimatorBanners != null)
            {
                AnimatorBanners.gameObject.SetActive(true);
                SingletonBehaviour<AudioManager>.Instance().Play(m_binnerAudio, transform, false);
            }
        }
    }

    /// <summary>
    /// Used after an unlock: the bar's progress has been spent, so the stored history is set back
    /// to 0.
    /// </summary>
    public void StopScoreAnimation()
    {
        m_startFill = false;
        uiGameOver.StopScoreAnimation();

        PlayerPrefs.SetFloat("HistoryScore", 0);
        if (AnimatorBanners != null)
        {
            AnimatorBanners.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The effect starts at the base or bonus source and flies toward the bar's current fill point.
    /// Progress is value over max, capped at 1. Example: value 250 of 1000 lands a quarter of the
    /// way from effectStartTrans to effectEndTrans. type 1 marks base score and 2 bonus, which
    /// SaveScoreEffect maps back to baseScore.
    /// </summary>
    public void ScoreEffect(int value, bool baseScore)
    {
        Vector3 pos = baseScore ? scoreEffectStartPos.position : scoreEffectBonusPos.position;
        float progress = m_sliderBonus.value / m_sliderBonus.maxValue;
        progress = progress > 1f ? 1f : progress;
        Vector3 progressPos = effectStartTrans.position + ((effectEndTrans.position - effectStartTrans.position) * progress);

        GameObject effectObj = GetScoreEffect();
        UIGameOverScoreEffect view = effectObj.GetComponent<UIGameOverScoreEffect>();
        view.value = value;
        view.type = baseScore ? 1 : 2;

        view.Move(pos, progressPos, SaveScoreEffect);
    }

    public System.Collections.Queue tempScoreEffects;

    /// <summary>
    /// Reuses an effect returned by SaveScoreEffect when the pool has one; otherwise it
    /// instantiates a new one under the "score" child at 15x scale.
    /// </summary>
    GameObject GetScoreEffect()
    {
        GameObject obj = null;
        if (tempScoreEffects == null)
        {
            tempScoreEffects = new System.Collections.Queue();
        }

        if (tempScoreEffects.Count > 0)
        {
            obj = tempScoreEffects.Dequeue() as GameObject;
        }
        else
        {
            obj = GameObject.Instantiate(scoreEffect);
            obj.transform.parent = transform.FindChild("score");
            obj.transform.localScale = Vector3.one * 15;
        }

        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Move callback for a finished flight. It only acts once GetScoreEffect has created the pool.
    /// The landing sound's pitch rises by 0.1 per hit from 1 until it reaches 3, then stays there.
    /// </summary>
    public void SaveScoreEffect(UIGameOverScoreEffect view)
    {
        if (tempScoreEffects != null)
        {
            tempScoreEffects.Enqueue(view.gameObject);
            view.gameObject.SetActive(false);

            GetScoreFX(view.transform.position);

            AudioSource source = SingletonBehaviour<AudioManager>.Instance().Play(m_GameOverScoreUp, transform);
            source.pitch = audioPitch < 3 ? (audioPitch += 0.1f) : audioPitch;

            FillProgressBar(view.value, view.type == 1);
        }
    }
    
    /// <summary>
    /// Same pooling as GetScoreEffect for the small burst at the landing point; UIGameOverScoreFX
    /// hands the object back through SaveScoreFX when it finishes.
    /// </summary>
    GameObject GetScoreFX(Vector3 pos)
    {
        GameObject obj = null;
        if (tempScoreFXs == null)
        {
            tempScoreFXs = new System.Collections.Queue();
        }

        if (tempScoreFXs.Count > 0)
        {
            obj = tempScoreFXs.Dequeue() as GameObject;
        }
        else
        {
            obj = GameObject.Instantiate(scoreFX);
            obj.transform.parent = transform.FindChild("score_fx");
            obj.transform.localScale = Vector3.one;
        }
        obj.transform.position = pos;
        obj.SetActive(true);

        obj.GetComponent<UIGameOverScoreFX>().Play(SaveScoreFX);

        return obj;
    }

    public void SaveScoreFX(GameObject fx)
    {
        if (tempScoreFXs != null)
        {
            tempScoreFXs.Enqueue(fx);
            fx.SetActive(false);
        }
    }

    public System.Collections.Queue tempScoreFXs;

    /// <summary>
    /// Brief highlight per hit: light on and a paler fill for 0.2 s. Cancelling first means
    /// repeated hits keep pushing the hide back.
    /// </summary>
    public void DisplayProgressLight()
    {
        progressLight.SetActive(true);
        if (m_sliderFill)
        {
            m_sliderFill.color = new Color(196f / 255f, 247f / 255f, 1);
        }
        CancelInvoke("HideProgressLight");
        Invoke("HideProgressLight", 0.2f);
    }

    public void HideProgressLight()
    {
        progressLight.SetActive(false);
        if (m_sliderFill)
        {
            m_sliderFill.color = new Color(0f / 255f, 233f / 255f, 1);
        }
    }

    /// <summary>
    /// Full-bar flash: 20 steps of 0.05 s, about one second in total. The light is on at even
    /// counts and ends off at count 1.
    /// </summary>
    IEnumerator ContinuousProgressLight()
    {
        fullaudio.Play();
        int count = 20;
        while(count > 0)
        {
            progressLight.SetActive(count % 2 == 0);
            count--;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// For the first three gacha unlocks, counted in GachaNewRoomCnt, only locked rooms that can be
    /// unlocked are candidates. After that, any room that can be unlocked counts, including rooms
    /// already owned, which then go the upgrade way. The pick is uniform, and the result is null
    /// when the manager, list or candidates are missing.
    /// </summary>
    RoomManager.RoomInfo PickRoom()
    {
        RoomManager roomManager = Helper.GetRoomManager();
        if (roomManager != null)
        {
            List<RoomManager.RoomInfo> roomList = roomManager.GetRoomList();
            if (roomList != null)
            {
                List<RoomManager.RoomInfo> targets = new List<RoomManager.RoomInfo>();

                int gachaNewRoomCnt = PlayerPrefs.GetInt("GachaNewRoomCnt", 0);

                foreach (RoomManager.RoomInfo room in roomList)
                {
                    if( gachaNewRoomCnt < 3)
                    {
                        if (room.m_isUnlocked == false && (room.IsUnlockable()) == true)
                        {
                            targets.Add(room);
                        }
                    }
                    else
                    {
                        if (room.IsUnlockable() == true)
                        {
                            targets.Add(room);
                        }
                    }
                }

                if (targets.Count > 0)
                {
                    int r = UnityEngine.Random.Range(0, targets.Count);
                    return targets[r];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Hands the gacha result to GameController and the main room, moves the camera back and sends
    /// the player either to the room gallery or, outside that tutorial, flags the gallery visit. It
    /// saves, restarts play and destroys the game-over UI.
    /// </summary>
    public void PlayWithGachaRoom()
    {
        if (gachaedRoom != null)
        {
            SingletonBehaviour<GameController>.Instance().GachaRoomIndex = gachaedRoom.m_index;
            SingletonBehaviour<GameController>.Instance().IsNewGachaRoom = gachaResult_isNew;
        }

        CameraMove cameraMove = GameCamera.Instance.Mover;
        if( cameraMove != null )
        {
            cameraMove.MoveBack();
        }
        MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
        if (mainRoom)
        {
            mainRoom.gachaedRoomInfo = gachaedRoom;
        }
        if (TutorialManager.IsTeachRoomGallery == true)
        {
            UIMain uiMain = SingletonBehaviour<UIManager>.Instance().MainUI();
            if (uiMain != null)
            {
                uiMain.ShowRoomGallery();
            }
        }
        else
        {
            if( gachaedRoom != null )
                TutorialChecker.SetFirstGachaedRoom(gachaedRoom.m_prefabName);
            if (mainRoom)
                mainRoom.isGoingToRoomGallery = true;
        }


        Singleton<GameManager>.Instance().SaveAll();
        SingletonBehaviour<GameController>.Instance().PlayAgain();
        SingletonBehaviour<UIManager>.Instance().DestroyUI("UIGameOver", false);
    }

    /// <summary>
    /// Returns true only when a room was newly unlocked or really upgraded. On true,
    /// FillProgressBar ends the fill. A locked room whose Unlock call fails falls through to the
    /// upgrade check.
    /// </summary>
    bool UnlockRoom()
    {
        gachaedRoom = null;
        UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if (uiInfo != null)
        {
            uiInfo.EnablePause(false);
        }

        gachaResult_isNew = false;

        // Blocks the upgrade tutorial by default; only a real upgrade below clears this flag.
        TutorialUpgradeRoom.CannotRunning = true;

        RoomManager.RoomInfo targetRoom = PickRoom();
        if (targetRoom != null)
        {
            gachaedRoom = targetRoom;

            if ( (targetRoom.m_isUnlocked == false) &&
                 (Singleton<RoomManager>.Instance().Unlock(targetRoom.m_index)) == true)
            {
                int gachaNewRoomCnt = PlayerPrefs.GetInt("GachaNewRoomCnt", 0);
                ++gachaNewRoomCnt;
                PlayerPrefs.SetInt("GachaNewRoomCnt", gachaNewRoomCnt);

                ShowUIRoomGacha(TextHelper.Text("TitleNewRoom"), targetRoom);
                StatisticsAnalytics.CustomEvent(targetRoom.m_index + "_" + targetRoom.m_enName + "_" + targetRoom.RoomLevel);
                StatisticsAnalytics.CustomEvent("Total_Room_Unlocked");

                gachaResult_isNew = true;

                return true;
            }

            if (targetRoom.IsUpgradeable() == true)
            {
                RoomManager.UpgradeRes  res = targetRoom.Upgrade();

                // A succeeded result with UpgradeCode.None is not counted as an upgrade.
                if ( res._succeed == true && res._uc != RoomManager.UpgradeCode.None )
                {
                    TutorialUpgradeRoom.CannotRunning = false;

                    ShowUIRoomGacha("UPGRADE ROOM", targetRoom);

                    StatisticsAnalytics.CustomEvent(targetRoom.m_index + "_" + targetRoom.m_enName + "_" + targetRoom.RoomLevel);

                    return true;
                }
                else
                {
                    Debug.Log("Failed to Upgrade");
                }
            }
            // The room could be neither unlocked nor upgraded, so the popup is shown in its
            // max-level form and false is returned.
            ShowUIRoomGacha(string.Empty, targetRoom, true);
        }
        return false;
    }

    /// <summary>
    /// The GetRoom mission event is sent only for unlocks and upgrades, not for the max-level form.
    /// </summary>
    void ShowUIRoomGacha(string title, RoomManager.RoomInfo roomInfo,bool maxLevel = false)
    {
        if (m_UIRoomGacha)
        {
            m_UIRoomGacha.gameObject.SetActive(true);
            m_UIRoomGacha.Init(title, roomInfo, maxLevel);
			if (!maxLevel)
				MissionManager.OnEvent(MissionEvent.GetRoom, 1);
        }

    }

    /// <summary>
    /// Opens the prize screen for a maxed gacha with the current character's name. When it closes,
    /// AfterPrize swaps the popup's buttons.
    /// </summary>
    public void ShowMaxLevelPrize()
    {
        GameObject obj = SingletonBehaviour<UIManager>.Instance().LoadUI("PrizeScreen");
        Debug.Log("A");
        if (obj != null)
        {
            Debug.Log("B");
            UIPrizeScreen ui = obj.GetComponent<UIPrizeScreen>();
            if (ui != null)
            {
                Debug.Log("C");
                ui.SetCharacterName(SingletonBehaviour<GameController>.Instance().GetCharacter().GetCharName());
                ui.SetPrize(UIPrizeScreen.PrizeType.GACHAMAXLEVEL);
             
                ui.OnCloseScreen += AfterPrize;
            }
        }
    }
        
    /// <summary>
    /// After the prize, the popup shows its play button and hides the prize button so the prize
    /// cannot be claimed twice from it.
    /// </summary>
    void AfterPrize()
    {
        Transform playButton = PopupGachaRoom.FindChild("PlayButton");
        if (playButton != null)
        {
            playButton.gameObject.SetActive(true);
        }

        Transform prizeButton = PopupGachaRoom.FindChild("ButtonPrize");
        if (prizeButton != null)
        {
            prizeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebind and play from time 0 restart the score text animation even if it ran before. The
    /// bonus text plays its "BonusText" state only when the last selected character has a bonus
    /// above 0, and "Idle" otherwise.
    /// </summary>
    public void AnimateScoreBar()
    {

        AnimatorScoreText.gameObject.SetActive(true);

        if (AnimatorScoreText != null)
        {
            AnimatorScoreText.Rebind();
            AnimatorScoreText.Play("ScoreText",0,0);
        }

        if (AnimatorBonusText != null)
        {
            AnimatorBonusText.gameObject.SetActive(true);

            CharacterManager.CharacterInfo cInfo =
                Singleton<CharacterManager>.Instance().GetCharacterInfo(
                    Singleton<CharacterManager>.Instance().GetLastSelectedChar()
                );

            if( cInfo != null )
            {
               float bonusNum = cInfo.GetBonusNumber();

                if (bonusNum > 0)
                {
                    AnimatorBonusText.Play("BonusText");
                }
                else
                {
                    AnimatorBonusText.Play("Idle");
                }
            }

        }
    }

	#region coins anim
	void OnCoinsAnimOver()
	{
		uiGameOver.onCoinsAnimOver -= OnCoinsAnimOver;
	}
	#endregion coins anim

    public void ActiveOptionBanners()
    {
        if (AnimatorBanners != null)
        {
            AnimatorBanners.gameObject.SetActive(true);
        }
    }
}
