using UnityEngine;

/// <summary>
/// A room of the run. Its left edge is transform.position.x and it is m_width wide; rooms lie left to
/// right. In Unity door triggers report the running character; here Update checks its position and
/// tells GameController, once each, when it enters, reaches and leaves the action zone (the middle
/// half) and leaves the room.
/// </summary>
public class Room : MonoBehaviour
{
	[SerializeField] protected int m_roomID;
	[SerializeField] protected float m_width = 20f;
	[SerializeField] protected float m_cameraMinY = 0f;
	[SerializeField] protected float m_cameraMaxY = 2f;
	[SerializeField] protected float m_scrollY = 0f;

	// 0 not entered, 1 inside, 2 in the action zone, 3 past it, 4 left
	private int m_doorStep;

	protected virtual bool WatchesCharacter
	{
		get { return true; }
	}

	void Update()
	{
		if (!WatchesCharacter)
		{
			return;
		}
		GameController gc = SingletonBehaviour<GameController>.Instance();
		CharacterBase character = gc.GetCharacter();
		if (character == null || gc.GetGameState() != GameController.eGameState.PLAYING)
		{
			return;
		}

		float x = character.transform.position.x - transform.position.x;
		if (m_doorStep == 0 && x >= 0f)
		{
			m_doorStep = 1;
			OnCharacterEnter(gc);
		}
		if (m_doorStep == 1 && x >= m_width * 0.25f)
		{
			m_doorStep = 2;
			gc.OnEnterActionZone(this);
		}
		if (m_doorStep == 2 && x >= m_width * 0.75f)
		{
			m_doorStep = 3;
			gc.OnExitActionZone(this);
		}
		if (m_doorStep == 3 && x >= m_width)
		{
			m_doorStep = 4;
			gc.OnExitRoom(this);
		}
	}

	protected virtual void OnCharacterEnter(GameController gc)
	{
		gc.OnEnterRoom(this);
	}

	public Vector3 GetRightEdge()
	{
		return transform.position + Vector3.right * m_width;
	}

	public int GetRoomID()
	{
		return m_roomID;
	}

	public Vector3 GetCameraMinPosition()
	{
		return transform.position + new Vector3(0f, m_cameraMinY, 0f);
	}

	public Vector3 GetCameraMaxPosition()
	{
		return transform.position + new Vector3(m_width, m_cameraMaxY, 0f);
	}

	public float GetScrollY()
	{
		return m_scrollY;
	}

	public void OnEnterDoorOpen()
	{
		GetComponent<Animator>().Play("DoorOpen");
	}
}
