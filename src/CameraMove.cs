using UnityEngine;

/// <summary>
/// Glides the main camera between the main-room views: the characters view above the main
/// view, the rooms view below it and a view to its right. The main view is where the camera
/// stands at Start. Each view's event is raised as the move starts.
/// </summary>
public class CameraMove : MonoBehaviour
{
	private const float GLIDE_TIME = 0.5f;
	private static Vector3 UP_VIEW = new Vector3(0f, 10f, 0f);
	private static Vector3 DOWN_VIEW = new Vector3(0f, -10f, 0f);
	private static Vector3 RIGHT_VIEW = new Vector3(18f, 0f, 0f);

	public event System.Action OnCameraMoveUp;
	public event System.Action OnCameraMoveDown;
	public event System.Action OnCameraMoveBack;

	private Vector3 m_mainPos;
	private Vector3 m_target;
	private float m_speed;
	private bool m_moving = false;

	void Start()
	{
		m_mainPos = transform.position;
	}

	public void Move()
	{
		GlideTo(m_mainPos + UP_VIEW);
		if (OnCameraMoveUp != null)
		{
			OnCameraMoveUp();
		}
	}

	public void MoveDown()
	{
		GlideTo(m_mainPos + DOWN_VIEW);
		if (OnCameraMoveDown != null)
		{
			OnCameraMoveDown();
		}
	}

	public void MoveBack()
	{
		GlideTo(m_mainPos);
		if (OnCameraMoveBack != null)
		{
			OnCameraMoveBack();
		}
	}

	public void MoveRight()
	{
		GlideTo(m_mainPos + RIGHT_VIEW);
	}

	/// <summary>Stops any glide and puts the camera at the main view at once, raising nothing.</summary>
	public void ResetMove()
	{
		m_moving = false;
		transform.position = m_mainPos;
	}

	public void ReturnFromRoomGallery()
	{
		MoveBack();
	}

	private void GlideTo(Vector3 target)
	{
		m_target = target;
		m_speed = Vector3.Distance(transform.position, target) / GLIDE_TIME;
		m_moving = true;
	}

	void Update()
	{
		if (!m_moving)
		{
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, m_target, m_speed * Time.unscaledDeltaTime);
		m_moving = transform.position != m_target;
	}
}
