using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered at game over: a revive paid with coins or with a video ad, or "no", which goes on to
/// the mission rewards or game over.
/// </summary>
public class UIReviveScreen : MonoBehaviour
{
	public Text m_textPrice;

	void Start()
	{
		m_textPrice.text = Global.REVIVE_COST.ToString();
	}

	/// <summary>Too few coins: nothing happens.</summary>
	public void ClickBtnReviveCoin()
	{
		if (Helper.GetCoin() >= Global.REVIVE_COST)
		{
			Helper.AddCoin(-Global.REVIVE_COST);
			Revive();
		}
	}

	public void ClickBtnReviveAD()
	{
		Singleton<ADManager>.Instance().ShowVideoAd(watched => {
			if (watched)
			{
				Revive();
			}
		});
	}

	public void ClickBtnNo()
	{
		Destroy(gameObject);
		UIMissionRewardsScreen.CheckRewards();
	}

	void Revive()
	{
		GameController game = SingletonBehaviour<GameController>.Instance();
		game.revivedUseCoinOrAD = true;
		game.ReviveGameForNormal();
		SingletonBehaviour<UIManager>.Instance().InfoUI().ShiftHUDGamePlay();
		Destroy(gameObject);
	}
}
