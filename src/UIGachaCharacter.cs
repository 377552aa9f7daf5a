/*
 * Runs the character gacha screen. A coin spin picks a character, unlocks or upgrades it, plays a
 * timed machine animation, then shows one of three result popups. OnSpin calls _pickChar, applies
 * the outcome through the character manager and fills the inherited _curSpinResult.
 * BeginGachaAnimation then stores the chosen character and popup type in fields. Two chained
 * Invoke calls (GachaDown, then ShowGachaResoult) open the matching popup with rarity stars,
 * light, effects and sound. For upgrades, Update runs a short alternating-text animation that
 * StopUpgradeSpin ends by revealing a new skin or a score bonus. Leaving returns to the main room,
 * or restarts play when the screen was opened from game over.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using Spine.Unity;
using System.Collections.Generic;

public class UIGachaCharacter : UIGacha
{
	/// <summary>
	/// Spine animation names for the scientist. Throw loops while the screen waits, open plays once
	/// when a spin starts, and idle loops while the machine comes down.
	/// </summary>
	const string ANI_NAME_THROW = "gacharoom_throw";
	const string ANI_NAME_IDLE = "gacharoom_idle";
	const string ANI_NAME_OPEN = "gacharoom_open";

	/// <summary>
	/// Seconds between flips of the upgrade subtitle text in Update.
	/// </summary>
	const float UPGRADE_SPIN_INTERVAL = 0.08f;
	/// <summary>
	/// Update stops the upgrade text animation when the tick counter reaches this value.
	/// StartUpgradeSpin starts the counter at 0 or 1, so a run lasts 12 or 11 ticks, about 0.96 s
	/// or 0.88 s at 0.08 s each.
	/// </summary>
	const float UPGRADE_SPIN_NUM_SPINS = 12;
	/// <summary>
	/// Sprites put on a popup's "light" Image by rarity. Rarity 0 and 1 both use CommonLight.
	/// </summary>
	[SerializeField] public Sprite CommonLight;
	[SerializeField] public Sprite RareLight;
	[SerializeField] public Sprite LegendLight;

	/// <summary>
	/// Particle effects. StopAllVFX stops all five before each spin and before the prize screen.
	/// The three rarity effects start in PlayRarityVFX; the skin and score ones start at the end of
	/// the upgrade text animation.
	/// </summary>
	[SerializeField] public ParticleSystem VFXCommon;
	[SerializeField] public ParticleSystem VFXRare;
	[SerializeField] public ParticleSystem VFXLegend;
	[SerializeField] public ParticleSystem VFXChangeSkin;
	[SerializeField] public ParticleSystem VFXUpgradeScoreBonus;

	[SerializeField] private Text m_textResultTitle;
	[SerializeField] private Image m_imageItem;
	[SerializeField] private Text m_textItemName;
	[SerializeField] private Image m_imageCoin;

	/// <summary>
	/// At most one of the new, upgrade and max popups is meant to be visible. Each Show method
	/// hides the other two before activating its own.
	/// </summary>
	[SerializeField] private Transform PopupNewChar;
	[SerializeField] private Transform PopupUpgradeChar;
	[SerializeField] private Transform PopupMaxChar;
	[SerializeField] private Transform PopupRefund;
	/// <summary>
	/// The single character preview currently shown in a popup. createCharAnimationOnParent
	/// destroys it before building the next one, so previews never pile up.
	/// </summary>
	private GameObject goCharAnimation_ = null;

	/// <summary>
	/// Chooses which branch GoToMainRoom takes: restart the run after game over, or just return to
	/// the main room.
	/// </summary>
	private bool isFromGameover_ = false;
	public bool IsFromGameover { set { isFromGameover_ = value; } }

	/// <summary>
	/// State of the upgrade text animation read and advanced by Update. It is set by
	/// StartUpgradeSpin and cleared by StopUpgradeSpin.
	/// </summary>
	private bool m_isShowingShowUpgradeSpinAnim;
	private float m_showUpgradeSpinTimer;
	private int m_showUpgradeNumSpins;

	private enum PopupTypeGacha
	{
		MAX_LEVEL,
		NEW_CHARACTER,
		UPGRADE_LEVEL
	}

	/// <summary>
	/// Written by BeginGachaAnimation and read later by the Invoke-delayed ShowGachaResoult, and by
	/// StopUpgradeSpin and ShowNewSkin. They must therefore be set before the delayed calls fire.
	/// </summary>
	private PopupTypeGacha m_popupType;
	private CharacterManager.CharacterInfo m_characterInfo;

	/// <summary>
	/// Points the canvas at the main camera so the screen renders through it. Nothing happens when
	/// this object has no Canvas.
	/// </summary>
	void Start()
	{
		Canvas c = transform.GetComponent<Canvas>();
		if (c != null)
		{
			c.worldCamera = Camera.main;
		}
	}

	[SerializeField] private SkeletonAnimation m_scientist;
	[SerializeField] private Animator m_gachaAnimator;
	[SerializeField] private ParticleSystem m_gachaThings;
	[SerializeField] private Animator m_handler;
	/// <summary>
	/// Delay in seconds before GachaDown runs after a spin starts.
	/// </summary>
	[SerializeField] private float m_timeHandle;
	/// <summary>
	/// Delay in seconds from GachaDown to ShowGachaResoult. The result appears m_timeHandle +
	/// m_timeMachineDown seconds after the spin.
	/// </summary>
	[SerializeField] private float m_timeMachineDown;

	public Text m_newCharText;
	public Text m_upgradeCharText;
	public Text m_maxCharText;

	[SerializeField] private AudioSource m_scientistSoundPlayer;
	[SerializeField] private AudioClip m_soundMachineDown;
	[SerializeField] private AudioClip m_soundCharacterPopupCommon;
	[SerializeField] private AudioClip m_soundCharacterPopupRare;
	[SerializeField] private AudioClip m_soundCharacterPopupEpic;
	[SerializeField] private AudioClip m_soundUpgradeScore;
	[SerializeField] private AudioClip m_soundUpgradeSkin;
	[SerializeField] private AudioClip m_soundUpgradeTicking;

	/// <summary>
	/// Text components taken from whichever popup was shown last. Update and StopUpgradeSpin write
	/// m_popupSubtitleText, so ShowPopupUpgradeChar assigns it before StartUpgradeSpin begins the
	/// animation.
	/// </summary>
	private Text m_popupMainTitleText;
	private Text m_popupTitleText;
	private Text m_popupSubtitleText;

	/// <summary>
	/// Resets the screen to its waiting state: upgrade animation cleared, cost labels filled,
	/// handle and machine animators off, ambient particles and scientist throw loop running, all
	/// result popups hidden.
	/// </summary>
	protected override void OnInit()
	{
		base.OnInit();
		m_isShowingShowUpgradeSpinAnim = false;
		m_showUpgradeNumSpins = 0;
		// The timer starts at one full interval, so the first text flip comes 0.08 s after an
		// upgrade animation starts.
		m_showUpgradeSpinTimer = UPGRADE_SPIN_INTERVAL;

		if (m_newCharText)
		{
			// Each button label shows the spin cost as count followed by the cost name, for
			// example "100 coins" if the cost were 100 coins.
			m_newCharText.text = kSpinCostCount.ToString() + " " + kSpinCostName;
		}
		if (m_upgradeCharText)
		{
			m_upgradeCharText.text = kSpinCostCount.ToString() + " " + kSpinCostName;
		}
		if (m_maxCharText)
		{
			m_maxCharText.text = kSpinCostCount.ToString() + " " + kSpinCostName;
		}

		// Both animators stay disabled until BeginGachaAnimation and GachaDown turn them on, so
		// the machine does not animate before a spin.
		if (m_handler)
		{
			m_handler.enabled = false;
		}
		if (m_gachaThings)
		{
			m_gachaThings.Play(true);
		}
		if (m_gachaAnimator)
		{
			m_gachaAnimator.enabled = false;
		}

		if (null != m_scientist)
		{
			if (null != m_scientist.state)
			{
				m_scientist.state.SetAnimation(0, ANI_NAME_THROW, true);
			}
		}

		if (m_scientistSoundPlayer)
		{
			m_scientistSoundPlayer.Play();
		}

		if (null != PopupNewChar)
		{
			PopupNewChar.gameObject.SetActive(false);
		}
		if (null != PopupUpgradeChar)
		{
			PopupUpgradeChar.gameObject.SetActive(false);
		}
		if (null != PopupMaxChar)
		{
			PopupMaxChar.gameObject.SetActive(false);
		}

		// The spotlight is added only when TutorialManager.IsMakeMinion is false. The spin button
		// flashes only when the player's coins already cover kSpinCostCount.
		if (m_btnSpin)
		{
			if (!TutorialManager.IsMakeMinion)
			{
				AddSpotLight();
				ShowSpotLight();
			}
			m_btnSpin.gameObject.SetActive(true);
			int curCoin = GetCurrency();
			if (curCoin >= kSpinCostCount)
			{
				UIEffect.SetButtonFlash(m_btnSpin);
			}
		}

		if (!TutorialManager.IsRegularStepEnd)
		{
			CheckTutroial();
		}
		CheckDebugButtons();
	}

	/// <summary>
	/// Picks the character a spin will award, or returns null when the manager, its list or the
	/// candidate pool is missing or empty. OnSpin passes includeMaxChar as true, so after the first
	/// three unlocks every character, including maxed ones, can be drawn.
	/// </summary>
	private CharacterManager.CharacterInfo _pickChar(bool includeMaxChar)
	{
		CharacterManager cm = Helper.GetCharacterManager();
		if (cm != null)
		{
			List<CharacterManager.CharacterInfo> allList = cm.GetCharacterList();
			if (allList != null)
			{
				// first check for forced tutorial spawn char logic
				TutorialManager tutMgr = TutorialManager.Instance();
				// While the MAKE_A_MINION tutorial is unfinished, the spin returns the character
				// with id 106 and marks the tutorial finished. It therefore happens once, and only
				// if that id exists.
				if ((tutMgr != null) && (!tutMgr.IsTutorialFinished(TutorialManager.eEventSequence.MAKE_A_MINION)))
				{
					CharacterManager.CharacterInfo retCharInfo = cm.GetCharacterInfo(106);
					if (retCharInfo != null)
					{
						tutMgr.SetTutorialFinished(TutorialManager.eEventSequence.MAKE_A_MINION, true);
						return retCharInfo;
					}
				}
				List<CharacterManager.CharacterInfo> pickList = new List<CharacterManager.CharacterInfo>();

				// check how many new minions have been unlocked so far
				int unlockCount = PlayerPrefs.GetInt("GachaNewMinionCnt", 0);

				foreach (CharacterManager.CharacterInfo c in allList)
				{
					// Until three characters have been unlocked here, only locked characters are
					// candidates. If every character is already unlocked, the pool is empty and
					// the method returns null.
					if (unlockCount < 3)
					{
						if (!c.m_isUnlocked)
						{
							pickList.Add(c);
						}
					}
					else
					{
						if (includeMaxChar)
						{
							pickList.Add(c);
						}
						else
						{
							if (c.IsUpgradeable())
							{
								pickList.Add(c);
							}
						}
					}

				}

				if (pickList.Count > 0)
				{
					// Category is compared with RarityLevel_. The defaults split a roll r in [0,1]
					// as follows: r ≤ 0.05 gives 3, 0.05 < r ≤ 0.40 gives 2, and 0.40 < r ≤ 1.00
					// gives 1. For example, r = 0.3 gives category 2.
					int category = 0;
					float commonChance = 0.05f;
					float commonUpgradeChance = 0.35f;
					float commonSkinChance = 0.6f;
					string gachaOnline = Yodo1SDK.OnlineValue("GachaCharacter");
					// The online value is a comma list in the order skin chance, upgrade chance,
					// common chance. Those map to categories 1, 2 and 3. If parsing stops partway,
					// the chances already parsed keep their new values and the rest keep the
					// defaults.
					if (!string.IsNullOrEmpty(gachaOnline))
					{
						try
						{
							string[] ratios = gachaOnline.Split(',');
							commonSkinChance = float.Parse(ratios[0], CultureInfo.InvariantCulture);
							commonUpgradeChance = float.Parse(ratios[1], CultureInfo.InvariantCulture);
							commonChance = float.Parse(ratios[2], CultureInfo.InvariantCulture);
						}
						catch (Exception) { }
					}

					// If the three chances sum to less than the roll, no range matches and
					// category stays 0.
					float ratio = UnityEngine.Random.Range(0f, 1f);
					if (ratio <= commonChance)
					{
						category = 3;
					}
					if (commonChance < ratio && ratio <= commonChance + commonUpgradeChance)
					{
						category = 2;
					}
					if (commonChance + commonUpgradeChance < ratio && ratio <= commonChance + commonUpgradeChance + commonSkinChance)
					{
						category = 1;
					}

					List<CharacterManager.CharacterInfo> pickListCategory = new List<CharacterManager.CharacterInfo>();
					pickListCategory.Clear();
					foreach (CharacterManager.CharacterInfo charInfo in pickList)
					{
						if (category == charInfo.RarityLevel_)
						{
							pickListCategory.Add(charInfo);
						}
					}

					// When no candidate has the rolled rarity, the pick falls back to a uniform
					// draw from the whole pool. Every non-empty pool therefore yields a character.
					if (pickListCategory.Count > 0)
					{
						int index = UnityEngine.Random.Range(0, pickListCategory.Count);
						return pickListCategory[index];
					}
					else
					{
						int index = UnityEngine.Random.Range(0, pickList.Count);
						return pickList[index];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Shows the cheat coin and key buttons only when Yodo1SDK.IsDebuger reports true, and hides
	/// them otherwise.
	/// </summary>
	void CheckDebugButtons()
	{
		bool bDebuger = Yodo1SDK.IsDebuger();

		if (m_btnCheatAddCoin != null) { m_btnCheatAddCoin.gameObject.SetActive(bDebuger); }
		if (m_btnCheatAddKey != null) { m_btnCheatAddKey.gameObject.SetActive(bDebuger); }

		return;
	}

	/// <summary>
	/// During the free-gift tutorial step, before the random-character lesson, the back button is
	/// hidden so the player cannot leave the screen.
	/// </summary>
	void CheckTutroial()
	{
		if (TutorialManager.IsGetFreeGift && !TutorialManager.IsTeachRandomCharacter)
		{
			m_btnBack.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The returned SpinResult is always a freshly cleared object. The real outcome is written into
	/// the inherited _curSpinResult. Locked characters are unlocked, upgradeable ones upgraded, and
	/// maxed ones reported as LevelMax. Each success starts the machine animation with the matching
	/// popup type.
	/// </summary>
	protected override SpinResult OnSpin()
	{
		SpinResult result = new SpinResult();

		result.ClearResult();

		CharacterManager cm = Helper.GetCharacterManager();
		if (cm != null)
		{
			List<CharacterManager.CharacterInfo> allList = cm.GetCharacterList();
			if (allList != null)
			{
				_curSpinResult.ClearResult();

				CharacterManager.CharacterInfo charInfo = _pickChar(true);
				if (charInfo != null)
				{
					SingletonBehaviour<GameController>.Instance().GachaCharIndex = charInfo.m_index;

					// GameController's gachaCharResult is set before each branch. StopUpgradeSpin
					// later reads it to choose between the skin and score reveals.
					SingletonBehaviour<GameController>.Instance().gachaCharResult = GachaResultType.Unlock;
					if (!charInfo.m_isUnlocked)
					{
						// Only a successful cm.Unlock fills the result, starts the animation and
						// counts toward GachaNewMinionCnt. A failed unlock leaves m_succeed false.
						if (cm.Unlock(charInfo.m_index))
						{
							_curSpinResult.m_succeed = true;
							_curSpinResult.resTy = EResultType.RES_GET;
							_curSpinResult.itTy = EItemType.ITEM_CHA;
							_curSpinResult._ItemID = charInfo.m_index;
							_curSpinResult.m_itemImage = Resources.Load(charInfo.m_uiTexture, typeof(Sprite)) as Sprite;
							_curSpinResult.m_itemName = charInfo.GetCharName();

							BeginGachaAnimation(charInfo, PopupTypeGacha.NEW_CHARACTER);

							//record new minions unlocked
							int unlockCount = PlayerPrefs.GetInt("GachaNewMinionCnt", 0);
							unlockCount++;
							PlayerPrefs.SetInt("GachaNewMinionCnt", unlockCount);

						}
					}
					else
					{
						if (charInfo.IsUpgradeable())
						{
							SingletonBehaviour<GameController>.Instance().GachaCharIndex = charInfo.m_index;

							SingletonBehaviour<GameController>.Instance().gachaCharResult = GachaResultType.Upgrade;
							CharacterManager.UpgradeResult uResult = charInfo.Upgrade();
							// An upgrade produces a result only when it succeeds with a non-zero
							// category. Otherwise no animation starts and m_succeed stays false.
							if (uResult._isSucceed && uResult._uc != 0)
							{
								_curSpinResult.m_succeed = true;
								_curSpinResult.resTy = EResultType.RES_UPGRADE;
								_curSpinResult.itTy = EItemType.ITEM_CHA;
								_curSpinResult._ItemID = charInfo.m_index;
								_curSpinResult._chaUpgradeRes = uResult;
								_curSpinResult.m_title = TextHelper.Text("TitleLevelChar");
								_curSpinResult.m_itemImage = Resources.Load(charInfo.m_uiTexture, typeof(Sprite)) as Sprite;
								_curSpinResult.m_itemName = charInfo.m_name;
								if (uResult._uc == CharacterManager.eUpgradeCategory.UPGRADE_SKIN)
								{
									// A skin upgrade is recorded as Unlock, so StopUpgradeSpin
									// ends the text animation with the new-skin reveal rather than
									// the score bonus.
									SingletonBehaviour<GameController>.Instance().gachaCharResult = GachaResultType.Unlock;

									StatisticsAnalytics.CustomEvent(charInfo.m_index + "_" + charInfo.GetCharEnName(false));
								}

								BeginGachaAnimation(charInfo, PopupTypeGacha.UPGRADE_LEVEL);
							}
						}
						else
						{
							SingletonBehaviour<GameController>.Instance().gachaCharResult = GachaResultType.LevelMax;
							_curSpinResult.m_succeed = true;
							_curSpinResult.resTy = EResultType.RES_GET;
							_curSpinResult.itTy = EItemType.ITEM_CHA;
							_curSpinResult._ItemID = charInfo.m_index;
							_curSpinResult.m_title = TextHelper.Text("TitleMaxChar");
							_curSpinResult.m_itemImage = Resources.Load(charInfo.m_uiTexture, typeof(Sprite)) as Sprite;
							_curSpinResult.m_itemName = charInfo.GetCharName();

							BeginGachaAnimation(charInfo, PopupTypeGacha.MAX_LEVEL);
						}
					}

				}
				else
				{
					Debug.LogError("------------------->  SpinFail");
				}


				// The gacha player event is sent once per successful spin, with paramN 1. It is
				// not sent for failed unlocks or upgrades.
				if (_curSpinResult.m_succeed)
				{
					PlayerEventParam pep;
					pep = new PlayerEventParam();
					pep.pe = RoDPlayerEvent.PE_GACHACHA;
					pep.paramN = 1;
					Singleton<PlayerEventMgr>.Instance().SendEvent(pep);
				}
			}
		}

		StatisticsAnalytics.CustomEvent("UIGachaCha_Spin");

		// The spin button is hidden after every spin attempt, whatever the outcome.
		if (m_btnSpin)
		{
			m_btnSpin.gameObject.SetActive(false);
		}

		return result;
	}

	/// <summary>
	/// A failed spin goes straight to the prize screen.
	/// </summary>
	protected override void OnSpinFailed()
	{
		ShowPrize();
	}

	/// <summary>
	/// Coins are the currency for this gacha. The base class spends them through OnSpendCurrency by
	/// adding a negative amount.
	/// </summary>
	protected override int OnGetCurrency()
	{
		return Helper.GetCoin();
	}

	protected override void OnSpendCurrency(int count)
	{
		Helper.AddCoin(-count);
	}

	/// <summary>
	/// Only upgrade results open the character info screen, which receives the upgrade details from
	/// the spin.
	/// </summary>
	protected override void OnBtnAwesomeDown()
	{
		if (_curSpinResult.resTy == EResultType.RES_UPGRADE)
		{
			GameObject go = SingletonBehaviour<UIManager>.Instance().LoadUI("UICharacterInfo");
			if (go != null)
			{
				UICharactersInfo iCharInfo = go.GetComponent<UICharactersInfo>();
				if (iCharInfo)
				{
					iCharInfo.SetChaUpgradeInfo(_curSpinResult._chaUpgradeRes);
				}
			}
		}
	}

	/// <summary>
	/// Builds a display-only copy of a character prefab under a popup's Picture node. Every
	/// MonoBehaviour except SkeletonAnimation is stripped, so only the Spine animation keeps
	/// running. newSkinIndex is applied through TransformSkins before that component is removed.
	/// </summary>
	private void createCharAnimationOnParent(string prefabPath, Transform tParent, int newSkinIndex)
	{
		if (goCharAnimation_ != null)
		{
			Destroy(goCharAnimation_);
		}

		{
			GameObject goCharAnimation = Instantiate(Resources.Load<GameObject>(prefabPath));
			if (goCharAnimation != null)
			{
				// The scale is computed before SetParent, which keeps world scale and would change
				// localScale. Reassigning it afterwards makes the preview 70 times the prefab's
				// own scale inside the popup.
				Vector3 scale = goCharAnimation.transform.localScale * 70;
				goCharAnimation.transform.SetParent(tParent);
				goCharAnimation.transform.localScale = scale;
				goCharAnimation.transform.position = Vector3.zero;
				goCharAnimation.transform.localPosition = Vector3.zero;

				CharacterBase charBase = goCharAnimation.GetComponent<CharacterBase>();
				charBase.SetAnimation("run", true);

				// Physics bodies and colliders are removed so the preview does not fall or
				// collide. An extra AudioListener is removed because Unity expects only one active
				// listener.
				Rigidbody2D rb2D = goCharAnimation.GetComponent<Rigidbody2D>();
				if (rb2D)
				{
					Destroy(rb2D);
				}

				Collider2D col2D = goCharAnimation.GetComponent<Collider2D>();
				if (col2D)
				{
					Destroy(col2D);
				}

				AudioListener al = goCharAnimation.GetComponent<AudioListener>();
				if (al)
				{
					Destroy(al);
				}

				MeshRenderer mr = goCharAnimation.GetComponent<MeshRenderer>();
				if (mr != null)
				{
					// The preview is drawn on the PopUpUI sorting layer at order 10 so it appears
					// with the popup.
					mr.sortingLayerName = "PopUpUI";
					mr.sortingOrder = 10;
				}
				MonoBehaviour[] behaviourList = goCharAnimation.GetComponents<MonoBehaviour>();
				foreach(MonoBehaviour mb in behaviourList)
				{
					if (mb as SkeletonAnimation)
					{
						continue;
					}
					// TransformSkins applies the requested skin and switches the Spine state to
					// the run_special loop. It is then destroyed like the other behaviours. Unity
					// defers Destroy to the end of the frame, so the lookup of SkeletonAnimation
					// here still works.
					if (mb as TransformSkins)
					{
						TransformSkins ts = mb as TransformSkins;
						ts.ReplaceSkin(newSkinIndex);

						SkeletonAnimation resetPose = ts.GetComponent<SkeletonAnimation>();
						if (resetPose != null)
						{
							resetPose.state.SetAnimation(0, "run_special", true);
						}
					}
					Destroy(mb);
				}

				goCharAnimation_ = goCharAnimation;
			}
		}
	}

	/// <summary>
	/// Fills and shows the new-character popup from charInfo and _curSpinResult. It sets title text
	/// and colour by rarity (1 common, 2 rare, anything else epic), the name in both text lines, a
	/// skin-0 preview, skill details, stars, light sprite and a camera shake for rarity 2 and 3.
	/// </summary>
	private void ShowPopupNewChar(CharacterManager.CharacterInfo charInfo)
	{
		if (charInfo == null)
		{
			return;
		}

		if (PopupMaxChar != null)
		{
			PopupMaxChar.gameObject.SetActive(false);
		}
		if (PopupUpgradeChar != null)
		{
			PopupUpgradeChar.gameObject.SetActive(false);
		}

		if (PopupNewChar != null)
		{
			m_popupMainTitleText = PopupNewChar.FindChild("Title").GetComponent<Text>();
			Color textColor = new Color();
			if (m_popupMainTitleText != null)
			{
				if (charInfo.RarityLevel_ == 1)
				{
					m_popupMainTitleText.text = TextHelper.Text("TitleNewCharCommon");
					ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexCommon, out textColor);
				}
				else if (charInfo.RarityLevel_ == 2)
				{
					m_popupMainTitleText.text = TextHelper.Text("TitleNewCharRare");
					ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexRare, out textColor);
				}
				else
				{
					m_popupMainTitleText.text = TextHelper.Text("TitleNewCharEpic");
					ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexLegend, out textColor);
				}
				m_popupMainTitleText.color = textColor;
			}

			m_popupTitleText = PopupNewChar.FindChild("Text1").GetComponent<Text>();
			if (m_popupTitleText != null)
			{
				m_popupTitleText.text = _curSpinResult.m_itemName;
				m_popupTitleText.color = textColor;
			}

			m_popupSubtitleText = PopupNewChar.FindChild("Text2").GetComponent<Text>();
			if (m_popupSubtitleText != null)
			{
				m_popupSubtitleText.text = _curSpinResult.m_itemName;
			}

			Transform tPicture = PopupNewChar.FindChild("Picture");
			if (tPicture != null)
			{
				string prefabPath = "Characters/" + charInfo.m_prefabName;
				createCharAnimationOnParent(prefabPath,tPicture,0);
			}


			Transform tSkillName = PopupNewChar.FindChild("Skills/TextSkillName");
			Transform tSkillDesc = PopupNewChar.FindChild("Skills/TextSkillDesc");
			Transform tScoreBonus = PopupNewChar.FindChild("ScoreBonus/ScoreBonus");
			if (tSkillName != null && tSkillDesc != null)
			{
				// skill and score bonus are only filled in for a newly obtained character
				if (_curSpinResult.resTy == EResultType.RES_GET)
				{
					Color skillColor = new Color();
					// Common characters get grey skill text; all other rarities get a light blue.
					if (charInfo.RarityLevel_ == 1)
					{
						skillColor = Color.grey;
					}
					else
					{

						ColorUtility.TryParseHtmlString("#B5E7FFFF", out skillColor);
					}
					Text skillNameText = tSkillName.GetComponent<Text>();
					if (skillNameText != null && _curSpinResult.itTy == EItemType.ITEM_CHA)
					{
                        skillNameText.text = charInfo._skillName;
						skillNameText.color = skillColor;
					}
					Text skillDescText = tSkillDesc.GetComponent<Text>();
					if (skillDescText != null && _curSpinResult.itTy == EItemType.ITEM_CHA)
					{
						skillDescText.text = charInfo._skillDesc;
						skillDescText.color = skillColor;
					}
					Text skillBonusText = tScoreBonus.GetComponent<Text>();
					if (skillBonusText != null && _curSpinResult.itTy == EItemType.ITEM_CHA)
					{
						// The bonus shows as "+N%", for example "+15%" for 15. It turns grey when
						// the bonus is 0 and pink otherwise.
						skillBonusText.text = "+" + charInfo.GetBonusNumber() + "%";
						if (charInfo.GetBonusNumber() == 0)
						{
							skillBonusText.color = Color.grey;
						}
						else
						{
							skillBonusText.color = new Color(1, 0.2627451f, 0.73333335f);
						}

					}
				}

				{
					Transform tSkillLevel = PopupNewChar.transform.FindChild("Skills/TextSkillLevel");
					if (tSkillLevel != null)
					{
						if (_curSpinResult.resTy == EResultType.RES_GET)
						{
							Text skillLevelText = tSkillLevel.GetComponent<Text>();
							if (skillLevelText != null && _curSpinResult.itTy == EItemType.ITEM_CHA)
							{
								skillLevelText.text = Singleton<CharacterManager>.Instance().GetSkillLevel(_curSpinResult._ItemID).ToString();
							}
						}
					}
				}
			}

			PopupNewChar.gameObject.SetActive(true);

			StatisticsAnalytics.CustomEvent(charInfo.m_index + "_" + charInfo.GetCharEnName(false));

			Transform rarityStars = PopupNewChar.FindChild("RarityStars");
			if (rarityStars != null)
			{
				Transform starL = rarityStars.FindChild("starL");
				Transform starM = rarityStars.FindChild("starM");
				Transform starR = rarityStars.FindChild("starR");
				Transform lightEffect = PopupNewChar.FindChild("light");
				{
					// Star layout by rarity: 0 shows none, 1 the middle star, 2 middle and left, 3
					// all three. Rarity 2 shakes the camera with the die shake and rarity 3 with
					// the wall-hit shake.
					if (charInfo.RarityLevel_ == 0)
					{
						if (starM != null)
						{
							starM.gameObject.SetActive(false);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(false);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = CommonLight;
							}
						}
					}

					if (charInfo.RarityLevel_ == 1)
					{
						// common
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(false);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = CommonLight;
							}
						}
					}

					if (charInfo.RarityLevel_ == 2)
					{
						// rare
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(true);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = RareLight;
							}
						}
						CameraFollow.Shake(CameraFollow.eShakeType.SHAKE_TYPE_DIE);
					}

					if (charInfo.RarityLevel_ == 3)
					{
						// legend
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(true);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(true);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = LegendLight;
							}
						}
						CameraFollow.Shake(CameraFollow.eShakeType.SHAKE_TYPE_HIT_THE_WALL);
					}
				}
			}

		}
	}

	/// <summary>
	/// Shows the upgrade popup and starts the alternating result text. It plays a ticking sound,
	/// colours the texts by rarity, clears the result line and builds a skin-0 preview. The light
	/// is hidden and the stars are set without a camera shake. StopUpgradeSpin later fills the
	/// result and may swap the preview skin.
	/// </summary>
	private void ShowPopupUpgradeChar(CharacterManager.CharacterInfo charInfo)
	{
		if (m_soundUpgradeTicking != null)
		{
			AudioManager.Instance().Play(m_soundUpgradeTicking, transform);
		}

		Color textColor = new Color();

		if (charInfo.RarityLevel_ == 1)
		{
			ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexCommon, out textColor);
		}
		else if (charInfo.RarityLevel_ == 2)
		{
			ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexRare, out textColor);
		}
		else
		{
			ColorUtility.TryParseHtmlString(CharacterManager.RarityColorHexLegend, out textColor);
		}

		if (PopupMaxChar != null)
		{
			PopupMaxChar.gameObject.SetActive(false);
		}
		if (PopupNewChar != null)
		{
			PopupNewChar.gameObject.SetActive(false);
		}

		if (PopupUpgradeChar != null)
		{
			m_popupMainTitleText = PopupUpgradeChar.FindChild("Title").GetComponent<Text>();
			if (m_popupMainTitleText != null)
			{
				m_popupMainTitleText.color = textColor;
			}

			m_popupTitleText = PopupUpgradeChar.FindChild("Text1").GetComponent<Text>();
			if (m_popupTitleText != null)
			{
				m_popupTitleText.text = _curSpinResult.m_itemName;
				m_popupTitleText.color = textColor;
			}
			
			m_popupSubtitleText = PopupUpgradeChar.FindChild("Text2").GetComponent<Text>();
			// The result line stays empty until StopUpgradeSpin writes the final skin name or
			// bonus into it.
			Text textUpgradeResult = PopupUpgradeChar.FindChild("TextUpgradeResult").GetComponent<Text>();
			if(textUpgradeResult)
			{
				textUpgradeResult.text = string.Empty;
			}


			Transform tPicture = PopupUpgradeChar.FindChild("Picture");
			if (tPicture != null)
			{
				if (_curSpinResult != null)
				{
					
					{
						string prefabPath = "Characters/" + charInfo.m_prefabName;
						createCharAnimationOnParent(prefabPath,tPicture,0);
					}
				}
			}

			PopupUpgradeChar.gameObject.SetActive(true);

			// The popup must be active and m_popupSubtitleText assigned before this call, because
			// Update writes into that text from the next tick on.
			StartUpgradeSpin();

			Transform rarityStars = PopupUpgradeChar.FindChild("RarityStars");
			if (rarityStars != null)
			{
				Transform starL = rarityStars.FindChild("starL");
				Transform starM = rarityStars.FindChild("starM");
				Transform starR = rarityStars.FindChild("starR");
				Transform lightEffect = PopupUpgradeChar.FindChild("light");
				{
					{
						if (lightEffect != null) { lightEffect.gameObject.SetActive(false); }
						if (charInfo.RarityLevel_ == 0)
						{
							if (starM != null)
							{
								starM.gameObject.SetActive(false);
							}
							if (starL != null)
							{
								starL.gameObject.SetActive(false);
							}
							if (starR != null)
							{
								starR.gameObject.SetActive(false);
							}
						}

						if (charInfo.RarityLevel_ == 1)
						{
							if (starM != null)
							{
								starM.gameObject.SetActive(true);
							}
							if (starL != null)
							{
								starL.gameObject.SetActive(false);
							}
							if (starR != null)
							{
								starR.gameObject.SetActive(false);
							}
						}

						if (charInfo.RarityLevel_ == 2)
						{
							if (starM != null)
							{
								starM.gameObject.SetActive(true);
							}
							if (starL != null)
							{
								starL.gameObject.SetActive(true);
							}
							if (starR != null)
							{
								starR.gameObject.SetActive(false);
							}
						}

						if (charInfo.RarityLevel_ == 3)
						{
							if (starM != null)
							{
								starM.gameObject.SetActive(true);
							}
							if (starL != null)
							{
								starL.gameObject.SetActive(true);
							}
							if (starR != null)
							{
								starR.gameObject.SetActive(true);
							}
						}
					}
				}
			}

		}
	}

	/// <summary>
	/// Starts the timed reveal. It records the character and popup type, hides all popups, stops
	/// effects, runs the handle animation and stops the ambient particles. The scientist plays its
	/// open animation, and GachaDown is scheduled after m_timeHandle seconds.
	/// </summary>
	private void BeginGachaAnimation(CharacterManager.CharacterInfo charInfo, PopupTypeGacha popupType)
	{
		m_characterInfo = charInfo;
		m_popupType = popupType;

		if (null != PopupNewChar)
		{
			PopupNewChar.gameObject.SetActive(false);
		}
		if (null != PopupUpgradeChar)
		{
			PopupUpgradeChar.gameObject.SetActive(false);
		}
		if (null != PopupMaxChar)
		{
			PopupMaxChar.gameObject.SetActive(false);
		}

		StopAllVFX();

		if (m_handler)
		{
			m_handler.enabled = true;
			m_handler.Play(0);
		}
		if (m_gachaThings)
		{
			m_gachaThings.Stop();
		}
		if (m_gachaAnimator)
		{
			m_gachaAnimator.enabled = false;
		}

		if (m_scientist)
		{
			// The scientist is mirrored here by negating its x scale. ShowGachaResoult negates it
			// again, so the two flips must stay paired or the scientist ends up facing the wrong
			// way.
			Vector2 flipScale = m_scientist.transform.localScale;
			flipScale.x *= -1;
			m_scientist.transform.localScale = flipScale;

			m_scientist.state.SetAnimation(0, ANI_NAME_OPEN, false);
		}

		if (m_scientistSoundPlayer)
		{
			m_scientistSoundPlayer.Stop();
		}

		// Invoke finds the method by its string name, so renaming GachaDown would silently stop
		// the sequence.
		Invoke("GachaDown", m_timeHandle);

		AudioManager.Instance().Play(m_soundMachineDown, transform);
	}

	/// <summary>
	/// Second step of the reveal. It turns on and plays the machine animator, loops the scientist
	/// idle, and schedules ShowGachaResoult after m_timeMachineDown seconds, also by string name.
	/// </summary>
	void GachaDown()
	{
		if (m_gachaAnimator)
		{
			m_gachaAnimator.enabled = true;
			m_gachaAnimator.Play(0);
		}

		if (m_scientist)
		{
			m_scientist.state.SetAnimation(0, ANI_NAME_IDLE, true);
		}

		Invoke("ShowGachaResoult", m_timeMachineDown);
	}

	void StopAllVFX()
	{
		if (null != VFXCommon)
		{
			VFXCommon.Stop();
		}
		if (null != VFXRare)
		{
			VFXRare.Stop();
		}
		if (null != VFXLegend)
		{
			VFXLegend.Stop();
		}
		if (null != VFXUpgradeScoreBonus)
		{
			VFXUpgradeScoreBonus.Stop();
		}
		if (null != VFXChangeSkin)
		{
			VFXChangeSkin.Stop();
		}
	}

	/// <summary>
	/// Plays the one rarity effect matching levels 1 to 3. Rarity 0 plays none.
	/// </summary>
	void PlayRarityVFX(CharacterManager.CharacterInfo charInfo)
	{
		if (charInfo.RarityLevel_ == 1 && null != VFXCommon)
		{
			VFXCommon.Play();
		}
		if (charInfo.RarityLevel_ == 2 && null != VFXRare)
		{
			VFXRare.Play();
		}
		if (charInfo.RarityLevel_ == 3 && null != VFXLegend)
		{
			VFXLegend.Play();
		}
	}

	/// <summary>
	/// Final step of the reveal. It un-mirrors the scientist, opens the popup for the stored type
	/// and plays the popup sound. Upgrades skip the rarity effect here because StopUpgradeSpin
	/// plays its own effect when the text animation ends.
	/// </summary>
	void ShowGachaResoult()
	{
		if (m_scientist)
		{
			Vector2 flipScale = m_scientist.transform.localScale;
			flipScale.x *= -1;
			m_scientist.transform.localScale = flipScale;
		}

		switch (m_popupType)
		{
			case PopupTypeGacha.MAX_LEVEL:
				{
					ShowPopupMaxChar(m_characterInfo);
					PlayRarityVFX(m_characterInfo);
					break;
				}
			case PopupTypeGacha.NEW_CHARACTER:
				{
					ShowPopupNewChar(m_characterInfo);
					PlayRarityVFX(m_characterInfo);
					break;
				}
			case PopupTypeGacha.UPGRADE_LEVEL:
				{
					ShowPopupUpgradeChar(m_characterInfo);
					break;
				}
			default:
				break;
		}

		// Sound by rarity: 1 common, 2 rare, and any other level, including 0, the epic sound.
		if (m_characterInfo.RarityLevel_ == 1)
		{
			AudioManager.Instance().Play(m_soundCharacterPopupCommon, transform);
		}
		else if (m_characterInfo.RarityLevel_ == 2)
		{
			AudioManager.Instance().Play(m_soundCharacterPopupRare, transform);
		}
		else
		{
			AudioManager.Instance().Play(m_soundCharacterPopupEpic, transform);
		}
	}

	/// <summary>
	/// Character shown in the max-level popup, kept for the prize screen. ShowPrize reads it and
	/// clears it, so the name is passed at most once.
	/// </summary>
	CharacterManager.CharacterInfo prizeCharacter;
	/// <summary>
	/// Shows the max-level popup. The prize button is visible and the play and spin buttons are
	/// hidden, so the player's next step is the prize screen. It also sets the character name, a
	/// skin-0 preview, and stars and light by rarity as in the new-character popup, without a
	/// camera shake.
	/// </summary>
	private void ShowPopupMaxChar(CharacterManager.CharacterInfo charInfo)
	{
		prizeCharacter = charInfo;
		if (PopupNewChar != null)
		{
			PopupNewChar.gameObject.SetActive(false);
		}
		if (PopupUpgradeChar != null)
		{
			PopupUpgradeChar.gameObject.SetActive(false);
		}

		Transform tButtonPrize = PopupMaxChar.FindChild("ButtonPrize");
		if (tButtonPrize != null)
		{
			tButtonPrize.gameObject.SetActive(true);
		}

		Transform tButtonPlay = PopupMaxChar.FindChild("PlayButton");
		if (tButtonPlay != null)
		{
			tButtonPlay.gameObject.SetActive(false);
		}

		Transform tButtonSpin = PopupMaxChar.FindChild("ButtonSpin");
		if (tButtonSpin != null)
		{
			tButtonSpin.gameObject.SetActive(false);
		}

		if (PopupMaxChar != null)
		{
			Transform tTitle = PopupMaxChar.FindChild("Text1");
			if (tTitle != null)
			{
				Text textLines = tTitle.GetComponent<Text>();
				if (textLines != null)
				{
					textLines.text = charInfo.m_name;
				}
			}

			Transform tPicture = PopupMaxChar.FindChild("Picture");
			if (tPicture != null)
			{
				string prefabPath = "Characters/" + charInfo.m_prefabName;
				createCharAnimationOnParent(prefabPath,tPicture,0);
			}

			PopupMaxChar.gameObject.SetActive(true);

			Transform rarityStars = PopupMaxChar.FindChild("RarityStars");
			if (rarityStars != null)
			{
				Transform starL = rarityStars.FindChild("starL");
				Transform starM = rarityStars.FindChild("starM");
				Transform starR = rarityStars.FindChild("starR");
				Transform lightEffect = PopupMaxChar.FindChild("light");
				{
					if (charInfo.RarityLevel_ == 0)
					{
						if (starM != null)
						{
							starM.gameObject.SetActive(false);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(false);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = CommonLight;
							}
						}
					}

					if (charInfo.RarityLevel_ == 1)
					{
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(false);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = CommonLight;
							}
						}
					}

					if (charInfo.RarityLevel_ == 2)
					{
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(true);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(false);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = RareLight;
							}
						}
					}

					if (charInfo.RarityLevel_ == 3)
					{
						if (starM != null)
						{
							starM.gameObject.SetActive(true);
						}
						if (starL != null)
						{
							starL.gameObject.SetActive(true);
						}
						if (starR != null)
						{
							starR.gameObject.SetActive(true);
						}
						if (lightEffect != null)
						{
							Image lightSprite = lightEffect.GetComponent<Image>();
							if (lightSprite != null)
							{
								lightSprite.overrideSprite = LegendLight;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the new and upgrade popups and shows the refund popup. ClaimRefund only hides the
	/// refund popup again.
	/// </summary>
	public void ShowPopupRefund()
	{
		if (PopupNewChar != null)
		{
			PopupNewChar.gameObject.SetActive(false);
		}
		if (PopupUpgradeChar != null)
		{
			PopupUpgradeChar.gameObject.SetActive(false);
		}
		if (PopupRefund != null)
		{
			PopupRefund.gameObject.SetActive(true);
		}
	}

	public void ClaimRefund()
	{
		if (PopupRefund != null)
		{
			PopupRefund.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reactivates the main room, scrolls its character list in and moves it to the spun
	/// character's id, then destroys this screen.
	/// </summary>
	public void OnUIGachaAtMainRoom()
	{
		if (_curSpinResult != null)
		{
			MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
			if (mainRoom != null)
			{
				mainRoom.gameObject.SetActive(true);
				mainRoom.m_charsScroll.ScrollMoveIn();
				mainRoom.m_charsScroll.SetToTube(_curSpinResult._ItemID);
			}
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Outside game over this simply returns to the main room. After game over it saves everything,
	/// selects the spun character, and flags it as new for RES_GET results, which includes
	/// max-level results. It then resets the camera, restarts play and removes both this screen and
	/// UIGameOver.
	/// </summary>
	public void GoToMainRoom()
	{
		if (!isFromGameover_)
		{
			OnUIGachaAtMainRoom();
			return;
		}
		Singleton<GameManager>.Instance().SaveAll();
		if (_curSpinResult != null)
		{
			Singleton<CharacterManager>.Instance().SetSelectedCharacter(_curSpinResult._ItemID);
			SingletonBehaviour<GameController>.Instance().GachaCharIndex = _curSpinResult._ItemID;
			if (_curSpinResult.resTy == EResultType.RES_GET)
			{
				SingletonBehaviour<GameController>.Instance().IsNewGachaChar = true;
			}
		}

		CameraMove cm = GameCamera.Instance.Mover;
		if (cm != null)
		{
			cm.ResetMove();
			cm.MoveBack();
		}

		SingletonBehaviour<GameController>.Instance().PlayAgain();
		SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, false);
		SingletonBehaviour<UIManager>.Instance().DestroyUI("UIGameOver", false);

		StatisticsAnalytics.CustomEvent("UIGachaCha_BackMainRoom");
	}


	/// <summary>
	/// Opens the prize screen with the all-characters prize, passing the max-level character's name
	/// if one is pending. Closing the prize screen calls AfterPrize, which leads to GoToMainRoom.
	/// </summary>
	public void ShowPrize()
	{
		StopAllVFX();

		UIPrizeScreen uiPrize = SingletonBehaviour<UIManager>.Instance().LoadUI<UIPrizeScreen>("PrizeScreen");
		if (prizeCharacter != null)
		{
			uiPrize.SetCharacterName(prizeCharacter.m_name);
			prizeCharacter = null;
		}

		if (uiPrize != null)
		{
			uiPrize.SetPrize(UIPrizeScreen.PrizeType.GETALLCAHRACTERS);
			uiPrize.OnCloseScreen += AfterPrize;
		}
	}

	public void AfterPrize()
	{
		GoToMainRoom();
	}

	public void ClickBtnShareInCharacterGacha()
	{
		StatisticsAnalytics.CustomEvent("UIGachaCha_Share");
	}

	/// <summary>
	/// With fewer coins than kSpinCostCount this opens the shop at section 0 instead of spinning.
	/// Otherwise it locks the UI, clears the previous result and spins again.
	/// </summary>
	public void ClickBtnSpinAgainInCharacterGacha()
	{
		int curCoin = GetCurrency();
		if (curCoin < kSpinCostCount)
		{
			GameObject goShop = Instantiate(Resources.Load<GameObject>("UI/Shop/Shop"));
			Shop iShop = goShop.GetComponent<Shop>();
			if (iShop != null)
			{
				iShop.SetSection(0);
			}
		}
		else
		{
			LockUI();
			_curSpinResult.ClearResult();
			Spin();

			StatisticsAnalytics.CustomEvent("UIGachaCha_SpinAgain");
		}
	}

	public void ClickBtnPlayInCharacterGacha()
	{
		GoToMainRoom();
	}

	public void ClickBtnBackInCharacterGacha()
	{
		ClickBtnBack();

		StatisticsAnalytics.CustomEvent("UIGachaCha_Back");
	}

	/// <summary>
	/// Advances the upgrade text animation one tick every UPGRADE_SPIN_INTERVAL seconds. Even
	/// counts show the new-skin text and odd counts the bonus-score text. Starting from 0, ticks
	/// show bonus, skin, bonus and so on up to count 11; count 12 calls StopUpgradeSpin instead of
	/// flipping.
	/// </summary>
	public void Update()
	{
		if (m_isShowingShowUpgradeSpinAnim)
		{
			m_showUpgradeSpinTimer -= Time.deltaTime;
			if (m_showUpgradeSpinTimer <= 0)
			{
				m_showUpgradeNumSpins++;
				m_showUpgradeSpinTimer = UPGRADE_SPIN_INTERVAL;

				if (m_showUpgradeNumSpins == UPGRADE_SPIN_NUM_SPINS)
				{
					StopUpgradeSpin();
				}
				else
				{
					if (m_popupSubtitleText != null)
					{
						if (m_showUpgradeNumSpins % 2 == 0)
						{
							m_popupSubtitleText.text = TextHelper.Text("TXT_UPGRADE_NEW_SKIN");
						}
						else
						{
							m_popupSubtitleText.text = TextHelper.Text("TXT_UPGRADE_BONUS_SCORE");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so the counter starts at 0 or 1. That
	/// choice sets which text shows first and whether the run is 12 or 11 ticks. The popup's play
	/// and spin buttons stay hidden until the animation stops.
	/// </summary>
	public void StartUpgradeSpin()
	{
		m_isShowingShowUpgradeSpinAnim = true;
		m_showUpgradeNumSpins = UnityEngine.Random.Range(0, 2);

		UIPopupNewChar uiPcUC = PopupUpgradeChar.GetComponent<UIPopupNewChar>();
		if (uiPcUC)
		{
			if (uiPcUC.btnPlay)
			{
				uiPcUC.btnPlay.gameObject.SetActive(false);
			}
			if (uiPcUC.btnSpin)
			{
				uiPcUC.btnSpin.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ends the text animation and shows the real outcome from gachaCharResult. Unlock, which
	/// OnSpin uses for skin upgrades, shows the new-skin text, swaps the preview and prints the
	/// character name. Any other value plays the score effect and prints the bonus with its
	/// increase; for example, bonus 15 and previous 10 print "15% (+5%)". The buttons then
	/// reappear.
	/// </summary>
	public void StopUpgradeSpin()
	{
		m_isShowingShowUpgradeSpinAnim = false;
		Text textUpgradeResult = PopupUpgradeChar.FindChild("TextUpgradeResult").GetComponent<Text>();

		if (SingletonBehaviour<GameController>.Instance().gachaCharResult == GachaResultType.Unlock)
		{
			m_popupSubtitleText.text = TextHelper.Text("TXT_UPGRADE_NEW_SKIN");
			ShowNewSkin();
			if (m_soundUpgradeSkin != null)
			{
				AudioManager.Instance().Play(m_soundUpgradeSkin, transform);
			}
			textUpgradeResult.text = "<color=#B5E7FFFF>" + m_characterInfo.GetCharName() + "</color>";
		}
		else
		{
			if (VFXUpgradeScoreBonus)
			{
				VFXUpgradeScoreBonus.Play();
			}
			if (m_soundUpgradeScore != null)
			{
				AudioManager.Instance().Play(m_soundUpgradeScore, transform);
			}
			m_popupSubtitleText.text = TextHelper.Text("TXT_UPGRADE_BONUS_SCORE");
			textUpgradeResult.text = "<color=#FF43BBFF>" + m_characterInfo.GetBonusNumber() + "%</color>" +
				" <color=#FFFFFF>(+" + (m_characterInfo.GetBonusNumber() - m_characterInfo.GetPreviousBonusNumber()) + "%)</color>";
		}
		UIPopupNewChar uiPcUC = PopupUpgradeChar.GetComponent<UIPopupNewChar>();
		if (uiPcUC)
		{
			if (uiPcUC.btnPlay)
			{
				uiPcUC.btnPlay.gameObject.SetActive(true);
			}
			if (uiPcUC.btnSpin)
			{
				uiPcUC.btnSpin.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Plays the skin-change effect and rebuilds the upgrade popup's preview with the upgraded skin
	/// index from the spin result, replacing the skin-0 preview made by ShowPopupUpgradeChar.
	/// </summary>
	private void ShowNewSkin()
	{
		if (VFXChangeSkin)
		{
			VFXChangeSkin.Play();
		}
		Transform tPicture = PopupUpgradeChar.FindChild("Picture");
		if (tPicture != null)
		{
			if (_curSpinResult != null)
			{
				string prefabPath = "Characters/" + m_characterInfo.m_prefabName;
				createCharAnimationOnParent(prefabPath,tPicture,_curSpinResult._chaUpgradeRes._upgradedSkinIndex);
			}
		}

	}

}
