using UnityEngine;

/// <summary>
/// The component of each character prefab. Display copies (capsules, gacha) lose their
/// Rigidbody2D, colliders and other scripts, so every sibling is optional.
/// </summary>
public class CharacterBase : MonoBehaviour
{
	public enum eCharacterState
	{
		STATE_INIT,
		STATE_IDLE,
		STATE_RUNNING,
		STATE_REVIVE,
		STATE_SELECTOUT,
		STATE_DEAD
	}

	public enum eCharacterDeathCause
	{
		NONE,
		SPIKE,
		FALL,
		CRUSH,
		LASER
	}

	[SerializeField] private float m_runSpeed = 6f;
	[SerializeField] private Vector2 m_hatOffset = new Vector2(0f, 1.2f);
	[SerializeField] private float m_reviveTime = 0.5f;
	[SerializeField] private float m_deathDelay = 1f;

	public bool pauseToLoadingRoom;

	private eCharacterState m_state = eCharacterState.STATE_INIT;
	private int m_id;
	private bool m_isDead;
	private bool m_deathTakenBySkill;
	private float m_reviveTimer;

	public Rigidbody2D CRigidbody
	{
		get { return GetComponent<Rigidbody2D>(); }
	}

	public Vector3 DiedPosition;

	/// <summary>Called for the run's character only: it is named after its prefab (e.g. "Rookie").</summary>
	public void InitCharacter(int id)
	{
		m_id = id;
		CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(id);
		name = info.m_prefabName;
		GetComponent<TransformSkins>().ReplaceSkin(info.SelectedSkinIndex);
	}

	public void SetState(eCharacterState state)
	{
		m_state = state;
		switch (state)
		{
		case eCharacterState.STATE_RUNNING:
		case eCharacterState.STATE_SELECTOUT:
			SetAnimation("run", true);
			if (state == eCharacterState.STATE_SELECTOUT)
			{
				Destroy(gameObject, 1f);
			}
			break;
		case eCharacterState.STATE_REVIVE:
			m_reviveTimer = m_reviveTime;
			ResetVelocity();
			SetAnimation("stand", true);
			break;
		default:
			if (state == eCharacterState.STATE_INIT)
			{
				SkillRevive.NewRun();
			}
			ResetVelocity();
			SetAnimation("stand", true);
			break;
		}
	}

	/// <summary>
	/// Running drives the body to the right each frame (unless held for a room load or a common
	/// pause); select-out runs off to the left; revive waits until play goes on, then runs; the
	/// other states stand.
	/// </summary>
	void Update()
	{
		Rigidbody2D rb = CRigidbody;
		if (m_state == eCharacterState.STATE_RUNNING)
		{
			if (!pauseToLoadingRoom && rb != null)
			{
				// A common pause (the scientist's message) holds the runner until its tap.
				bool held = SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.COMMON_PAUSE;
				rb.velocity = new Vector2(held ? 0f : m_runSpeed, rb.velocity.y);
			}
		}
		else if (m_state == eCharacterState.STATE_SELECTOUT)
		{
			if (rb != null)
			{
				rb.velocity = new Vector2(-m_runSpeed, 0f);
			}
		}
		else
		{
			ResetVelocity();
			if (m_state == eCharacterState.STATE_REVIVE
				&& SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.PLAYING)
			{
				m_reviveTimer -= Time.deltaTime;
				if (m_reviveTimer <= 0f)
				{
					SetState(eCharacterState.STATE_RUNNING);
				}
			}
		}
	}

	public void ResetVelocity()
	{
		Rigidbody2D rb = CRigidbody;
		if (rb != null)
		{
			rb.velocity = Vector2.zero;
		}
	}

	public bool IsNotControl()
	{
		return m_isDead || m_state != eCharacterState.STATE_RUNNING || pauseToLoadingRoom;
	}

	public bool IsDead()
	{
		return m_isDead;
	}

	public void SetAnimation(string name, bool loop)
	{
		SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
		if (anim != null && anim.state != null)
		{
			anim.state.SetAnimation(0, name, loop);
		}
	}

	public Vector2 GetHatPosition()
	{
		Vector3 p = transform.position;
		Vector3 s = transform.lossyScale;
		return new Vector2(p.x + m_hatOffset.x * s.x, p.y + m_hatOffset.y * s.y);
	}

	public int GetCharacterID()
	{
		return m_id;
	}

	public string GetCharName()
	{
		return Singleton<CharacterManager>.Instance().GetCharacterInfo(m_id).GetCharName();
	}

	/// <summary>
	/// The death a hazard's hit brings: the character stops and starts to rest, GameController shows
	/// the death, and after m_deathDelay the run ends, or revives when its SkillRevive takes it.
	/// </summary>
	public void Die(eCharacterDeathCause cause)
	{
		if (m_isDead)
		{
			return;
		}
		m_isDead = true;
		DiedPosition = transform.position;
		m_state = eCharacterState.STATE_DEAD;
		ResetVelocity();

		Singleton<CharacterManager>.Instance().GetCharacterInfo(m_id).StartColdDown();

		SkillRevive revive = GetComponent<SkillRevive>();
		m_deathTakenBySkill = revive != null && revive.TakeDeath();

		GameController gc = SingletonBehaviour<GameController>.Instance();
		gc.OnCharacterDeathTrigger();
		gc.StartCharacterDyingEffect(cause);
		Invoke("AfterDeath", m_deathDelay);
	}

	private void AfterDeath()
	{
		if (m_deathTakenBySkill)
		{
			SingletonBehaviour<GameController>.Instance().ReviveGameForSkill();
		}
		else
		{
			SingletonBehaviour<GameController>.Instance().GameOver();
		}
	}
}
