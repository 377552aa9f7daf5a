/// <summary>
/// A bonus room: entering it only preloads the next room (GameController); it is neither counted nor
/// passed.
/// </summary>
public class RewardRoom : RoomBase
{
}
