/// <summary>
/// Sorting layer names. The parallax layer name can change during a run; Init puts it back.
/// </summary>
public static class SortingLayerName
{
	private const string PARALLAX_DEFAULT = "Parallax";
	private static string m_parallax = PARALLAX_DEFAULT;

	public static void ResetSortingLayerNameParallax()
	{
		m_parallax = PARALLAX_DEFAULT;
	}
}
