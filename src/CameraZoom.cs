using UnityEngine;

/// <summary>
/// The death zoom: after ZoomInDelay the camera glides toward the position while its
/// orthographicSize goes to ZoomInRatio times its size; ZoomInSpeed is the share of the way
/// covered per second. It holds for ZoomInLength, then returns. All on real time, since slow
/// motion scales game time. ScreenshotDelay is kept for the share screen.
/// </summary>
public class CameraZoom : MonoBehaviour
{
	private enum Phase { Idle, Delay, In, Hold, Out }

	public bool DoZoomIn;
	public float ZoomInDelay;
	public float ZoomInLength;
	public float ZoomInRatio = 1f;
	public float ZoomInSpeed;
	public float ScreenshotDelay;

	private Camera m_camera;
	private Phase m_phase = Phase.Idle;
	private float m_timer;
	private float m_t;
	private Vector3 m_target;
	private Vector3 m_fromPos;
	private Vector3 m_toPos;
	private float m_fromSize;

	/// <summary>True while the zoom drives the camera (CameraFollow stands aside).</summary>
	public bool IsZooming
	{
		get { return m_phase == Phase.In || m_phase == Phase.Hold || m_phase == Phase.Out; }
	}

	void Awake()
	{
		m_camera = GetComponent<Camera>();
	}

	public void Reset()
	{
		if (IsZooming)
		{
			m_camera.orthographicSize = m_fromSize;
		}
		m_phase = Phase.Idle;
	}

	public void ZoomIn(Vector3 position)
	{
		if (!DoZoomIn)
		{
			return;
		}
		Reset();
		m_target = position;
		m_timer = ZoomInDelay;
		m_phase = Phase.Delay;
	}

	void Update()
	{
		if (m_phase == Phase.Idle)
		{
			return;
		}
		float dt = Time.unscaledDeltaTime;
		if (m_phase == Phase.Delay)
		{
			m_timer -= dt;
			if (m_timer > 0f)
			{
				return;
			}
			m_phase = Phase.In;
			m_t = 0f;
			m_fromPos = transform.position;
			m_fromSize = m_camera.orthographicSize;
			m_toPos = new Vector3(m_target.x, m_target.y, m_fromPos.z);
		}
		if (m_phase == Phase.Hold)
		{
			m_timer -= dt;
			if (m_timer <= 0f)
			{
				m_phase = Phase.Out;
			}
			return;
		}

		float step = ZoomInSpeed * dt;
		m_t = Mathf.Clamp01(m_t + ((m_phase == Phase.In) ? step : -step));
		transform.position = Vector3.Lerp(m_fromPos, m_toPos, m_t);
		m_camera.orthographicSize = Mathf.Lerp(m_fromSize, m_fromSize * ZoomInRatio, m_t);
		if (m_phase == Phase.In && m_t >= 1f)
		{
			m_phase = Phase.Hold;
			m_timer = ZoomInLength;
		}
		else if (m_phase == Phase.Out && m_t <= 0f)
		{
			m_phase = Phase.Idle;
		}
	}
}
