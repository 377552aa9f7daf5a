/// <summary>
/// Gold, silver and copper picked up in the run. Entering a room records them; a revive in that
/// room puts the recorded ones back.
/// </summary>
public class CoinsInGame
{
	public int m_gold;
	public int m_silver;
	public int m_copper;

	private int m_goldOnEnter;
	private int m_silverOnEnter;
	private int m_copperOnEnter;

	public void RecordCoinsOnEnterRoom()
	{
		m_goldOnEnter = m_gold;
		m_silverOnEnter = m_silver;
		m_copperOnEnter = m_copper;
	}

	public void ResetCoinsToEnterRoom()
	{
		m_gold = m_goldOnEnter;
		m_silver = m_silverOnEnter;
		m_copper = m_copperOnEnter;
		NotifyAll();
	}

	public void NotifyAll()
	{
		Helper.Notify<CoinGoldChangedSubject>();
		Helper.Notify<CoinSliverChangedSubject>();
		Helper.Notify<CoinCopperChangedSubject>();
	}
}
