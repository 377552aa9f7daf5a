using UnityEngine;

/// <summary>
/// A power-up's button on the power-up screen.
/// </summary>
public class BtnPowerup : MonoBehaviour
{
	public int itemType;
}
