/// <summary>
/// A room between floors: entering it speeds the game up (GameController); it is neither counted nor
/// passed.
/// </summary>
public class TransitionRoom : RoomBase
{
}
