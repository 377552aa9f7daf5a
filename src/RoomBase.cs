using UnityEngine;

/// <summary>
/// A room loaded after the main room. Its content shows once the character is inside (OnEnterRoomLoad).
/// Every RoomBase prefab has a child "TransformRoom".
/// </summary>
public class RoomBase : Room
{
	public bool m_setCameraOffsetOnRoomEnter;
	public float m_cameraOffsetX = 0.125f;
	public float m_cameraOffsetY;
	[SerializeField] protected GameObject m_content;

	/// <summary>The DifficultyCurve index this room was loaded with (set by RoomLoader).</summary>
	public int m_difficultyIndex;

	void Awake()
	{
		m_content.SetActive(false);
	}

	public DifficultyCurve.Data GetDifficultyCurveData()
	{
		return SingletonBehaviour<DifficultyCurve>.Instance().Get(m_difficultyIndex);
	}

	public virtual void OnEnterRoomLoad()
	{
		m_content.SetActive(true);
	}
}
