using UnityEngine;

/// <summary>
/// Follows m_trackTarget on the main camera, keeping z. Offsets are fractions of the camera's
/// orthographicSize (half the view height). The camera rests at the room's min y until the
/// target rises above the scroll y, then scrolls up with it, never above the max y.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public enum eShakeType
	{
		SHAKE_TYPE_DIE,
		SHAKE_TYPE_HIT_THE_WALL,
	}

	private const float DEFAULT_OFFSET_X = 0.125f;
	private const int SHAKE_FRAMES = 20;

	private static CameraFollow m_current;

	public Transform m_trackTarget;

	private Camera m_camera;
	private float m_offsetX = DEFAULT_OFFSET_X;
	private float m_offsetY = 0f;
	private float m_smoothX = 0.2f;
	private float m_smoothY = 0.2f;
	private float m_maxSpeed = float.PositiveInfinity;
	private float m_maxDeltaTime = 0.033333f;
	private float m_minY = 0f;
	private float m_maxY = 0f;
	private float m_scrollY = 0f;
	private float m_velX = 0f;
	private float m_velY = 0f;
	private bool m_snap = true;
	private int m_shakeFrames = 0;
	private float m_shakeAmp = 0f;
	private Vector3 m_shakeOffset = Vector3.zero;

	public float InitOrthographicSize;

	void Awake()
	{
		m_current = this;
		m_camera = GetComponent<Camera>();
		InitOrthographicSize = m_camera.orthographicSize;
	}

	public void SetSmoothTime(float smoothXTime, float smoothYTime)
	{
		m_smoothX = smoothXTime;
		m_smoothY = smoothYTime;
	}

	/// <summary>Sets the offset and x smoothing of the current camera; deltaTime caps the frame time the smoothing uses.</summary>
	public static void SetOffset(float offsetX, float offsetY, float smoothXTime, float maxSpeed, float deltaTime)
	{
		m_current.m_offsetX = offsetX;
		m_current.m_offsetY = offsetY;
		m_current.m_smoothX = smoothXTime;
		m_current.m_maxSpeed = maxSpeed;
		m_current.m_maxDeltaTime = deltaTime;
	}

	public void SetMinYAndMaxY(float minY, float maxY)
	{
		m_minY = minY;
		m_maxY = maxY;
	}

	public void SetScrollY(float scrollY)
	{
		m_scrollY = scrollY;
	}

	public void ResetZoom()
	{
		m_camera.orthographicSize = InitOrthographicSize;
	}

	/// <summary>Default offset, no smoothing speed or shake left; the next followed frame jumps to the target.</summary>
	public void ResetFollowPolicy()
	{
		m_offsetX = DEFAULT_OFFSET_X;
		m_offsetY = 0f;
		m_velX = 0f;
		m_velY = 0f;
		m_snap = true;
		m_shakeFrames = 0;
		m_shakeOffset = Vector3.zero;
	}

	public static void Shake(eShakeType type)
	{
		m_current.m_shakeAmp = (type == eShakeType.SHAKE_TYPE_DIE) ? 0.3f : 0.5f;
		m_current.m_shakeFrames = SHAKE_FRAMES;
	}

	void LateUpdate()
	{
		Vector3 pos = transform.position - m_shakeOffset;
		float dt = Mathf.Min(Time.deltaTime, m_maxDeltaTime);
		if (m_trackTarget != null && dt > 0f && !GetComponent<CameraZoom>().IsZooming)
		{
			float size = m_camera.orthographicSize;
			Vector3 target = m_trackTarget.position;
			float x = target.x + m_offsetX * size;
			float y = Mathf.Clamp(m_minY + Mathf.Max(0f, target.y + m_offsetY * size - m_scrollY), m_minY, m_maxY);
			if (m_snap)
			{
				pos.x = x;
				pos.y = y;
				m_snap = false;
			}
			else
			{
				pos.x = Mathf.SmoothDamp(pos.x, x, ref m_velX, m_smoothX, m_maxSpeed, dt);
				pos.y = Mathf.SmoothDamp(pos.y, y, ref m_velY, m_smoothY, m_maxSpeed, dt);
			}
		}

		m_shakeOffset = Vector3.zero;
		if (m_shakeFrames > 0)
		{
			// Alternating side to side, fading out over the shake's frames.
			float a = m_shakeAmp * m_shakeFrames / SHAKE_FRAMES * ((m_shakeFrames % 2 == 0) ? 1f : -1f);
			m_shakeOffset = new Vector3(a, a * 0.5f, 0f);
			--m_shakeFrames;
		}
		transform.position = pos + m_shakeOffset;
	}
}
