using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over screen. On opening it shows the run's score and sends it, then the selected
/// character's bonus, to the ScoreToUnlockRoom bar beside it as flying chunks.
/// </summary>
public class UIGameOver : MonoBehaviour
{
	const int MAX_CHUNKS = 10;
	const float CHUNK_INTERVAL = 0.1f;
	// A chunk flies about 0.55 s before it reaches the bar.
	const float FLIGHT_TIME = 0.6f;

	public Text m_textScore;
	public Text m_textLevelScore;

	/// <summary>
	/// Raised when the whole tally has reached the bar.
	/// </summary>
	public event DelegateVV onCoinsAnimOver;

	private ScoreToUnlockRoom m_scoreToUnlockRoom;
	private bool m_sending;

	void Start()
	{
		int score = SingletonBehaviour<GameController>.Instance().GetDistance();
		CharacterManager cm = Singleton<CharacterManager>.Instance();
		int bonus = (int)(score * cm.GetCharacterInfo(cm.GetSelectedCharacter()).GetBonusNumber() / 100f);

		m_textScore.text = score.ToString();
		m_textLevelScore.text = "0";

		m_scoreToUnlockRoom = GetComponent<ScoreToUnlockRoom>();
		m_scoreToUnlockRoom.StartAnimation();
		m_scoreToUnlockRoom.StartScoreAnimation();
		StartCoroutine(SendScore(score, bonus));
	}

	/// <summary>
	/// Each total goes in up to MAX_CHUNKS chunks that add up to it; the last takes the remainder.
	/// </summary>
	IEnumerator SendScore(int score, int bonus)
	{
		m_sending = true;
		for (int pass = 0; pass < 2; pass++)
		{
			int total = pass == 0 ? score : bonus;
			int count = Mathf.Min(MAX_CHUNKS, total);
			for (int i = 0; i < count && m_sending; i++)
			{
				int chunk = total / count + (i == count - 1 ? total % count : 0);
				m_scoreToUnlockRoom.ScoreEffect(chunk, pass == 0);
				yield return new WaitForSeconds(CHUNK_INTERVAL);
			}
		}
		yield return new WaitForSeconds(FLIGHT_TIME);
		m_scoreToUnlockRoom.FinishScoreAnimation();
		if (onCoinsAnimOver != null)
		{
			onCoinsAnimOver();
		}
	}

	public void StopScoreAnimation()
	{
		m_sending = false;
	}

	public void ClickBtnPlayAgain()
	{
		SingletonBehaviour<GameController>.Instance().PlayAgain();
	}
}
