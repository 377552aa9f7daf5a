/*
 * Shows one character in a capsule that is either an entry in a CharsScroll list or the stage
 * tube. The capsule art reflects the character's state: locked, unlocked, on cooldown or at max
 * level. The character prefab is loaded elsewhere and handed in through SetResObj or SetResReq.
 * Update polls for it, then instantiates it and strips its physics, particles and extra scripts.
 * Update also watches the cooldown flag and runs the per-frame capsule scaling and the locked-skin
 * pulse. Stage and Unstage grow or shrink a list tube and hide or restore its renderers, working
 * with a CharStage.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class UICharTube : MonoBehaviour {
	public const string CHAR_TUBE_SRC_PATH = "SceneObjects/CharCylinder";

	/// <summary>
	/// Lets one character's sprite in the tube be shifted sideways; GetCharacterLocalPosition adds
	/// offsetX for the first entry whose characterID matches m_charid.
	/// </summary>
	[Serializable]
	private struct OffsetPosXCharacter{
		public int characterID;
		public float offsetX;
	}

	[SerializeField] private Sprite NormalCylinderCover;
	[SerializeField] private Sprite NormalFrontGlass;
	[SerializeField] private Sprite NormalBackGlass;
	[SerializeField] private Sprite HighlightCylinderCover;
	[SerializeField] private Sprite HighlightFrontGlass;
	[SerializeField] private Sprite HighlightBackGlass;

	[SerializeField] private float CapsuleScaleSpeedMultiplier = 0.4f;
	[SerializeField] public BoxCollider m_collider;
	[SerializeField] public SpriteRenderer m_skin_starBG;
    [SerializeField] public Transform m_levelNode;
	[SerializeField] public Transform m_clawNode;
	[SerializeField] public Transform m_coverNode;
	[SerializeField] public Transform m_backGlassNode;
	[SerializeField] private Button m_button;
    [SerializeField] private SpriteRenderer m_cylinderCoverRenderer;
    [SerializeField] private Text m_cooldownText;

	[SerializeField] private OffsetPosXCharacter[] m_offsetXCharacter;
	
	
	private int m_charid;
    private CharacterManager.CharacterInfo m_charInfo;
    /// <summary>
    /// Fetches the info lazily and caches it. SetCharID and ClearStage replace or drop the cache.
    /// </summary>
    public CharacterManager.CharacterInfo CharacterInfo
    {
        get
        {
            if (m_charInfo == null)
            {
                m_charInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid);
            }
            return m_charInfo;
        }
    }

    public Sprite[] StarBG;
    public SpriteRenderer starbackground;
    public ParticleSystem particle;

	private bool _flagCooldown = false;

    private Canvas m_cdTextCanvas;
    /// <summary>
    /// The Canvas is looked up once on the cooldown text and then cached. With no Canvas, the
    /// getter returns 0 and the setter does nothing.
    /// </summary>
    public int CoolDownTextSortorder
    {
        get
        {
            if (m_cdTextCanvas == null)
            {
                m_cdTextCanvas = m_cooldownText.GetComponent<Canvas>();
            }
            if (m_cdTextCanvas != null) { return m_cdTextCanvas.sortingOrder; }
            return 0;
        }
        set
        {
            if (m_cdTextCanvas == null)
            {
                m_cdTextCanvas = m_cooldownText.GetComponent<Canvas>();
            }
            if (m_cdTextCanvas != null) { m_cdTextCanvas.sortingOrder = value; }
        }
    }
    	
	private int m_indexInScroll;
	public int IndexInScroll{ 
		get{ return m_indexInScroll;} 
		set{ m_indexInScroll = value;} 
	}

	private bool m_isStageTube = false;
	/// <summary>
	/// Setting true hides the select button, but setting false does not show it again; Unstage is
	/// what re-shows it for list tubes.
	/// </summary>
	public bool IsStageTube{ 
		get{ return m_isStageTube;} 
		set { 
			m_isStageTube = value;
			if (m_isStageTube) {
				m_button.gameObject.SetActive(false);
			}
		} 
	}


	public bool IsColliderEnable{
		get{ 
			if (m_collider != null) {
				return m_collider.enabled;	
			} else {
				return false;
			}
		}
		set{
			if (m_collider != null) {
				m_collider.enabled = value;
			}		
		}
	}

	/// <summary>
	/// Only one of these is true at a time, and OnAnimScaling checks them once per frame.
	/// </summary>
	private bool
		_animScaleOn = false,
		_animScaleOff = false;

	private Vector3 m_cooldownText_pos_list = new Vector3(-0.35f,2.43f,0);
	private Vector3 m_cooldownText_pos_stage = new Vector3(-0.4f,0.9f,0);
	private float m_cooldownText_scale_stage = 2.0f;

	private float _curScale = 1.0f;

	private bool m_isVisible = true;

    /// <summary>
    /// Resets a tube for reuse; RefreshTube then redraws the capsule from the current info.
    /// </summary>
    public void Init()
    {
		IsStageTube = false;
		_flagCooldown = false;
        IsColliderEnable = true;
        if (m_cooldownText != null) { m_cooldownText.text = string.Empty; }
        RefreshTube();        
    }

    void OnEnable()
    {
        RefreshTube();
    }

	/// <summary>
	/// Subscribed to the info's OnCoolDownUpdate while the countdown shows. The remaining time is
	/// truncated to whole units before formatting.
	/// </summary>
	void OnCoolDownTextUpdate(float remainingTime) {
		m_cooldownText.text = Utility.ConvertTime((long)remainingTime);
	}

	/// <summary>
	/// Reads m_charInfo directly rather than the lazy property, so the text stays blank until the
	/// info has been fetched. The handler is removed first so repeated calls never add it twice.
	/// </summary>
	private void RefreshCDText() {
		m_cooldownText.text = string.Empty;
	
		if (m_charInfo == null) {
			return;
		}

		m_charInfo.OnCoolDownUpdate -= OnCoolDownTextUpdate;
		bool		refreshText = false;
		
		if( m_charInfo.m_isColdDown ) {		// cd check
			if( _onStage == false ) {
				refreshText = true;
				m_charInfo.OnCoolDownUpdate += OnCoolDownTextUpdate;
				OnCoolDownTextUpdate( m_charInfo.GetColdDownRemainingTime() );
			}
		}		
		// Shown only while the character is on cooldown and this tube is not staged. SetActive is
		// called only when the state actually changes.
		if( m_cooldownText.gameObject.activeSelf != refreshText ) {
			m_cooldownText.gameObject.SetActive(refreshText);
		}

		//	position
		if (m_isStageTube) {			
			m_cooldownText.transform.localPosition = m_cooldownText_pos_stage;
		} else {	
			m_cooldownText.transform.localPosition = m_cooldownText_pos_list;
		}
	}


	private CharsScroll	m_controller;

	public void SetController( CharsScroll controller )
	{
		if (m_controller != controller) {
			m_controller = controller;
		}
	}

	/// <summary>
	/// True once the character is attached, or when the id has no info at all, so the scroll is not
	/// left waiting for a character that never loads.
	/// </summary>
	public bool IsLoaded()
	{			
		return (_flagHasChar || Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid) == null);
	}

	public int GetCharID ()
	{
		return m_charid;
	}

	/// <summary>
	/// The handler is detached from the old info before switching. The "Char_" prefix is what
	/// OnTriggerEnter matches when a list tube touches the stage tube. Stage tubes are renamed
	/// "Stage_" and redrawn at once.
	/// </summary>
	public void SetCharID ( int charid )
	{
		if (m_charInfo != null) {
			m_charInfo.OnCoolDownUpdate -= OnCoolDownTextUpdate;
		}
		m_charid = charid;
        m_charInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid);
		name = "Char_" + charid;
		if (IsStageTube) {
			name = "Stage_" + charid;
			RefreshTube();
			RefreshCDText();
		}
	}



	private ResourceRequest _req;
	private UnityEngine.Object _reObj;
	private bool _flagHasChar = false;

	public GameObject charObject;
	private CharacterBase m_char;
	private SkeletonAnimation m_charAnim;

	public void SetResReq (ResourceRequest req)
	{
		_req = req;
	}

	public void SetResObj (UnityEngine.Object reObj)
	{
		_reObj = reObj;
	}

    /// <summary>
    /// Recolors and reskins the children named "BackGlass", "FrontGlass" and "cylinder_cover", then
    /// tints and pauses the Spine character. It ends with the level dots, which are refreshed even
    /// when the info is null.
    /// </summary>
    public void RefreshTube()	
	{
		if (Singleton<CharacterManager> .Instance () == null ) {
			return;
		}

		if (CharacterInfo != null) {
			SpriteRenderer[] sprites = transform.GetComponentsInChildren<SpriteRenderer>();
			if (sprites.Length > 0) {
                if (CharacterInfo.m_isUnlocked)
                {
                    foreach (SpriteRenderer rend in sprites) {
                        // Resets the tint to white but keeps each renderer's alpha. A glass at
                        // alpha 0.5 stays 0.5.
                        float alpha = rend.color.a;
						rend.color = Color.white;
						rend.color = new Color (rend.color.r, rend.color.g, rend.color.b, alpha);
					}
					// Cooldown takes precedence over max level: the glass turns opaque red and
					// keeps its current sprites.
					if (CharacterInfo.IsColdDown()) {			
						foreach (SpriteRenderer rend in sprites) {
							if (rend.gameObject.name.Equals ("BackGlass")) {
                                rend.color = Color.red;
                                rend.color = new Color(1, 0, 0, 1);
							}
							if (rend.gameObject.name.Equals ("FrontGlass")) {
								rend.color = Color.red;
								rend.color = new Color (1, 0, 0, 1);
							}
						}
					} else if (CharacterInfo.IsMaxLevel()) {
						foreach (SpriteRenderer rend in sprites) {
							if (rend.gameObject.name.Equals ("BackGlass")) {
								if (HighlightBackGlass != null) {
									rend.sprite = HighlightBackGlass;
								}
                                rend.color = Color.white;
                                rend.color = new Color(1, 1, 1, 0.5f);
                            }
							if (rend.gameObject.name.Equals ("FrontGlass")) {
								if (HighlightFrontGlass != null) {
									rend.sprite = HighlightFrontGlass;
								}
								rend.color = Color.white;
                                rend.color = new Color(1, 1, 1, 0.5f);
							}
							// The cover sprite is never swapped on the stage tube, in this branch
							// or in the others below.
							if (rend.gameObject.name.Equals ("cylinder_cover")) {
                                if (HighlightCylinderCover != null && IsStageTube == false)
                                {
									rend.sprite = HighlightCylinderCover;
								}
							}
						}
					} else {
						foreach (SpriteRenderer rend in sprites) {
							if (rend.gameObject.name.Equals ("BackGlass")) {
								if (NormalBackGlass != null) {
									rend.sprite = NormalBackGlass;	
								}
								rend.color = Color.white;
                                rend.color = new Color(1, 1, 1, 0.5f);
							}
							if (rend.gameObject.name.Equals ("FrontGlass")) {
								if (NormalFrontGlass != null) {
									rend.sprite = NormalFrontGlass;
								}
								rend.color = Color.white;
								rend.color = new Color (1, 1, 1, 0.5f);
							}
							if (rend.gameObject.name.Equals ("cylinder_cover")) {
								if (NormalCylinderCover != null && IsStageTube == false ) {
									rend.sprite = NormalCylinderCover;	
								}
							}
						}	
					}
				} else {
					// Locked characters get grey glass with its alpha kept, plus the normal
					// sprites, so a previously highlighted tube drops its highlight art.
					foreach (SpriteRenderer rend in sprites) {						
						if (rend.gameObject.name.Equals ("BackGlass")) {
							float alpha = rend.color.a;
							rend.color = Color.grey;
							rend.color = new Color (rend.color.r, rend.color.g, rend.color.b, alpha);
						}
						if (rend.gameObject.name.Equals ("FrontGlass")) {
							float alpha = rend.color.a;
							rend.color = Color.grey;
							rend.color = new Color (rend.color.r, rend.color.g, rend.color.b, alpha);
						}

						if (rend.gameObject.name.Equals ("BackGlass")) {
							if (NormalBackGlass != null) {
								rend.sprite = NormalBackGlass;
							}	
						}
						if (rend.gameObject.name.Equals ("FrontGlass")) {
							if (NormalFrontGlass != null) {
								rend.sprite = NormalFrontGlass;
							}
						}
						if (rend.gameObject.name.Equals ("cylinder_cover")) {
							if (NormalCylinderCover != null && IsStageTube == false) {
								rend.sprite = NormalCylinderCover;
							}
						}	

					}
				}
			}


			// Unlocked characters play at full color. Locked ones are darkened to 0.1 and frozen
			// by TimeScale 0. OnAnimSkin then drives a locked skin's color each frame.
			if (charObject != null && m_charAnim != null) {
                if (CharacterInfo.m_isUnlocked)
                {
					m_charAnim.skeleton.r = 1;
					m_charAnim.skeleton.g = 1;
					m_charAnim.skeleton.b = 1;
					m_charAnim.state.TimeScale = 1;
				} else {
					m_charAnim.skeleton.r = 0.1f;
					m_charAnim.skeleton.g = 0.1f;
					m_charAnim.skeleton.b = 0.1f;
					m_charAnim.state.TimeScale = 0.0f;
				}
				TransformSkins ts = charObject.GetComponent<TransformSkins>();
				if (ts != null) {
                    ts.ReplaceSkin(CharacterInfo.SelectedSkinIndex);

					// The idle loop is restarted only off stage.
					if (_onStage == false) {
						m_char.SetAnimation ("idle", true);
					}
				}
			}
		}
        RefreshLevelDots();
    }

    /// <summary>
    /// The cooldown check fires only on a transition, so the tube and text are redrawn once when a
    /// cooldown starts or ends, not every frame.
    /// </summary>
    void Update()
    {
        if (m_charInfo != null)
        {
            if (m_charInfo.IsColdDown() != _flagCooldown)
            {
                if (m_charInfo.IsColdDown())
                {
                    _flagCooldown = true;
                }
                else
                {
                    _flagCooldown = false;
                }
                RefreshTube();
                RefreshCDText();
            }
        }


		OnAnimScaling ();

		// A directly supplied object takes priority over a resource request. _flagHasChar makes
		// the attach happen once.
		if (_reObj != null || (_req != null && _req.isDone)) {
			if (_flagHasChar == false) {
				if (_reObj != null) {
					AttachChar (_reObj as GameObject);	
				} else {
					AttachChar (_req.asset as GameObject);
				}
				_flagHasChar = true;

				if (m_controller) {
					m_controller.LoadedACharacter (this);
				}

				// If the tube was staged before its character finished loading, the new renderers
				// are hidden too, matching OnScaleOnAnimDone.
				if (_onStage == true) {
					SetRenderers (false);
				}

				RefreshTube ();
			}


		}

        OnAnimSkin();

	}

	/// <summary>
	/// Turns the prefab into a display-only copy: it is scaled to 0.6 and sorted on "FGObjects"
	/// order 1. Rigidbody2D, every Collider2D, the AudioListener, every particle object and every
	/// script except SkeletonAnimation, TransformSkins and CharacterBase are destroyed. Unity
	/// defers Destroy to the end of the frame.
	/// </summary>
	private void AttachChar( GameObject charAsset )
	{
		charObject = (GameObject)Instantiate (charAsset);

		if (charObject) {
			charObject.transform.SetParent (transform);
			charObject.transform.localPosition = Vector3.zero;

			charObject.transform.localScale = Vector3.one * 0.6f;

			m_char = charObject.GetComponent<CharacterBase>();

			Rigidbody2D rb = charObject.GetComponent<Rigidbody2D>();
			if (rb) {
				Destroy (rb);
			}
			Collider2D collider = charObject.GetComponent<Collider2D>();
			if (collider) {
				Destroy(collider);
			}
			Collider2D[] colliders = charObject.GetComponentsInChildren<Collider2D>();
			if (colliders != null && colliders.Length > 0) {
				for (int i = 0, _cnt = colliders.Length; i < _cnt; i++) {
					collider = colliders[i];
					Destroy(collider);
				}
			}


			AudioListener al = charObject.GetComponent<AudioListener>();
			if (al) {
				Destroy (al);
			}

			MeshRenderer mr = charObject.GetComponent<MeshRenderer>();
			if (mr != null) {
				mr.sortingLayerName = "FGObjects";
				mr.sortingOrder = 1;
			}
			// The character's own particle systems go; the tube's stay.
			ParticleSystem[] ps = charObject.GetComponentsInChildren<ParticleSystem>();
			for(int index = 0; index < ps.Length;index++)
			{
				if(ps[index] != null)
				{
					Destroy(ps[index].gameObject);
				}
			}
			// Only scripts on the root object are filtered; child objects keep theirs.
			MonoBehaviour[] scripts = charObject.GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour script in scripts) {
				if (script as SkeletonAnimation) {
					continue;
				}
				if (script as TransformSkins) {
					continue;
				}
				if (script as CharacterBase) {
					continue;
				}

				Destroy (script);
			}

			charObject.transform.localPosition = GetCharacterLocalPosition();

			m_charAnim = charObject.GetComponent<SkeletonAnimation>();
		}

		// RefreshTube runs before the final position is set, and m_charAnim is already assigned by
		// then, so the Spine tint and skin apply at once.
		RefreshTube ();
		charObject.transform.localPosition = new Vector3 (-0.2f, 0.6f, 0f);

	}

	/// <summary>
	/// Re-parents a character object that was moved elsewhere. Its scale, sorting and position are
	/// restored the same way as in AttachChar, and its active state is set by the caller.
	/// </summary>
	public void ReAttachChar( bool active = true )
	{
        if (charObject)
        {
            charObject.transform.SetParent(transform);

            charObject.transform.localScale = Vector3.one * 0.6f;
            MeshRenderer mr = charObject.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                mr.sortingLayerName = "FGObjects";
                mr.sortingOrder = 1;
            }

            RefreshTube();
            charObject.transform.localPosition = new Vector3(-0.2f, 0.6f, 0f);
            charObject.SetActive(active);
        }
	}

	/// <summary>
	/// Example: with "CharPos" at (0, 0.5) and an entry {characterID 7, offsetX 0.1}, tube 7
	/// returns (0.1, 0.5). Without a "CharPos" child the base is (0, 0).
	/// </summary>
	public Vector2 GetCharacterLocalPosition()
	{
		Vector2 pos = Vector2.zero;
		Transform charPos = transform.FindChild ("CharPos");
		if (charPos) {
			pos = charPos.localPosition;
		}

		for (int i = 0; i < m_offsetXCharacter.Length;i++) {
			if (m_offsetXCharacter [i].characterID == m_charid) {
				pos.x += m_offsetXCharacter [i].offsetX;
				break;
			}
		}
		return pos;
	}

	/// <summary>
	/// Hides Dot1 to Dot5, then shows the first RarityLevel_ of them unless the character is on
	/// cooldown. A rarity of 3 shows Dot1 to Dot3.
	/// </summary>
	public void RefreshLevelDots ()
	{
		if (_onStage == true) {
			return;
		}
		for (int i = 0; i < 5; i++) {
			Transform dot = transform.FindChild ("Level/Dot" + (i + 1));
			if (dot != null) {
				dot.gameObject.SetActive (false);
			}
		}

		int totalDotOn = 0;
		CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance ().GetCharacterInfo (m_charid);
        if (info != null)
        {
            totalDotOn = info.RarityLevel_;
            // StarBG is indexed from rarity 1, so RarityLevel_ must be between 1 and
            // StarBG.Length.
            starbackground.sprite = StarBG[totalDotOn - 1];
        }

		for (int i = 0; i < totalDotOn; i++) {
			Transform dot = transform.FindChild ("Level/Dot" + (i + 1));
			if (dot != null) {
				dot.gameObject.SetActive (!info.m_isColdDown);

				Renderer _rend = dot.GetComponent<Renderer> ();
				if (_rend != null) {
					// Each dot is drawn one order above the star background.
					_rend.sortingOrder = m_skin_starBG.sortingOrder + 1;
				}
			}
		}
	}

	/// <summary>
	/// True between Stage and Unstage. It suppresses the cooldown text, the level dots and the idle
	/// restart.
	/// </summary>
	private bool _onStage = false;

	private void SetRenderers (bool isEnabled)
	{
		Renderer[] rends = transform.GetComponentsInChildren<Renderer> ();
		foreach (var item in rends) {
			item.enabled = isEnabled;
		}
	}

	private CharStage m_stageTube;

	/// <summary>
	/// Repeated calls while staged only replace the stored stage. The grow animation then runs in
	/// OnAnimScaling, and OnScaleOnAnimDone hides the tube and refreshes the stage.
	/// </summary>
	public void Stage ( CharStage stage )
	{
		m_stageTube = stage;
		if (_onStage == false) {
			// 캡슐 크기가 커지는 애니
			m_button.gameObject.SetActive (false);
			_onStage = true;
			_animScaleOn = true;
			_animScaleOff = false;
			OnStage ();
		}
	}

	/// <summary>
	/// Reverses Stage: the button returns and the tube shrinks back to scale 1. OffStage needs
	/// m_stageTube, which was set by the matching Stage call.
	/// </summary>
	public void Unstage ()
	{		
		if (_onStage == true) {
			m_button.gameObject.SetActive (true);
			_onStage = false;
			_animScaleOn = false;
			_animScaleOff = true;
			OffStage ();
		} 
	}

	private void OnStage ()
	{

        // With its collider off, a staged tube does not trigger the stage tube's OnTriggerEnter.
        IsColliderEnable = false;

        RefreshCDText();

        RefreshLevelDots();
	}

	private void OffStage ()
	{
        RefreshCDText();

		m_stageTube.CleanStageTube ();
		m_stageTube = null;

        IsColliderEnable = true;

		// Undoes the hiding done in OnScaleOnAnimDone or by a staged load.
		SetRenderers (true);

        RefreshLevelDots();
	}

    /// <summary>
    /// Stops cooldown callbacks and drops the cached info. The next CharacterInfo read fetches it
    /// again from m_charid.
    /// </summary>
    public void ClearStage()
    {
        if(m_charInfo != null)
        {
            m_charInfo.OnCoolDownUpdate -= OnCoolDownTextUpdate;	
            m_charInfo = null;
        }

    }

	/// <summary>
	/// The step is a per-frame distance, not scaled by time. With the default 0.4, growing from 1
	/// to 1.5 moves each axis by about 0.23 per frame (0.4 divided by √3). It reaches 1.5 on the
	/// third frame. Shrinking uses a fixed 0.4.
	/// </summary>
	private void OnAnimScaling ()
	{
		
		if (_animScaleOn) {
			Vector3 _sc = Vector3.one *1.5f;
			_sc = Vector3.MoveTowards (transform.localScale, _sc, CapsuleScaleSpeedMultiplier);
			transform.localScale = _sc;

			if (transform.localScale.x >= 1.5f) {
				_animScaleOn = false;

				OnScaleOnAnimDone ();
			}

		} else if (_animScaleOff) {								
			Vector3 _sc = Vector3.one;
			_sc = Vector3.MoveTowards (transform.localScale, _sc, 0.4f);
			transform.localScale = _sc;

			if (transform.localScale.Equals(Vector3.one)) {
				_animScaleOff = false;			
			}
		}
	}

	/// <summary>
	/// Once the capsule is full size, all of its renderers are hidden and the stage is refreshed.
	/// </summary>
	private void OnScaleOnAnimDone ()
	{
		SetRenderers (false);

		if (m_stageTube != null) {			
			m_stageTube.RefreshStageTube ();
		}
	}

	private bool 
		lockCharRand = false;

	private int 
		lockCharAnimCount = 0;

	/// <summary>
	/// Starts a fast flash on a locked character. OnAnimSkin counts two returns to the dim color
	/// and then stops.
	/// </summary>
	public void SetLockCharRand ()
	{		
		lockCharRand = true;
		_animSkinUp = true;

		lockCharAnimCount = 0;
	}

	[HideInInspector] public bool isInfrontTube;
	private bool _animSkinUp;

	/// <summary>
	/// Only locked characters, or tubes whose info is not loaded, are animated here. Being in front
	/// of the tube gives a slow pulse between dim 0.2 and full color, and takes precedence over the
	/// lock flash. Otherwise the skin is held at 0.2.
	/// </summary>
	private void OnAnimSkin ()
	{
        if (m_charInfo != null && m_charInfo.m_isUnlocked)
        {
            return;
        }

		Vector3 dimColor = new Vector3 (0.2f, 0.2f, 0.2f);
		Vector3 _sc = Vector3.zero;
		if (m_charAnim) {
			_sc = new Vector3 (m_charAnim.skeleton.r, m_charAnim.skeleton.g, m_charAnim.skeleton.b);
		}

		if (isInfrontTube) {
			if (_animSkinUp) {					
				// At step 0.04, going from dim to full covers a distance of 0.8·√3 ≈ 1.39, which
				// takes 35 frames.
				_sc = Vector3.MoveTowards (_sc, Vector3.one, 0.04f);

				if (_sc.Equals (Vector3.one)) {
					_animSkinUp = false;				
				}
			} else {
				_sc = Vector3.MoveTowards (_sc, dimColor, 0.04f);

				if (_sc.Equals (dimColor)) {
					_animSkinUp = true;
				}
			}
		} else if (lockCharRand) {
			if (_animSkinUp) {					
				_sc = Vector3.MoveTowards (_sc, Vector3.one, 0.3f);

				if (_sc.Equals (Vector3.one)) {
					_animSkinUp = false;					
				}
			} else {
				_sc = Vector3.MoveTowards (_sc, dimColor, 0.3f);

				if (_sc.Equals (dimColor)) {
					_animSkinUp = true;
					lockCharAnimCount++;
					// At step 0.3, each leg takes 5 frames. After two full cycles the flag clears,
					// and the next frame snaps the skin to dim.
					if (lockCharAnimCount >= 2) {
						lockCharRand = false;
					}
				}
			}
		} else {
			_sc = dimColor;
		}

		if (charObject != null && m_charAnim != null) {
			m_charAnim.skeleton.r = _sc.x;
			m_charAnim.skeleton.g = _sc.y;
			m_charAnim.skeleton.b = _sc.z;
		}

	}

	/// <summary>
	/// Used for an empty slot: it cannot be triggered and shows nothing, though its GameObject
	/// stays active.
	/// </summary>
	public void SetPlaceholder ()
	{
		IsColliderEnable = false;

		Renderer[] renders = this.transform.GetComponentsInChildren<Renderer> ();
		int cnt = renders.Length;
		if (cnt > 0) {			
			for (int i = 0; i < cnt; i++) {
				Renderer render = renders [i];
				if (render != null) {
					render.enabled = false;
				}
			}
		}
	}


	#region EVENT
	// EVENT 등록 및 호출 함수들
	public Action<UICharTube> onSelectTube;
	public Action<UICharTube> onClickTube;

	public void OnButtonClick ()
	{		
			if (onClickTube != null) {
				onClickTube (this);
			}
	}

	/// <summary>
	/// Only the stage tube reacts. The other object must have "Char_" in its name, as set by
	/// SetCharID, and must have a UICharTube.
	/// </summary>
	void OnTriggerEnter (Collider other)
	{
		if (IsStageTube == false) {
			return;
		}
		if (other.gameObject.name.Contains ("Char_")) {
			UICharTube tube = other.gameObject.GetComponent<UICharTube> ();		
			if (tube != null) {
					if (onSelectTube != null) {
						onSelectTube (tube);		// Invoke Event!!						
					}
				
			}
		}
	}
	#endregion

}
