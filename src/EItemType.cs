/// <summary>
/// Kind of item a gacha spin gives.
/// </summary>
public enum EItemType
{
	ITEM_NONE,
	ITEM_CHA
}
