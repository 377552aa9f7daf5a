using UnityEngine;

/// <summary>
/// The player's input in a run: a press let go makes the character jump, with a force that grows
/// with the time held from a short tap's to a longest hold's. Only a press made and let go while the
/// game is PLAYING counts.
/// </summary>
public class JumpControl : MonoBehaviour
{
	[SerializeField] private float m_tapForce = 220f;
	[SerializeField] private float m_longestHoldForce = 400f;
	[SerializeField] private float m_longestHoldTime = 0.3f;

	private bool m_down;
	private bool m_madePlaying;
	private float m_pressTime;

	void Update()
	{
		GameController gc = SingletonBehaviour<GameController>.Instance();
		bool playing = gc.GetGameState() == GameController.eGameState.PLAYING;
		bool down = Input.GetMouseButton(0);
		if (down && !m_down)
		{
			m_madePlaying = playing;
			m_pressTime = Time.time;
		}
		else if (!down && m_down && m_madePlaying && playing)
		{
			float force = Mathf.Lerp(m_tapForce, m_longestHoldForce, (Time.time - m_pressTime) / m_longestHoldTime);
			gc.CharacterJump(new Vector2(0f, force));
		}
		m_down = down;
	}
}
