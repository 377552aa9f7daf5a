/// <summary>Only a type that GameController holds (GetKai).</summary>
public class KAI
{
}
