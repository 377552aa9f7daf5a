/*
 * Drives one run of the game from a scene-level controller: it boots the UI and main room, spawns
 * the chosen character, tracks a distance score and coins, moves through a game-state machine, and
 * handles death effects and several revive paths. Public calls such as Begin, OnEnterRoom,
 * OnExitRoom, GameOver and the ReviveGameFor methods set a state, and Update advances the revive
 * states frame by frame, often by writing m_currentGameState directly. SetGameState records the
 * previous state and runs OnGameStateChanged, which swaps UI, music and time scale and raises the
 * start and resume events. Room loading, UI, tutorials and audio are reached through shared
 * singletons. Battery saving lowers the target frame rate while the game waits on the player.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class GameController : SingletonBehaviour<GameController>
{
	/// <summary>
	/// Raised from OnGameStateChanged when the state moves from INIT to PLAYING; the resume event
	/// below is raised on a move from PAUSE to PLAYING.
	/// </summary>
	public delegate void DelegateOnGameStart();
	public event DelegateOnGameStart EventGameStart;

	public delegate void DelegateOnGameResume();
	public event DelegateOnGameResume EventGameResume;

	/// <summary>
	/// Raised at the end of LoadCharacterInMainRoom with the spawned character's info, which is
	/// null when CharacterManager has no info for the index.
	/// </summary>
	public delegate void LoadCharacterInMainRoomDelegate(CharacterManager.CharacterInfo info);
	public event LoadCharacterInMainRoomDelegate OnLoadCharacterInMainRoom;

	public delegate void DelegateOnMainroomLoaded();
	/// <summary>
	/// Raised from OnLoadMainRoomComplete only when LoadRoomAssets returns false.
	/// </summary>
	public event DelegateOnGameResume EventMainroomLoaded;
	public bool IsCameraPositionSyncWithCharacter;
	public bool IsCharacterInvincible;
	/// <summary>
	/// Cleared by Init and read by isRevivedRun. While true, entering GAMEOVER goes straight to the
	/// mission reward check instead of the revive or game-over screen.
	/// </summary>
	public bool revivedUseCoinOrAD;

	public int GachaCharIndex;
	public bool IsNewGachaChar;
	public GachaResultType gachaCharResult;
	public int GachaRoomIndex;
	public bool IsNewGachaRoom;

    [HideInInspector]
    public int IsFirstWakeUpChar = 0;

	#region for main room
	protected Transform m_cameraVfx;
	#endregion

	/// <summary>
	/// States of a run. The ReviveGameFor methods set the revive states and UpdateRevive steps
	/// through them; PAUSE is the only state that changes the time scale on entry and exit.
	/// </summary>
	public enum eGameState
	{
		INVALID,
		INIT,
		PLAYING,
		PAUSE,
		COMMON_PAUSE,
		REVIVE_FOR_NORMAL,
		REVIVE_FOR_NORMAL_FINISHED,
		REVIVE_FOR_TUTORIAL,
		REWIND_FOR_TUTORIAL_FINISHED,
		REVIVE_FOR_SKILL,
		REVIVE_FOR_REAPER,
		GAMEOVER
	};

	/// <summary>
	/// Previous state, set by SetGameState just before the current one changes. GameResume returns
	/// to it, and OnGameStateChanged compares it with the new state to detect start and resume.
	/// </summary>
	private eGameState m_lastGameState = eGameState.INVALID;
	private eGameState m_currentGameState = eGameState.INVALID;
	private Camera m_mainCamera;
	private Vector3 m_cameraInitPoisition = Vector3.zero;
	private CharacterBase m_character = null;
	private CharacterBase m_oldCharacter = null;
	private KAI _kai = null;

	/// <summary>
	/// Run score in whole distance units. m_distanceOnEnterRoom is the snapshot taken in EnterRoom,
	/// and m_distanceLastReset is where the last tutorial rewind put the score; the two reset
	/// methods restore from them.
	/// </summary>
	private int m_distance = 0;
	private int m_distanceOnEnterRoom = 0;
	private int m_distanceLastReset = 0;
    public static bool IsRecordingOn = false;

	/// <summary>
	/// Refreshed by RefreshScoreMultiple whenever a character is spawned in the main room.
	/// </summary>
	private int m_scoreMultiple;

	private int m_levelCoinCount = 0;

	/// <summary>
	/// Baselines for CalculateDistance: the last scored X and Y, plus the fractional distance not
	/// yet turned into score.
	/// </summary>
	private float m_lastCharacterPositionX;
	private float m_deltaCharacterDistance;
	private float m_lastCharacterPositionY;

	/// <summary>
	/// Counts regular rooms entered this run. Each revive that reloads the active room subtracts
	/// one.
	/// </summary>
	private int m_enteredRoomCount = 0;

	/// <summary>
	/// Time scale saved on entering PAUSE and restored on leaving it.
	/// </summary>
	private float m_lastTimeScale = Time.timeScale;

	private LoadingSubject m_loadingSubject;
	private LoadingCompletedSubject m_loadingCompletedSubject;
	/// <summary>
	/// Number of open StartLoading calls; the loading notifications fire only when this count
	/// crosses zero.
	/// </summary>
	private int m_loadingMuteCount;

	/// <summary>
	/// Objects handed to RecycleBin. Reset destroys them all and clears the list.
	/// </summary>
	protected System.Collections.Generic.List<GameObject> m_hazardGameObjects
		= new System.Collections.Generic.List<GameObject>();
	
	private Subject m_scoreChangedSubject;

	
	//record slow motion
	cfgDeathEffects.sDeathEffectParams _deathEffectParams;
	/// <summary>
	/// Slow-motion state for the current death effect. _slowmo is on while the effect runs, the
	/// delay timer counts down before slowing starts, and the length timer counts how long it
	/// lasts. _slowmoStarted stops the no-delay path from applying the ratio twice.
	/// </summary>
	bool _slowmo = false;
	float _slowmodelayTimer = 0;
	float _slowmolengthTimer = 0;
	bool _slowmoStarted = false;

	/// <summary>
	/// Seconds of delay left before the death slow motion starts; zero or less once it has started.
	/// </summary>
	public float SlowDelayTime {get { return _slowmodelayTimer;} }
	
	// when slow down, show the particle of the character
	private GameObject m_speedTrailVFX = null;
	
	/// <summary>
	/// Popups created on demand by the Show methods and destroyed by the Hide methods. The tutorial
	/// revive steps set their OnClick handlers to release the character.
	/// </summary>
	private UIScientistBottomMessage m_uiScientistMessageForRewindTutorial = null;
	private UITeachInRoom m_uiTeachInRoom = null;

	/// <summary>
	/// Floor spawned at the active room during a revive. Its plier closes on creation and opens
	/// once the revived character is released. It is destroyed on Init and on leaving a regular
	/// room.
	/// </summary>
	private ReviveFloor m_reviveFloor = null;

	//
	private bool m_isUseRandomBGM = true;

	#region [callback]

	/// <summary>
	/// Invoked before and after the room assets load in OnLoadMainRoomComplete, SetDifficulty and
	/// ReloadNextRoomInMainRoom; onRoomLoadOver runs inside the load callback.
	/// </summary>
	public System.Action onRoomLoadStart;

	public System.Action onRoomLoadOver;

	#endregion

    //========================================================================================
	// Controller Interface
	//========================================================================================
	public bool Init()
	{
		// Resets the controller for a new run; PlayAgain calls it again before GameBegin. Reset
		// destroys recycled hazards and returns the camera to its recorded start position.
		SortingLayerName.ResetSortingLayerNameParallax();
		
		Reset();
		
		m_lastGameState = eGameState.INVALID;
		m_currentGameState = eGameState.INVALID;
		
		m_character = null;
		
		m_distance = 0;
		
		m_levelCoinCount = 0;
		
		m_enteredRoomCount = 0;
		
		revivedUseCoinOrAD = false;
		
		m_isUseRandomBGM = true;

		// A loading request shows the loading UI, but only once the intro screen is over; the
		// completion notice destroys it.
		m_loadingSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<LoadingSubject>();
		m_loadingSubject.OnNotify += () => {
			if(UIIntroScreen.IsOver){
				SingletonBehaviour<UIManager>.Instance().LoadUI("UILoading");
			}
		};

		m_loadingCompletedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<LoadingCompletedSubject>();
		m_loadingCompletedSubject.OnNotify += () => {
			SingletonBehaviour<UIManager>.Instance().DestroyUI("UILoading", false);
		};

		m_loadingMuteCount = 0;

		m_scoreChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<ScoreChangedSubject>();
		
		// Called with defaults, so time scale and background music pitch go back to 1.
		SetGameSpeedUp();

		HideScientistMessageForRewindTutorial();

		DestroyReviveFloor();
		
		return true;
	}
	
	public void AddLevelCoinCount( int count )
	{
		// Coins never go below zero; for example 3 plus -5 gives 0.
		m_levelCoinCount += count;
		if(m_levelCoinCount < 0)
		{
			m_levelCoinCount = 0;
		}
	}
	
	public int GetLevelCoinCount( )
	{
		// The value comes from Helper.GetGoldCoinsInGame, not from the counter that
		// AddLevelCoinCount changes.
		return Helper.GetGoldCoinsInGame();
	}
	
	public void ResetCoinsEnterRoom()
	{
		// Puts the run's coins back to the snapshot that EnterRoom recorded.
		CoinsInGame cic = Singleton<CoinsInGame>.Instance();
		if(cic != null){
			cic.ResetCoinsToEnterRoom();
		}
	}
	
	public void ResetScoresEnterRoom()
	{
		// Goes back to the distance saved in EnterRoom and makes it the base for later
		// ResetScoresLastReset calls. AddScores(0) only broadcasts the restored value.
		m_distance = m_distanceOnEnterRoom;
		m_distanceLastReset = m_distance;
		AddScores (0);
	}

	public void ResetScoresLastReset()
	{
		// Returns to the last reset point without moving it, so repeated tutorial rewinds in one
		// room land on the same score.
		m_distance = m_distanceLastReset;
		AddScores (0);
	}

	public void AddScores(int distance)
	{
		// Negative amounts can lower the score, but it is clamped at zero. Every call,
		// AddScores(0) included, notifies the score subject and sends a PE_SCORE player event
		// carrying the new total.
		m_distance += distance;
		if (m_distance < 0)
		{
			m_distance = 0;
		}
		
		m_scoreChangedSubject.Notify();
		
		PlayerEventParam pparam = new PlayerEventParam();
		pparam.pe = RoDPlayerEvent.PE_SCORE;
		pparam.paramN = m_distance;
		Singleton<PlayerEventMgr>.Instance().SendEvent(pparam);
	}
	
	public int GetDistance()
	{
		return m_distance;
	}

	private void RefreshScoreMultiple()
	{
		// The multiplier is the number of unlocked rooms plus any bonus from a SkillScoreMultiple
		// on the character; for example, 5 unlocked rooms and a bonus of 2 give 7.
		m_scoreMultiple = Helper.GetRoomManager().GetUnlockedCount();
        if( m_character != null )
        {
            SkillScoreMultiple component = m_character.GetComponent<SkillScoreMultiple>();
            if( component != null )
            {
                m_scoreMultiple += component.AppendMultiple;
            }
        }
	}

	public int GetScoreMultiple()
	{
		return m_scoreMultiple;
	}

	private void CalculateDistance()
	{
		// Scores only while PLAYING and while the character is alive. In other states the baseline
		// does not move.
		if (m_currentGameState != eGameState.PLAYING)
		{
			return;
		}
		
		if (m_character != null && m_character.IsDead() == false)
		{
			bool isVertical = false;
			
			Rigidbody2D rigidbody2D = m_character.CRigidbody;
			if(rigidbody2D != null)
			{
				// Movement counts as vertical only when horizontal velocity is exactly zero and
				// vertical velocity is not, as on an elevator. Any horizontal motion makes it
				// horizontal.
				if (rigidbody2D.velocity.x.Equals(0f) && !rigidbody2D.velocity.y.Equals(0f))
				{
					isVertical = true;
				}
			}

			float position = 0.0f, delta = 0.0f;
			// Vertical distance uses the absolute Y position, so a Y below zero is measured by its
			// size.
			if(isVertical) //垂直跑动(电梯)
			{
				position = m_character.transform.position.y;
				if(position < 0.0f)
				{
					position = -position;
				}
				
				delta = position - m_lastCharacterPositionY;
			}
			else //水平跑动
			{
				position = m_character.transform.position.x;
				delta = position - m_lastCharacterPositionX;
			}
			
			// Backward movement also scores, since the delta is made positive.
			if (delta < 0)
			{
				delta = -delta;
			}
			
			// Progress is taken in steps of at least one unit, and the baseline moves only when a
			// step is taken. Example: with baseline X 10, a character at 10.6 scores nothing. At
			// 11.3 the delta of 1.3 is added, the baseline becomes 11.3, one point is scored and
			// 0.3 is kept for the next step.
			if (delta >= 1)
			{
				if(isVertical)
				{
					m_lastCharacterPositionY = position;
				}
				else
				{
					m_lastCharacterPositionX = position;
				}
				
				m_deltaCharacterDistance += delta;
				int distance = (int)m_deltaCharacterDistance;
				m_deltaCharacterDistance -= distance;
				
				AddScores(distance);
			}
		}
	}
	public void Update()
	{
		// Before the first state is set, the camera is held at its recorded start position every
		// frame.
		if(m_currentGameState == eGameState.INVALID)
		{
			if(m_mainCamera)
			{
				m_mainCamera.transform.position = m_cameraInitPoisition;
			}
		}

		// Runs scoring, audio listener choice, revive steps and death slow motion each frame, in
		// that order.
		CalculateDistance();
		
		UpdateAudioListener();
		UpdateRevive();
		UpdateDeathEffect();
	}
	
	private void UpdateAudioListener()
	{
		// Keeps one listener active: the camera's when there is no live, active character,
		// otherwise the character's. A revived character hidden under its inactive holder counts
		// as inactive here.
		if( m_character == null
			|| m_character.IsDead()
			|| !m_character.gameObject.activeInHierarchy)
		{
			EnableCameraAudioListener(true);
			EnableCharacterAudioListener(false);
		}
		else
		{
			EnableCameraAudioListener(false);
			EnableCharacterAudioListener(true);
		}
	}

	private AudioListener m_cameraAudioListener;
	private void EnableCameraAudioListener(bool enabled)
	{
		if(m_cameraAudioListener == null)
		{
			// Cached on first use from the main camera.
			m_cameraAudioListener = Camera.main.GetComponent<AudioListener>();
		}
		
		m_cameraAudioListener.enabled = enabled;
	}
	
	private void EnableCharacterAudioListener(bool enabled)
	{
		if(m_character == null)
			return;
		
		AudioListener audioListener = m_character.GetComponent<AudioListener>();
		if(audioListener != null)
		{
			audioListener.enabled = enabled;
		}
	}

	private void UpdateRevive()
	{
		// Each revive state advances one step per frame. The field is written directly, so
		// SetGameState, its UI and music handling, and the update of m_lastGameState are skipped
		// for these steps.
		if (m_currentGameState == eGameState.REVIVE_FOR_NORMAL)
		{
			m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;

			// One room is taken off the count because the active room is reloaded; EnterRoom adds
			// one each time a regular room is entered.
			--m_enteredRoomCount;
			SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();

			// Without a revive floor the character is placed one unit above the room's origin.
			Vector3 pos = GetActiveRoom().transform.position + Vector3.up * 1.0f;
			
			// move to the revive floor
			if(m_reviveFloor)
			{
				// Places the character so its hat point sits on the floor's character position.
				SetCharacterHeadToPosition(m_character, m_reviveFloor.GetCharacterPosition());
			}
			else
			{
				m_character.transform.position = pos;
			}

			ShowCharacter(true);
		}
		else if (m_currentGameState == eGameState.REVIVE_FOR_NORMAL_FINISHED)
		{
			// Second step of the normal revive, also reached from the tutorial popups' clicks: the
			// character is released and runs.
			m_currentGameState = eGameState.PLAYING;
			// The distance baseline follows the revive or rewind, so the way back is not scored.
			m_lastCharacterPositionX = m_character.transform.position.x;

			// open the plier
			if(m_reviveFloor)
			{
				m_reviveFloor.OpenPlier();
			}

			ShowCharacter(true);
			
			// ReviveGame turned physics and colliders off; they are restored here before running.
			SetCharacterKinematicAndEnableCollider(m_character, false, true);
			m_character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
			
			// The body left from the death is destroyed only now, after the new one is running.
			if (m_oldCharacter != null)
			{
				GameObject.Destroy(m_oldCharacter.gameObject);
				m_oldCharacter = null;
			}
		}
		else if (m_currentGameState == eGameState.REVIVE_FOR_TUTORIAL)
		{
			// The tutorial path waits on a popup. The next state holds the character in place
			// until a click sets REVIVE_FOR_NORMAL_FINISHED.
			m_currentGameState = eGameState.REWIND_FOR_TUTORIAL_FINISHED;

			--m_enteredRoomCount;
			SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
			
			Vector3 pos = GetActiveRoom().transform.position + Vector3.up * 1.0f;
			m_character.transform.position = pos;
			
			ShowCharacter(true);
			
			if(m_uiScientistMessageForRewindTutorial)
			{
				// A click on either popup releases the character by moving to the normal finish
				// step.
				m_uiScientistMessageForRewindTutorial.OnClick = () => {
					HideScientistMessageForRewindTutorial();
					
					m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;
				};
			}

			if(m_uiTeachInRoom)
			{
				m_uiTeachInRoom.OnClick = () => {
					HideUITeachInRoom();

					m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;
				};
			}
		}
		else if (m_currentGameState == eGameState.REWIND_FOR_TUTORIAL_FINISHED)
		{
			// Runs every frame while waiting: the character floats idle with zero velocity, pinned
			// to the revive floor if there is one.
			m_character.SetState(CharacterBase.eCharacterState.STATE_IDLE);
			m_character.SetAnimation("float", true);
			m_character.CRigidbody.velocity = Vector2.zero;
			
			if(m_reviveFloor)
			{
				SetCharacterHeadToPosition(m_character, m_reviveFloor.GetCharacterPosition());
			}
		}
		else if (m_currentGameState == eGameState.REVIVE_FOR_SKILL)
		{
			// should move to the room entry
			Vector3 entry_pos = GetActiveRoom().transform.position;
			
			// The skill revive glides the new character toward the room entry at 20 units per
			// second of scaled time until it is within 0.05. For example, 10 units at time scale 1
			// takes half a second. Meanwhile the speed trail is kept at the camera position.
			if(Vector3.Distance(m_character.transform.position, entry_pos) > 0.05f)
			{
				m_character.transform.position = Vector3.MoveTowards(m_character.transform.position, entry_pos, 20.0f * Time.deltaTime);
				
				if(m_speedTrailVFX)
				{
					m_speedTrailVFX.transform.position = Camera.main.transform.position;
				}
			}
			else
			{
				// On arrival play resumes and the room is reloaded. The revive skill is finished
				// and marked used only when the old body's SkillRevive was reviving; in that case
				// pause is also enabled again.
				m_currentGameState = eGameState.PLAYING;
				
				--m_enteredRoomCount;
				SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
				
				Vector3 pos = GetActiveRoom().transform.position + Vector3.up * 1.0f;
				m_character.transform.position = pos;
				
				ShowCharacter(true);
				
				SetCharacterKinematicAndEnableCollider(m_character, false, true);
				SkillRevive skill_revive = m_character.GetComponent<SkillRevive>();
				SkillRevive skill_revive_old = m_oldCharacter == null ? null : m_oldCharacter.GetComponent<SkillRevive>();
				if (skill_revive != null
				    && skill_revive_old != null
				    && skill_revive_old.IsReveving())
				{
					m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
					skill_revive.RewindFinish();
					skill_revive.SetUsed();

					UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
					if(uiInfo != null)
					{
						uiInfo.EnablePause(true);
					}
				}
				else
				{
					m_character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
				}
				
				// The trail stops now and is destroyed one second later, so its particles can
				// fade.
				if(m_speedTrailVFX)
				{
					UnityEngine.Object.Destroy(m_speedTrailVFX, 1.0f);
					m_speedTrailVFX.GetComponent<ParticleSystem>().Stop();
					m_speedTrailVFX = null;
				}
				
				if (m_oldCharacter != null)
				{
					GameObject.Destroy(m_oldCharacter.gameObject);
					m_oldCharacter = null;
				}
			}
		}
		else if (m_currentGameState == eGameState.REVIVE_FOR_REAPER)
		{
			// The reaper revive has no extra step: the room is reloaded and the character placed
			// at once. It goes at the room origin for rooms with a BasementArtCollection,
			// otherwise three units right of it.
			m_currentGameState = eGameState.PLAYING;
			
			--m_enteredRoomCount;
			SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
			
			Vector3 pos;
			Room room = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
			if (room.GetComponent<BasementArtCollection>() != null)
			{
				pos = GetActiveRoom().transform.position;
			}
			else
			{
				pos = GetActiveRoom().transform.position + Vector3.right * 3.0f;
			}
			m_character.transform.position = pos;
			
			ShowCharacter(true);
			
			SetCharacterKinematicAndEnableCollider(m_character, false, true);

			// A fake sign from Skill72ChangeFake on the old body moves to the new one before the
			// old body is destroyed below.
			Skill72ChangeFake fake_skill = m_oldCharacter.GetComponent<Skill72ChangeFake>();
			if(fake_skill != null)
			{
				fake_skill.TransferFakeSign(m_character);
			}

			// A SkillRevive on the new character puts it in the revive state and finishes its
			// rewind; unlike the skill path, it is not marked used.
			SkillRevive skill_revive = m_character.GetComponent<SkillRevive>();
			if (skill_revive)
			{
				m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
				skill_revive.RewindFinish();
			}
			
			if (m_oldCharacter != null)
			{
				GameObject.Destroy(m_oldCharacter.gameObject);
				m_oldCharacter = null;
			}
		}
	}

	/// <summary>
	/// Applies the slow motion set up by StartCharacterDyingEffect. After slowmoDelay, the time
	/// scale is multiplied by slowmoRatio for slowmoLength; it is then divided back, and
	/// SetGameSpeedUp resets speed and pitch to 1. For example, a room speed of 1.2 with a ratio of
	/// 0.5 runs at 0.6, then ends at 1 rather than 1.2.
	/// </summary>
	private void UpdateDeathEffect()
	{
		//slow motion
		if(_slowmo){
			//slow at any time
			if(_deathEffectParams.slowmoDelay > 0){
				if(_slowmodelayTimer > 0){
					// The delay counts in real time, independent of the time scale. Once it passes
					// zero the ratio is applied a single time, because the timer is no longer
					// above zero.
					_slowmodelayTimer -= Time.unscaledDeltaTime;
					if(_slowmodelayTimer <= 0){
						if(_deathEffectParams.slowmoLength > 0 && _deathEffectParams.slowmoRatio > 0){
							Time.timeScale *= _deathEffectParams.slowmoRatio;
							_slowmolengthTimer = _deathEffectParams.slowmoLength;
						}
					}
				}
			}else{
				//go on, once
				if(_slowmodelayTimer <= 0 && !_slowmoStarted){
					// With no delay the ratio is applied on the first frame; _slowmoStarted keeps
					// it from being applied again.
					if(_deathEffectParams.slowmoLength > 0 && _deathEffectParams.slowmoRatio > 0){
						Time.timeScale *= _deathEffectParams.slowmoRatio;
						_slowmolengthTimer = _deathEffectParams.slowmoLength;
						_slowmoStarted = true;
						Debug.Log("GameController, Update-2, Set Time Scale: " + Time.timeScale);
					}
				}
			}
			
			if(_deathEffectParams.slowmoLength > 0 && _slowmodelayTimer <= 0 && _slowmolengthTimer > 0){
				// Dividing the scaled delta by the time scale gives real seconds, so the slow
				// motion lasts slowmoLength seconds of wall time. For example, at a ratio of 0.25
				// a one-second length still takes one real second. While paused (time scale 0) it
				// does not run.
				if(Time.timeScale > 0){
					_slowmolengthTimer -= Time.deltaTime / Time.timeScale;
				}

				if(_slowmolengthTimer <= 0){
					if(_deathEffectParams.slowmoRatio > 0){
						Time.timeScale /= _deathEffectParams.slowmoRatio;
					}
					_slowmo = false;
					
					// Ends the effect and forces speed and music pitch back to 1.
					SetGameSpeedUp();
				}
			}
		}
	}

	private int scaleWidth = 0;
	private int scaleHeight = 0;
	/// <summary>
	/// Lowers the screen resolution to fit a 960x640 design while keeping the screen's aspect
	/// ratio. The design is widened or made taller to match the screen ratio, and it is applied
	/// only when its width is smaller than the real width. Example: at 1920x1080 the ratio of about
	/// 1.78 exceeds 1.5, so the width becomes ceil(640 x 1.78) = 1138; 1138/1920 is below 1, so
	/// 1138x640 is stored.
	/// </summary>
	public void SetDesignContentScale ()
	{
		// Computed once; later calls reuse the stored size.
		if ( scaleWidth == 0 && scaleHeight == 0 )
		{
			int realWidth = Screen.currentResolution.width;
			int realHeight = Screen.currentResolution.height;

			int design_width = 960;
			int design_height = 640;
			float design_fenbianlv = (float)design_width / (float)design_height;
			float real_fenbianlv = (float)realWidth/ (float)realHeight;

			if ( design_fenbianlv < real_fenbianlv )
				{
					design_width = Mathf.CeilToInt (design_height * real_fenbianlv);
				}
				else if ( design_fenbianlv > real_fenbianlv)
				{
					design_height = Mathf.FloorToInt ((float)design_width / real_fenbianlv);
				}

			// When the screen is no wider than the design, bl is 1 or more and nothing is stored,
			// so the resolution is left alone.
			float bl = (float)design_width / (float)realWidth;

			if (bl < 1f) {
				scaleWidth = design_width;
				scaleHeight = design_height;

			}
		} 
        
        if (scaleWidth > 0 && scaleHeight > 0)
        {
            // The width moves by one pixel to the other parity before it is applied: in the
            // example 1138 becomes 1139. The stored value changes too, so the next call moves it
            // back.
            if(scaleWidth % 2 == 0)
                scaleWidth += 1;
            else
                scaleWidth -= 1;
            Screen.SetResolution (scaleWidth, scaleHeight, true);
		}
	}

	/// <summary>
	/// Entry point of the game flow. While the tutorial is active and the comic strip is
	/// unfinished, the comic is shown and Begin runs again on completion, taking the other branch.
	/// Otherwise the intro screen loads and GameBegin follows after one frame's delta time.
	/// </summary>
	public void Begin()
	{
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive()
		    && !SingletonBehaviour<TutorialManager>.Instance().IsTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP))
		{
			GameObject uiObj = SingletonBehaviour<UIManager>.Instance().LoadUI("UIComic");
			if(uiObj){
				UIComic comic = uiObj.GetComponent<UIComic>();
				if(comic){
					comic.onComplete = this.OnComicComplete;
				}
			}
		}
		else
		{
			SingletonBehaviour<UIManager>.Instance().LoadUI("UI/UIIntroScreen");
			Invoke("GameBegin", Time.deltaTime);
		}
	}

	void OnComicComplete()
	{
		// Marked finished first, so the repeated Begin call does not show the comic again.
		SingletonBehaviour<TutorialManager>.Instance().SetTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP, true);
		Begin();
	}

	/// <summary>
	/// Sets the resolution, loads the main, info and loading UIs, and starts the async main room
	/// load; the rest happens in OnLoadMainRoomComplete. The run's coins are also reset here.
	/// </summary>
	private void GameBegin()
	{
		SetDesignContentScale ();
        
		SingletonBehaviour<UIManager>.Instance().LoadUI("UIMain");
		SingletonBehaviour<UIManager>.Instance().LoadUI("UIInfo");
		SingletonBehaviour<UIManager>.Instance().LoadUI("UILoading");
		
		SingletonBehaviour<RoomLoader>.Instance().LoadMainRoomAsync(OnLoadMainRoomComplete);
		
		Helper.ResetCoinsInGame();

		// avoid sound error
		InitAudio();
	}

	/// <summary>
	/// Clears any clip left on the main camera's audio source.
	/// </summary>
	private void InitAudio()
	{
		Camera kCamera = Camera.main;
		if(kCamera)
		{
			AudioSource audioSource = kCamera.GetComponent<AudioSource>();
			if(audioSource != null)
			{
				audioSource.clip = null;
				audioSource.Stop();
			}
		}
	}

	private void OnLoadMainRoomComplete()
	{
		// Continues GameBegin once the main room exists. The room becomes the active and first
		// entered room, the camera follows, a character is spawned, and the state becomes INIT,
		// which shows the start screen.
		MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
        mainRoom.m_charsScroll.ScrollMoveIn();
		
		SingletonBehaviour<RoomLoader>.Instance().SetActiveRoom(mainRoom);
		SingletonBehaviour<RoomLoader>.Instance().AddEnteredRoom(mainRoom);
		
		SetCameraFollow();

		// character
		int charID = CharacterManager.LastSelectedCharIndex;
		// Zero means no character was selected before, so a random available one is used.
		if ( charID == 0 )
		{
			charID = Singleton<CharacterManager>.Instance().GetRandomAvailableCharacter().m_index;
		}
		LoadCharacterInMainRoom( false,charID );

		SetGameState(eGameState.INIT);

		// The HUD listens by now: it shows the saved coins and keys and the run's coins.
		Helper.Notify<CoinChangedSubject>();
		Helper.Notify<KeyChangedSubject>();
		Singleton<CoinsInGame>.Instance().NotifyAll();

		PlaySound ( cfgSounds.SoundID.BGM_MAIN, true, 0 );

		if(onRoomLoadStart != null)
		{
			onRoomLoadStart();
		}

		// When the assets finish loading, the room after the main room is loaded and
		// onRoomLoadOver runs.
		bool bLoadRoom = SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(delegate{
			SingletonBehaviour<RoomLoader>.Instance().LoadNextRoom(1);

			if(onRoomLoadOver != null)
			{
				onRoomLoadOver();
			}
		});

		if(!bLoadRoom)
		{
			if(EventMainroomLoaded != null)
			{
				EventMainroomLoaded();
			}
		}
	}

	/// <summary>
	/// Tears the run down and rebuilds it. Delayed calls and coroutines stop, and both characters,
	/// the camera effect, the UI and the rooms are destroyed. After the room assets update, Init
	/// and GameBegin run again and the main room's OnBackToRoom is called.
	/// </summary>
	public void PlayAgain()
	{
		this.CancelInvoke("SyncEnterActionZone");
		StopAllCoroutines();

		if(m_character)
		{
			Destroy(m_character.gameObject);
		}
		m_character = null;

		if(m_oldCharacter)
		{
			Destroy(m_oldCharacter.gameObject);
		}
		m_oldCharacter = null;

		EndCameraVfx();
		
		SingletonBehaviour<UIManager>.Instance().DestroyAllUI(false);
		SingletonBehaviour<RoomLoader>.Instance().DestroyLoadedRoom();
		SingletonBehaviour<RoomLoader>.Instance().Init();
		SingletonBehaviour<RoomLoader>.Instance().UpdateRoomAssets(()=>{
			LeaveBatterySaving();

			Init();
			GameBegin();

			SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().OnBackToRoom();
		});

		// Undoes a GamePause, so the new run has sound.
		if(AudioListener.pause)
		{
			AudioListener.pause = false;
		}
	}

	/// <summary>
	/// Spawns the selected character in the main room while keeping the old one, which is switched
	/// to STATE_SELECTOUT. It then plays the capsule opening animation on CapsuleBottom when that
	/// object is present.
	/// </summary>
	void FallInMainCapsule()
	{
		LoadCharacterInMainRoom(true);
		
		GameObject capsuleBottom = GameObject.Find("CapsuleBottom");
		if(capsuleBottom != null) //play egg open animation in capsule
		{
			SkeletonAnimation animation = capsuleBottom.GetComponent<SkeletonAnimation>();
			if(animation != null)
			{
				animation.state.SetAnimation(0, "capsule_open", false);
			}
		}
	}

	/// <summary>
	/// Spawns a character at the main room's spawn point; a charid above zero overrides the
	/// selected index. The prefab path is the resource prefix plus the prefab name, or the prefix
	/// alone when no info exists.
	/// </summary>
	public void LoadCharacterInMainRoom(bool DontDestroyOldCharacter=false, int charid=0)
	{
		int charIndex = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
		if(charid > 0){
			charIndex = charid;
		}
		string charResource = Singleton<CharacterManager>.Instance().GetCharacterResourcePathPrefix();
		
		CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(charIndex);
		if(info != null){
			charResource = charResource + info.m_prefabName;
		}

		Vector3 spawnPos = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().GetCharacterSpawnPosition();
		//character
		GameObject character = UnityEngine.Object.Instantiate(Resources.Load(charResource), spawnPos, Quaternion.identity) as GameObject;
		if(character)
		{
			if ( m_character != null )
			{
				// The previous character is either kept and sent to STATE_SELECTOUT, or destroyed.
				if ( DontDestroyOldCharacter == true )
				{
					m_character.SetState( CharacterBase.eCharacterState.STATE_SELECTOUT );
				}
				else
				{
					Destroy( m_character.gameObject );
				}
			}
			m_character = character.GetComponent<CharacterBase>();
			m_character.InitCharacter(charIndex);
			m_character.SetState( CharacterBase.eCharacterState.STATE_INIT );
			Rigidbody2D mainrigidbody2d = character.GetComponent<Rigidbody2D>();
			if(mainrigidbody2d)
			{
				// A downward push of 1000 starts the fall into the room.
				mainrigidbody2d.AddForce(Vector2.down * 1000.0f);
			}
		}
		
		// Distance scoring restarts from the spawn X with no carried fraction.
		m_lastCharacterPositionX = m_character.transform.position.x;
		m_deltaCharacterDistance = 0f;
		
		RefreshScoreMultiple();

		if(OnLoadCharacterInMainRoom != null)
		{
			OnLoadCharacterInMainRoom( info );
		}
	}
	
	public void DestroyCharacterInMainRoom()
	{
		GameObject.Destroy(m_character.gameObject);
	}

	/// <summary>
	/// Makes the main camera follow the current character, adding a CameraFollow if one is missing,
	/// and limits its Y range and scroll to the active room. The defaults are the normal offset;
	/// EnterRoom and ReviveGame pass others.
	/// </summary>
	public void SetCameraFollow(float offsetX = 0.125f, float offsetY = 0f, float smoothXTime = 0.2f, float smoothYTime = 0.2f)
	{
		Camera kCamera = Camera.main;
		if(kCamera)
		{
			CameraFollow cf = kCamera.gameObject.GetComponent<CameraFollow>();
			if(cf == null)
			{
				cf = kCamera.gameObject.AddComponent<CameraFollow>();
			}
			
			if(cf)
			{
				cf.SetSmoothTime(smoothXTime, smoothYTime);
				
				CharacterBase kCharacter = GetCharacter();
				if(kCharacter)
				{
					cf.m_trackTarget = kCharacter.transform;
				}

				
				Room kRoom = GetActiveRoom();
				if(kRoom)
				{
					Vector3 kMin = kRoom.GetCameraMinPosition();
					Vector3 kMax = kRoom.GetCameraMaxPosition();
					
					cf.SetMinYAndMaxY(kMin.y, kMax.y);

					cf.SetScrollY(kRoom.GetScrollY());
				}

				// SetOffset is static, so it is called on the CameraFollow class rather than on
				// cf.
				CameraFollow.SetOffset(offsetX, offsetY, smoothXTime, float.PositiveInfinity, 0.033333f);
			}
		}
	}
	
	#region Game State Manager

	/// <summary>
	/// Pauses all audio and enters PAUSE, which saves and zeroes the time scale. Because
	/// SetGameState ignores a repeated state, a second pause keeps the saved previous state.
	/// </summary>
	public void GamePause()
	{
		AudioListener.pause = true;
		
		SetGameState(eGameState.PAUSE);
	}
	
	/// <summary>
	/// Unpauses audio and returns to the state before the pause, for example PLAYING, which
	/// restores the time scale.
	/// </summary>
	public void GameResume()
	{
		AudioListener.pause = false;
		
		SetGameState(m_lastGameState);
	}
	
	/// <summary>
	/// With the tutorial active and the room not passed, death becomes a tutorial revive. Otherwise
	/// coins are tallied, the state becomes GAMEOVER, the pass count clears, and an analytics event
	/// names the room and current difficulty.
	/// </summary>
	public void GameOver()
	{
		RoomManager.RoomInfo room_info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
		if(SingletonBehaviour<TutorialManager>.Instance().IsActive() && room_info != null && room_info.IsPassed == false)
		{
			ReviveGameForTutorial(room_info);
			
			// Set after the revive, so the revive's first call sees false and resets to the
			// room-entry score.
			if(room_info.IsRevivedTutorial == false)
			{
				room_info.IsRevivedTutorial = true;
			}
		}
		else
		{
			Helper.StatisticsCoins();
			
			SetGameState(eGameState.GAMEOVER);

			Global.PassRoomCount = 0;
			
			DifficultyCurve.Data livingData = SingletonBehaviour<DifficultyCurve>.Instance().Get(SingletonBehaviour<RoomLoader>.Instance().m_difficultyCurveNextIndex);

			if(room_info != null)
				StatisticsAnalytics.CustomEvent("Death_Room_" + room_info.m_enName + "_" + livingData.Difficulty);

			// battery saving
			EnterBatterySaving();
		}
	}

	public void OnCharacterDead()
	{
	}


	/// <summary>
	/// When character trigger by anything, play the effects
	/// </summary>
    public void OnCharacterDeathTrigger()
	{
		// disable the ui pause button
		UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
		if(uiInfo != null)
		{
			uiInfo.EnablePause(false);
		}
	}

	/// <summary>
	/// Looks up the death effect for the cause in cfgDeathEffects on the configs center and applies
	/// it: slow motion is armed for UpdateDeathEffect and the camera zoom is configured. A missing
	/// config or component, or params whose cause does not match, end the call with no effect.
	/// </summary>
	public void StartCharacterDyingEffect(CharacterBase.eCharacterDeathCause cause, UnityEngine.Transform pos = null)
    {
        GameObject configCenter = Singleton<GameManager>.Instance().GetConfigsCenter();
        if (configCenter == null) return;
        cfgDeathEffects kDeathEffect = configCenter.GetComponent<cfgDeathEffects>();
        if (kDeathEffect == null) return;
        cfgDeathEffects.sDeathEffectParams p = kDeathEffect.GetDeathEffectParams(cause);

        if (p.death != cause ) return;
		
		// save the params for the other tasks
		_deathEffectParams = p;
		// A new death restarts both timers. Without slow motion, the speed is reset to 1 at once.
		if(_deathEffectParams.slowmo)
		{
			_slowmo = true;
			_slowmoStarted = false;
			_slowmodelayTimer = _deathEffectParams.slowmoDelay;
			_slowmolengthTimer = _deathEffectParams.slowmoLength;
		}
		else
		{
			_slowmo = false;
			SetGameSpeedUp();
		}
		
		//action on camera
		CameraZoom camZoom = Camera.main.GetComponent<CameraZoom>();
		if(camZoom)
		{
			camZoom.DoZoomIn = _deathEffectParams.zoomin;
			camZoom.ZoomInDelay = _deathEffectParams.zoominDelay;
			camZoom.ZoomInLength = _deathEffectParams.zoominLength;
			camZoom.ZoomInRatio = _deathEffectParams.zoominRatio;
			camZoom.ZoomInSpeed = _deathEffectParams.zoominSpeed;
			camZoom.ScreenshotDelay = _deathEffectParams.screenshotDelay;

			// The zoom targets the character when followCharacter is set, otherwise the given
			// transform, falling back to the character when none is given.
			if( _deathEffectParams.followCharacter == true )
			{
				CharacterBase character = GetCharacter();
				if( character != null )
				{
					camZoom.ZoomIn( character.transform.position );
				}
			}
			else
			{
				if( pos != null )
				{
					camZoom.ZoomIn( pos.position );
				}
				else
				{
					CharacterBase character = GetCharacter();
					if( character != null )
					{
						camZoom.ZoomIn( character.transform.position );
					}
				}
			}
		}
	}

	public CharacterBase GetCharacter()
	{
		return m_character;
	}

	public void SetCharacter(CharacterBase kCharacter)
	{
		// Null, or the same character, leaves the field unchanged.
		if(kCharacter != null && kCharacter != m_character)
		{
			m_character = kCharacter;
		}
	}
	public KAI GetKai()
	{
		return _kai;
	}

	/// <summary>
	/// Does nothing if the state is unchanged. Otherwise it stores the previous state and runs
	/// OnGameStateChanged. Pause states lower the frame rate, and PLAYING restores it and may start
	/// background music.
	/// </summary>
	public void SetGameState(eGameState gameState)
	{
		if (m_currentGameState != gameState)
		{
			m_lastGameState = m_currentGameState;
			m_currentGameState = gameState;
			
			OnGameStateChanged(m_lastGameState, m_currentGameState);

			// battery saving
			if(m_currentGameState == eGameState.PAUSE || m_currentGameState == eGameState.COMMON_PAUSE)
			{
				EnterBatterySaving();
			}
			else if(m_currentGameState == eGameState.PLAYING)
			{
				// Range with int arguments excludes the upper bound, so it picks one of three
				// consecutive music IDs starting at BGM_1_Playing. PlaySound ignores the request
				// when that same clip is already playing.
				int nRandomIndex = UnityEngine.Random.Range(0, 3);
				if(m_isUseRandomBGM){
					PlaySound((cfgSounds.SoundID)((int)cfgSounds.SoundID.BGM_1_Playing + nRandomIndex), true, 0);
				}

				LeaveBatterySaving();
			}
		}
	}

	public GameController.eGameState GetGameState()
	{
		return m_currentGameState;
	}

	public GameController.eGameState GetLastGameState()
	{
		return m_lastGameState;
	}

	public GameController.eGameState GetCurrentGameState()
	{
		return m_currentGameState;
	}

	private void OnGameStateChanged(eGameState lastGameState, eGameState currentGameState)
	{
		// Every change first calls UIMissions.DestoryPresentScreen; then the new state picks its
		// screens.
		UIMissions.DestoryPresentScreen ();
		
		if (currentGameState == eGameState.INIT)
		{
			UIMissions.ShowStartScreen ();
			
			Singleton<GameEventMgr>.Instance().SendEvent(GameEvent.GE_RESTART, new GameEventParam());
		}
		else if (currentGameState == eGameState.PAUSE)
		{
			UIMissions.ShowPauseScreen ();
			
			PauseSound();
		}
		else if (currentGameState == eGameState.GAMEOVER)
		{
			// A game over with no coin or ad revive yet and a distance above 1 offers the revive
			// screen when TutorialManager.IsGetFreeGift is set, otherwise the game-over screen. In
			// every other case mission rewards are checked.
			if(!revivedUseCoinOrAD && m_distance > 1)
			{
				UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
				
				if(TutorialManager.IsGetFreeGift )
				{
					SingletonBehaviour<UIManager>.Instance().LoadUI("UIReviveScreen");

					if(uiInfo != null){
						uiInfo.ShiftHUDGameOver();
					}
				}
				else
				{
					SingletonBehaviour<UIManager>.Instance().LoadUI("UIGameOver");

					if(uiInfo != null){
						uiInfo.ShiftHUDGamePlay();
					}
				}
			}
			else
			{
				UIMissionRewardsScreen.CheckRewards ();
			}

			EndCameraVfx();
		}
		
		// Leaving INIT for PLAYING removes the main UI, resets the camera follow and raises
		// EventGameStart.
		if (lastGameState == eGameState.INIT && currentGameState == eGameState.PLAYING)
		{
			SingletonBehaviour<UIManager>.Instance().DestroyUI("UIMain", false);

			// camera follow
			SetCameraFollow();
			
			if(EventGameStart != null)
			{
				EventGameStart();
			}
		}
		
		if(lastGameState == eGameState.PAUSE && currentGameState == eGameState.PLAYING)
		{
			if(EventGameResume != null)
			{
				EventGameResume();
			}
		}
		
        if (currentGameState == eGameState.PAUSE)
        {
            // Only PAUSE touches the time scale; COMMON_PAUSE leaves it running. Example: at room
            // speed 1.3, pausing sets 0, and leaving PAUSE sets 1.3 again and resumes sound.
            m_lastTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
        else if (lastGameState == eGameState.PAUSE)
        {   // 	for pause and notification resume
            Time.timeScale = m_lastTimeScale;
            ResumeSound();
        }
	}
	#endregion


    /// <summary>
    /// 进入新房间
    /// </summary>
    /// <param name="room">Room.</param>
	public void OnEnterRoom(Room room)
	{
		// Started by name, so the coroutine can be stopped by that name and by StopAllCoroutines
		// in PlayAgain.
		StartCoroutine("EnterRoom", room);
	}
	
	/// <summary>
	/// Runs the room entry sequence over several frames. Score and coins are snapshotted for
	/// revives, and the character stands still while the next room loads. It then waits for the
	/// frame rate to settle and runs again as the door opens.
	/// </summary>
	IEnumerator EnterRoom(Room room)
	{
		m_distanceOnEnterRoom = m_distance;


		CoinsInGame cic = Singleton<CoinsInGame>.Instance();
		if(cic != null){
			cic.RecordCoinsOnEnterRoom();
		}
		// 正常室内
		if((room as RoomBase) != null)
		{
			// mission here
			MissionManager.OnEvent( MissionEvent.EnterRoom,room );
			
			// Holds the character while the room is set up; it is released at the end of the
			// sequence.
			m_character.pauseToLoadingRoom = true;
			m_character.SetAnimation("stand", true);
			
			// transform
			TransformRoom transformRoom = room.transform.FindChild("TransformRoom").GetComponent<TransformRoom>();
			transformRoom.SetStatus(TransformRoom.RoomStatus.InRoom);
			
			SingletonBehaviour<RoomLoader>.Instance().SetActiveRoom(room);
			
			RoomBase bRoom = room as RoomBase;

			if(bRoom.m_setCameraOffsetOnRoomEnter)
			{
				SetCameraFollow(bRoom.m_cameraOffsetX, bRoom.m_cameraOffsetY, 0.3f, 0.3f);
			}
			else
			{
				SetCameraFollow(0.125f, 0.0f, 0.3f, 0.3f);
			}
			
			// WaitForSeconds uses scaled time, so the 0.3 seconds stretch or shrink with the game
			// speed.
			yield return new WaitForSeconds(0.3f);
			bRoom.OnEnterRoomLoad();
			
			m_character.ResetVelocity();
			
			// Transition rooms send a speed-up player event, and reward rooms only load the next
			// room. Other rooms count as entered, apply the room's difficulty speed and log
			// analytics before loading the next room.
			if(room is TransitionRoom)
			{
				PlayerEventParam pe = new PlayerEventParam();
				pe.pe = RoDPlayerEvent.PE_SPEEDUPGAME;
				Singleton<PlayerEventMgr>.Instance().SendEvent(pe);
			}
			else if(room is RewardRoom)
			{
				yield return StartCoroutine(SingletonBehaviour<RoomLoader>.Instance().InnerLoadNextRoom(1));
			}
			else
			{
				++m_enteredRoomCount;
				
				SingletonBehaviour<RoomOrderLogic>.Instance().OnEnterRoom(bRoom);
				
				// game event
				GameEventParam ep = new GameEventParam();
				ep._nParam = room.GetRoomID();
				Singleton<GameEventMgr>.Instance().SendEvent(GameEvent.GE_ENTERROOM, ep);

				// 进入房间的统计
				RoomManager.RoomInfo room_info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
				DifficultyCurve.Data curveData = bRoom.GetDifficultyCurveData();
				
				SetGameSpeedUp(curveData);
				
				StatisticsAnalytics.CustomEvent("Enter_Room_" + room_info.m_enName + "_" + curveData.Difficulty);

				yield return StartCoroutine(SingletonBehaviour<RoomLoader>.Instance().InnerLoadNextRoom(1));
			}

			float recordTime = Time.time;
			// Waits up to three seconds of scaled time while the frame rate is below 90% of the
			// average; for example, with an average of 60 it waits while the rate is below 54.
			while(Time.time - recordTime < 3.0f && Global.FPS < 0.9f * Global.AVE_FPS){
				yield return null;
			}

			transformRoom.SetStatus(TransformRoom.RoomStatus.OutRoom);

			yield return new WaitForSeconds(0.3f);
		  	
			if(m_character != null)
			{
				m_character.pauseToLoadingRoom = false;
			}
			m_character.SetAnimation("run", true);
			// The door opens only after the character is running again.
			room.OnEnterDoorOpen();
		}
		else if ((room as TransformRoom) != null)
		{
			(room as TransformRoom).SetStatus(TransformRoom.RoomStatus.Wait);
		}
	}

	public void SetGameSpeedUp(DifficultyCurve.Data data)
	{
		// A null curve leaves speed and pitch unchanged.
		if (data == null)
		{
			return;
		}
		
		SetGameSpeedUp (data.GameSpeed, data.BackgroundMusicPitch);
	}
	
	private void SetGameSpeedUp (float gameTimeScale = 1.0f, float backgroundMusicPitch = 1.0f)
	{
		// Sets the global time scale. When the global object and the config center both exist, it
		// also sets the pitch of the global audio source that PlaySound uses for music.
		Time.timeScale = gameTimeScale;
		
		GameObject Global = Singleton<GameManager>.Instance().GetGlobal();
		GameObject ConfigsCenter = Singleton<GameManager>.Instance().GetConfigsCenter();

		if(Global && ConfigsCenter)
		{
			Global.GetComponent<AudioSource>().pitch = backgroundMusicPitch;
		}
	}
	
	public void OnEnterActionZone (Room room)
	{
		// Both action-zone edges clear the rooms collected by OnExitRoom.
		SingletonBehaviour<RoomLoader>.Instance().DestroyEnteredRoom();
	}

    /// <summary>
    /// 离开room触发事件
    /// </summary>
    /// <param name="room">Room.</param>
	public void OnExitActionZone(Room room)
	{


        SingletonBehaviour<RoomLoader>.Instance().DestroyEnteredRoom();
	}
    /// <summary>
    /// 离开room触发事件
    /// </summary>
    /// <param name="room">Room.</param>
    public void OnExitRoom (Room room)
	{
		// Transition and reward rooms are only added to the entered list. Other rooms also notify
		// the order logic, may trigger the paused-rooms tutorial, and remove the revive floor.
		if ((room as RoomBase) != null)
		{
			if ((room as TransitionRoom) != null || (room as RewardRoom) != null) 
			{
				//nothing here
			} 
			else 
			{
				SingletonBehaviour<RoomOrderLogic>.Instance().OnExitRoom ((RoomBase)room);
				
				// show tutorial
				CheckToShowTutorialInitRoomsPaused();

				DestroyReviveFloor();
			}
		}
		SingletonBehaviour<RoomLoader>.Instance().AddEnteredRoom(room);
	}

#region Handle Paused Rooms On Off

	/// <summary>
	/// Shows the paused-rooms tutorial popup once. It needs the tutorial to be unfinished, the
	/// initial rooms paused, and NeverRevivedInitRooms false. The game stays in COMMON_PAUSE until
	/// the popup is clicked.
	/// </summary>
	private void CheckToShowTutorialInitRoomsPaused()
	{
		TutorialManager instance = SingletonBehaviour<TutorialManager>.Instance();
		if(instance == null){
			return;
		}

		if(instance.IsTutorialFinished(TutorialManager.eEventSequence.INIT_ROOMS_PAUSED)){
			return;
		}

		RoomManager roomMgr = Singleton<RoomManager>.Instance();
		if(roomMgr == null){
			return;
		}

		if(roomMgr.IsPausedInitRooms() == false){
			return;
		}

		if(roomMgr.NeverRevivedInitRooms()){
			return;
		}
		
		// Random music is off while paused, so the click's return to PLAYING keeps the current
		// track; it is turned on again after that switch.
		m_isUseRandomBGM = false;

		SetGameState(eGameState.COMMON_PAUSE);
		
		ShowScientistMessageForRewindTutorial();
		
		if(m_uiScientistMessageForRewindTutorial)
		{
			m_uiScientistMessageForRewindTutorial.SetMessageKey("TXT_ON_YOUR_OWN");
			m_uiScientistMessageForRewindTutorial.OnClick = () => {
				HideScientistMessageForRewindTutorial();
				
				SetGameState(eGameState.PLAYING);
				
				m_isUseRandomBGM = true;
			};
		}
		
		// Marked finished at once, so the early return above skips the popup from then on, even if
		// it was never clicked.
		instance.SetTutorialFinished(TutorialManager.eEventSequence.INIT_ROOMS_PAUSED, true);
	}
#endregion

	
	public Room GetActiveRoom()
	{
		return SingletonBehaviour<RoomLoader>.Instance().GetActiveRoom();
	}
	
	public Room GetNextRoom()
	{
		return SingletonBehaviour<RoomLoader>.Instance().GetNextRoom();
	}
	
	public void NormalFollow()
	{
		SetCameraFollow();
	}
	
	/// <summary>
	/// Resets speed, reinitialises the room loader with the chosen difficulty curve index, and
	/// reloads rooms once their assets are loaded, calling the load start and end callbacks around
	/// it.
	/// </summary>
	public void SetDifficulty(int kDifficulty)
	{
		SetGameSpeedUp();
		
		SingletonBehaviour<RoomLoader>.Instance().Init();
		
		SingletonBehaviour<RoomLoader>.Instance().SetDifficultyCurveIndex(kDifficulty);

		if(onRoomLoadStart != null)
		{
			onRoomLoadStart();
		}
		
		SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(()=>{
			SingletonBehaviour<RoomLoader>.Instance().Reload();

			if(onRoomLoadOver != null)
			{
				onRoomLoadOver();
			}
		});
	}
	
	public void ReloadNextRoomInMainRoom(string targetRoomName = "")
	{
		SetGameSpeedUp();
		
		SingletonBehaviour<RoomLoader>.Instance().Init();

		if(onRoomLoadStart != null)
		{
			onRoomLoadStart();
		}
		
		SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(()=>{

			// The target room name is set just before Reload, inside the load callback; the
			// default empty name is passed as given.
			SingletonBehaviour<RoomLoader>.Instance().nextTargetRoom = targetRoomName;
			SingletonBehaviour<RoomLoader>.Instance().Reload();

			if(onRoomLoadOver != null)
			{
				onRoomLoadOver();
			}
		});
	}
	
	public bool isRevivedRun()
	{
		return revivedUseCoinOrAD;
	}

	public int GetEnteredRoom()
	{
		return m_enteredRoomCount;
	}

	public void CharacterJump(Vector2 jumpForce)
	{
		// Ignored when there is no character or while it is not under control.
		if(m_character == null || m_character.IsNotControl()){
			return;
		}
		
		Rigidbody2D rigidbody2d = m_character.GetComponent<Rigidbody2D>();
		if(rigidbody2d != null)
		{
			// Vertical speed is zeroed first, so every jump starts from the same vertical
			// velocity. The force is scaled by mass, so the resulting acceleration does not depend
			// on mass.
			Vector2 v = new Vector2(rigidbody2d.velocity.x, 0f);
			rigidbody2d.velocity = v;
			rigidbody2d.AddForce(jumpForce * rigidbody2d.mass, ForceMode2D.Force);
		}
	}
	
	/// <summary>
	/// Plays a clip on the global audio source, skipping the call when that clip is already playing
	/// so looping music is not restarted. The mixer group is cleared and the listener volume is
	/// ignored.
	/// </summary>
	public void PlaySound(cfgSounds.SoundID soundID, bool loop, int priority)
	{
		GameObject Global = Singleton<GameManager>.Instance().GetGlobal();
		if(Global)
		{
			AudioSource audioSource = Global.GetComponent<AudioSource>();
			if(audioSource)
			{
				if(audioSource.isPlaying && audioSource.clip == cfgSounds.GetAudioClip(soundID)){
					return;
				}
				
				audioSource.outputAudioMixerGroup = null;
				audioSource.clip = cfgSounds.GetAudioClip(soundID);
				audioSource.ignoreListenerVolume = true;
				audioSource.priority = priority;
				audioSource.loop = loop;
				audioSource.Play();
			}
		}
	}
	
	/// <summary>
	/// Pauses the global and main camera sources if they are playing; ResumeSound unpauses both.
	/// </summary>
	private void PauseSound()
	{
		GameObject Global = Singleton<GameManager>.Instance().GetGlobal();
		if(Global)
		{
			AudioSource audioSource = Global.GetComponent<AudioSource>();
			if(audioSource && audioSource.isPlaying)
			{
				audioSource.Pause();
			}
		}

		Camera camera = Camera.main;
		if(camera)
		{
			AudioSource cameraAS = camera.GetComponent<AudioSource>();
			if(cameraAS != null && cameraAS.isPlaying)
			{
				cameraAS.Pause();
			}
		}
	}
	
	private void ResumeSound()
	{
		GameObject Global = Singleton<GameManager>.Instance().GetGlobal();
		if(Global)
		{
			AudioSource audioSource = Global.GetComponent<AudioSource>();
			if(audioSource)
			{
				audioSource.UnPause();
			}
		}

		Camera camera = Camera.main;
		if(camera)
		{
			AudioSource cameraAS = camera.GetComponent<AudioSource>();
			if(cameraAS != null)
			{
				cameraAS.UnPause();
			}
		}
	}

	/// <summary>
	/// Attaches a copy of the effect to the camera at its origin with unit scale, destroying the
	/// previous camera effect first. A null argument does nothing.
	/// </summary>
	public void PlayCameraVfx(GameObject vfx)
	{
		if(vfx == null)
		{
			return;
		}

		Transform camTrans = Camera.main.transform;
		if(camTrans)
		{
			if(m_cameraVfx)
			{
				GameObject.Destroy(m_cameraVfx.gameObject);
			}

			GameObject go = GameObject.Instantiate(vfx);
			if(go)
			{
				m_cameraVfx = go.transform;
				go.transform.SetParent(camTrans);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
			}
		}
	}

	public void EndCameraVfx()
	{
		if(m_cameraVfx)
		{
			GameObject.Destroy(m_cameraVfx.gameObject);
		}
	}
	
	
	/// <summary>
	/// Collected objects live until the next Init, whose Reset destroys them.
	/// </summary>
	public void RecycleBin(GameObject trash)
	{
		m_hazardGameObjects.Add(trash);
	}
	
	private void Reset()
	{
		for(int i = 0; i < m_hazardGameObjects.Count; ++i)
		{
			GameObject.Destroy(m_hazardGameObjects[i]);
		}
		m_hazardGameObjects.Clear();
		
		ResetCamera();
	}
	
	private void ResetCamera()
	{
		m_mainCamera = Camera.main;
		if(m_mainCamera)
		{
			// The camera's start position is recorded the first time, with Vector3.zero marking it
			// as not yet recorded. Zoom and follow policy then reset, and the orthographic size
			// returns to the follow's initial value.
			if(m_cameraInitPoisition == Vector3.zero)
			{
				m_cameraInitPoisition = m_mainCamera.transform.position;
			}
			
			CameraZoom cameraZoom = m_mainCamera.GetComponent<CameraZoom>();
			if(cameraZoom)
			{
				cameraZoom.Reset();
			}
			
			CameraFollow cameraFollow = m_mainCamera.GetComponent<CameraFollow>();
			if(cameraFollow)
			{
				cameraFollow.ResetZoom();
				cameraFollow.ResetFollowPolicy();
				m_mainCamera.orthographicSize = cameraFollow.InitOrthographicSize;
			}
			
			m_mainCamera.transform.position = m_cameraInitPoisition;
		}
	}

	/// <summary>
	/// Moves the current character to m_oldCharacter, spawns a fresh copy of the same prefab at the
	/// given position as m_character, and clears that character's cooldown. Returns false when
	/// there is no character, no info, or the spawn fails; m_character is then left null.
	/// </summary>
	private bool ReviveCharacter(Vector3 position)
	{
		m_oldCharacter = m_character;
		m_character = null;
		
		if(m_oldCharacter == null)
		{
			Debug.LogError("GameController, ReviveCharacter, m_character is null");
			return false;
		}
		
		// The suffix tells the two bodies apart in the scene.
		m_oldCharacter.name = m_oldCharacter.name + "_Old";
		
		int charIndex = m_oldCharacter.GetCharacterID();
		
		CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(charIndex);
		if(info == null)
		{
			Debug.LogError("GameController, ReviveCharacter, characterInfo is null");
			return false;
		}
		
		string charResource = Singleton<CharacterManager>.Instance().GetCharacterResourcePathPrefix();
		charResource = charResource + info.m_prefabName;

		GameObject character = GameObject.Instantiate(Resources.Load(charResource), position, Quaternion.identity) as GameObject;
        // For index 141, a SkillBirthKid on the spawned prefab replaces it with the skill's kid
        // prefab at 0.4 scale.
        if (info.m_index == 141)
        {
            // ranbow girl's skill
            SkillBirthKid skill = character.GetComponent<SkillBirthKid>();
            if (skill != null)
            {
                GameObject.Destroy(character);
                character = GameObject.Instantiate(skill.m_prefabKid, position, Quaternion.identity) as GameObject;
                character.transform.localScale = Vector3.one * 0.4f;
                skill = null;
            }
        }
		
        if (character == null)
        {
            Debug.LogError("GameController, ReviveCharacter, Instantiated character is null");
            return false;
        }
        
		m_character = character.GetComponent<CharacterBase>();
		m_character.InitCharacter(charIndex);
		
		// reset the character cold-down
		info.ClearColdDown();
		
		return true;
	}
	
	/// <summary>
	/// Kinematic bodies drop interpolation and moving ones interpolate. Colliders on all children,
	/// inactive ones included, are switched together.
	/// </summary>
	private void SetCharacterKinematicAndEnableCollider(CharacterBase character, bool isKinematic, bool enableCollider)
	{
		if(character.CRigidbody)
		{
			character.CRigidbody.isKinematic = isKinematic;
			if(isKinematic)
			{
				character.CRigidbody.interpolation = RigidbodyInterpolation2D.None;
			}
			else
			{
				character.CRigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
			}
		}
		
		Collider2D[] c2ds = character.GetComponentsInChildren<Collider2D>(true);
		for(int i = 0; i < c2ds.Length; ++i)
		{
			c2ds[i].enabled = enableCollider;
		}
	}
	
	/// <summary>
	/// Hides the character by parenting it under a new inactive CharacterParent object, which
	/// leaves the character's own active flag alone. Showing unparents it, activates it and
	/// destroys that holder; a character without a parent is just activated.
	/// </summary>
	private void ShowCharacter(bool isShow)
	{
		if(!isShow)
		{
			// new an empty obj
			GameObject go = new GameObject("CharacterParent");
			if(go)
			{
				go.SetActive(false);
				m_character.transform.SetParent(go.transform);
			}
		}
		else
		{
			Transform tr = m_character.transform.parent;
			m_character.transform.SetParent(null);
			m_character.gameObject.SetActive(true);
			if(tr)
			{
				GameObject.Destroy(tr.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Runs only when both the new and old bodies carry SkillRevive and the old one is reviving.
	/// The fake sign transfers, the new body enters STATE_REVIVE, and the revive effect plays.
	/// </summary>
	private void AddReviveVFX()
	{
		SkillRevive skillRevive = m_character.GetComponent<SkillRevive>();
		SkillRevive skillReviveOld = m_oldCharacter == null ? null : m_oldCharacter.GetComponent<SkillRevive>();
		if(skillRevive != null && skillReviveOld != null)
		{
			if(skillReviveOld.IsReveving())
			{
				//char 72
				Skill72ChangeFake skill72 = m_oldCharacter.GetComponent<Skill72ChangeFake>();
				if(skill72 != null)
				{
					skill72.TransferFakeSign(m_character);
				}
				
				m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
				skillRevive.ReviveVfx();
			}
		}
	}

	/// <summary>
	/// Shared first half of every revive. It restarts music, resets the camera and room speed,
	/// removes the main room and the trigger VFX parent, and stops slow motion. It then places the
	/// transform room and revive floor at the active room, swaps in a new character at the death
	/// position, and leaves the old body floating at the floor.
	/// </summary>
	private void ReviveGame(bool resetCoins = true)
	{
		GameObject Global = Singleton<GameManager>.Instance().GetGlobal();
		if(Global)
		{
			AudioSource audioSource = Global.GetComponent<AudioSource>();
			if(audioSource){
				audioSource.outputAudioMixerGroup = null;
				audioSource.Play();
			}
		}

		ResetCamera ();
		
		RoomBase baseRoom = GetActiveRoom() as RoomBase;
		
		if ( baseRoom )
		{
			DifficultyCurve.Data curveData = baseRoom.GetDifficultyCurveData();
			
			SetGameSpeedUp( curveData );
		}

		// destroy the main room
		SingletonBehaviour<RoomLoader>.Instance().DestroyMainRoom();

		Destroy(TriggerToAddVFXR.VFXParent);
		
		// Stops any death slow motion still running. When the active room is a RoomBase, the room
		// speed set above has already replaced the slowed time scale.
		_slowmo = false;
		
		TransformRoom transRoom = SingletonBehaviour<RoomLoader>.Instance().GetTransformRoom();
		if(transRoom)
		{
			transRoom.transform.position = GetActiveRoom().transform.position;
		}

		// create the revive floor
		CreateReviveFloor();

		// From here on, m_character is the new body and m_oldCharacter is the one that died; the
		// new one stays hidden until ShowCharacter(true).
		ReviveCharacter(m_character.DiedPosition);
		
		// hide character before tag to new pos
		ShowCharacter(false);
		
		// old character
		SetCharacterKinematicAndEnableCollider(m_character, true, false);
		
		// The new body was made kinematic with colliders off just above. The old body is hidden,
		// straightened, given the new body's scale, and moved so its head is at the revive floor.
		m_oldCharacter.gameObject.SetActive(false);
		m_oldCharacter.transform.rotation = Quaternion.identity;
		m_oldCharacter.transform.localScale = m_character.transform.localScale;

		if(m_reviveFloor)
		{
			SetCharacterHeadToPosition(m_oldCharacter, m_reviveFloor.GetCharacterPosition());
		}
		else
		{
			m_oldCharacter.transform.position = GetActiveRoom().transform.position;
		}

		m_oldCharacter.SetState(CharacterBase.eCharacterState.STATE_IDLE);
		m_oldCharacter.SetAnimation("float", true);
		SetCharacterKinematicAndEnableCollider(m_oldCharacter, true, false);
		
		// The camera follows the new character with a wider offset during the revive.
		SetCameraFollow();
		CameraFollow.SetOffset(0.5f, 0.5f, 0.15f, float.PositiveInfinity, 0.033333f);
		
		// send revive game event
		PlayerEventParam pe = new PlayerEventParam();
		pe.pe = RoDPlayerEvent.PE_REVIVEGAME;
		Singleton<PlayerEventMgr>.Instance().SendEvent(pe);
		
		// Only the normal revive resets the run's coins; the other paths pass false.
		if(resetCoins)
		{
			Helper.ResetCoinsInGame();
		}

		// battery saving
		LeaveBatterySaving();
	}
	
	/// <summary>
	/// Normal revive: UpdateRevive reloads the room and places the character on the next frame,
	/// then releases it on the frame after.
	/// </summary>
	public void ReviveGameForNormal()
	{
		ReviveGame();
		
		SetGameState(eGameState.REVIVE_FOR_NORMAL);
	}
	
	/// <summary>
	/// Uses the same tutorial redirect as GameOver. Otherwise a ghost effect plays at the death
	/// position, and the revive waits for its particle length. It then revives keeping coins, shows
	/// the character, adds the revive effect and a speed trail, and enters REVIVE_FOR_SKILL so
	/// UpdateRevive glides it to the room entry.
	/// </summary>
	public void ReviveGameForSkill()
	{
		// check if has tutorial revive
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive())
		{
			RoomManager.RoomInfo room_info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if(room_info != null && room_info.IsPassed == false)
			{
				ReviveGameForTutorial(room_info);

				if(room_info.IsRevivedTutorial == false)
				{
					room_info.IsRevivedTutorial = true;
				}
				return;
			}
		}

		float duration = 0.0f;
		GameObject go = Helper.LoadVFX("VFX/ghost_vfx", m_character.DiedPosition, false);
		if(go)
		{
			duration = Helper.ParticleSystemLength(go.transform);
		}
		
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(()=>{
			
			ReviveGame(false);
			ShowCharacter(true);
			AddReviveVFX();
			
			m_speedTrailVFX = Helper.LoadVFX("VFX/VFXSpeedTrail", m_oldCharacter.DiedPosition, true);
			if(m_speedTrailVFX)
			{
				m_speedTrailVFX.transform.SetParent(m_character.transform);
			}
			
			SetGameState(eGameState.REVIVE_FOR_SKILL);
		}, duration));
	}

	/// <summary>
	/// Same test the revive methods use to redirect to the tutorial revive.
	/// </summary>
	public bool HasTutorialRevive()
	{
		// check if has tutorial revive
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive())
		{
			RoomManager.RoomInfo room_info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if(room_info != null && room_info.IsPassed == false)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Uses the same tutorial redirect; otherwise it revives keeping coins and lets UpdateRevive
    /// place the character on the next frame.
    /// </summary>
    public void ReviveGameForReaper()
    {
		// check if has tutorial revive
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive())
		{
			RoomManager.RoomInfo room_info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if(room_info != null && room_info.IsPassed == false)
			{
				ReviveGameForTutorial(room_info);
				
				if(room_info.IsRevivedTutorial == false)
				{
					room_info.IsRevivedTutorial = true;
				}
				return;
			}
		}
		
		ReviveGame(false);
		AddReviveVFX();
		
		SetGameState(eGameState.REVIVE_FOR_REAPER);
	}
	
	/// <summary>
	/// Coins go back to the room-entry snapshot. The score goes back to the entry snapshot on the
	/// first revive in the room, and to the last reset point on later ones. For example, entering
	/// at 120 and dying at 150 gives 120 both times. The teach popup then shows the room's message
	/// and animation.
	/// </summary>
	public void ReviveGameForTutorial(RoomManager.RoomInfo roomInfo)
	{
		ResetCoinsEnterRoom();
		
		ReviveGame(false);
		
		SetGameState(eGameState.REVIVE_FOR_TUTORIAL);
		
		if(roomInfo.IsRevivedTutorial)
		{
			ResetScoresLastReset();
		}
		else
		{
			ResetScoresEnterRoom();
		}
		
		ShowUITeachInRoom();
		
		if(m_uiTeachInRoom)
		{
			m_uiTeachInRoom.SetMessageKey(roomInfo.TutorialMessageKey);
			m_uiTeachInRoom.SetTeachAnim(roomInfo.TeachAniName);
		}
	}

	/// <summary>
	/// The frame rate drops while the popup waits. The popup is created once and reused until it is
	/// hidden.
	/// </summary>
	private void ShowScientistMessageForRewindTutorial()
	{
		EnterBatterySaving();

		if(m_uiScientistMessageForRewindTutorial == null)
		{
			m_uiScientistMessageForRewindTutorial =  SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UIScientistBottomMessage>("UIScientistBottomMessage");
		}
	}
	
	private void HideScientistMessageForRewindTutorial()
	{
		if(m_uiScientistMessageForRewindTutorial)
		{
			SingletonBehaviour<UIManager>.Instance().DestroyUI(m_uiScientistMessageForRewindTutorial.gameObject, true);
		}

		LeaveBatterySaving();
	}
	
	private void ShowUITeachInRoom()
	{
		EnterBatterySaving();

		if(m_uiTeachInRoom == null)
		{
			m_uiTeachInRoom =  SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UITeachInRoom>("UITeachInRoom");
		}
		
		TutorialChecker.OnUITeachInRoomShow();
	}
	
	private void HideUITeachInRoom()
	{
		if(m_uiTeachInRoom)
		{
			SingletonBehaviour<UIManager>.Instance().DestroyUI(m_uiTeachInRoom.gameObject, true);
		}

		LeaveBatterySaving();
	}

	/// <summary>
	/// Loaded from resources on first use and reused afterwards. Each call moves it to the active
	/// room and closes its plier.
	/// </summary>
	private void CreateReviveFloor()
	{
		if(m_reviveFloor == null)
		{
			UnityEngine.Object obj = Resources.Load("SceneObjects/ReviveFloor");
			if(obj)
			{
				GameObject go = GameObject.Instantiate(obj) as GameObject;
				if(go)
				{
					m_reviveFloor = go.GetComponent<ReviveFloor>();
				}
			}
		}

		if(m_reviveFloor)
		{
			m_reviveFloor.transform.position = GetActiveRoom().transform.position;
			m_reviveFloor.ClosePlier();
		}
	}

	private void DestroyReviveFloor()
	{
		if(m_reviveFloor)
		{
			GameObject.Destroy(m_reviveFloor.gameObject);
		}
	
		m_reviveFloor = null;
	}

	/// <summary>
	/// Moves the character so its hat point lands on the given position, keeping the given Z.
	/// Example: a character at (0,0) with its hat at (0,1.5) and a target of (5,3) ends up at
	/// (5,1.5).
	/// </summary>
	private void SetCharacterHeadToPosition(CharacterBase character, Vector3 position)
	{
		if(character == null)
		{
			return;
		}

		Vector2 hatPos = character.GetHatPosition();
		
		float offsetX = character.transform.position.x - hatPos.x;
		float offsetY = character.transform.position.y - hatPos.y;
		
		Vector3 pos = position;
		pos.x += offsetX;
		pos.y += offsetY;
		
		character.transform.position = pos;
	}

	/// <summary>
	/// Reference-counted loading screen. The call that opens the count notifies the loading
	/// subject, and each successful call adds one. StopLoading subtracts one and notifies
	/// completion at zero, so two starts and one stop keep the screen up. When UILoading is not
	/// found, null is returned and the count is not raised.
	/// </summary>
	public UILoading StartLoading()
	{
		// notify subject
		if(m_loadingMuteCount <= 0)
		{
			m_loadingSubject.Notify();
		}
		
		// get uiloading
		GameObject loading = SingletonBehaviour<UIManager>.Instance().FindUI("UILoading");
		if(loading == null)
		{
			Debug.LogError("GameController, StartLoading, Loaded UILoading is null");
			return null;
		}
		
		UILoading uiLoading = loading.GetComponent<UILoading>();
		if(uiLoading == null)
		{
			Debug.LogError("GameController, StartLoading, UILoading is null");
			return null;
		}
		
		m_loadingMuteCount += 1;

		return uiLoading;
	}
	
	public void StopLoading()
	{
		m_loadingMuteCount -= 1;
		if(m_loadingMuteCount <= 0)
		{
			m_loadingCompletedSubject.Notify();
		}
	}

	/// <summary>
	/// Battery saving caps the frame rate at 30; leaving it restores 60 unless Main.IsBatterySaving
	/// is set.
	/// </summary>
	public static void EnterBatterySaving()
	{
		Main.SetApplicationTargetFrameRate(30);
	}
	
	public static void LeaveBatterySaving()
	{
		Main.SetApplicationTargetFrameRate(Main.IsBatterySaving ? 30 : 60);
	}
}
