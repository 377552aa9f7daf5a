/// <summary>
/// What a gacha spin did with its item: nothing, gave it, or upgraded it.
/// </summary>
public enum EResultType
{
	RES_NONE,
	RES_GET,
	RES_UPGRADE
}
