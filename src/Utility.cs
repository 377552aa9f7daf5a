/// <summary>
/// Number and time formats for the HUD.
/// </summary>
public static class Utility
{
	/// <summary>
	/// A plain integer, no separators: ScoreToUnlockRoom parses the text back with int.Parse.
	/// </summary>
	public static string SetNumFormat(int num)
	{
		return num.ToString();
	}

	/// <summary>
	/// Seconds as a timer: "m:ss", or "h:mm:ss" from one hour on.
	/// </summary>
	public static string ConvertTime(long seconds)
	{
		long h = seconds / 3600;
		long m = seconds / 60 % 60;
		long s = seconds % 60;
		if (h > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", h, m, s);
		}
		return string.Format("{0}:{1:00}", m, s);
	}
}
