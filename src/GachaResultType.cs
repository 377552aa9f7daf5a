/// <summary>
/// Names the four outcomes a gacha result can take: none, unlock, upgrade and level max.
/// </summary>
public enum GachaResultType
{
	None,
	Unlock,
	Upgrade,
	LevelMax
}
