/// <summary>
/// Sorting layer names. Nothing in the project renames the parallax layer during a run, so there
/// is nothing for Init to put back.
/// </summary>
public static class SortingLayerName
{
	public static void ResetSortingLayerNameParallax()
	{
	}
}
