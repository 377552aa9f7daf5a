using UnityEngine;

public class Skill72ChangeFake : MonoBehaviour
{
	/// <summary>Would move character 72's fake sign to the revived character; no character in the project carries one.</summary>
	public void TransferFakeSign(CharacterBase other)
	{
	}
}
