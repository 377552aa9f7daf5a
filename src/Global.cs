/// <summary>
/// Game-wide values. FPS and AVE_FPS are measured each frame by Main.
/// </summary>
public static class Global
{
	public const int CHARACTER_GACHA_COST = 100;
	public const int REVIVE_COST = 100;
	public static int FreeWakeupRemain = 3;
	public static bool IsMuteMusic = false;
	public static bool IsMuteSound = false;
	public static int PassRoomCount = 0;
	public static int loginCount = 0;
	public static float FPS = 0;
	public static float AVE_FPS = 0;
}
