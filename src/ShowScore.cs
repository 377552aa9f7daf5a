using UnityEngine;

/// <summary>
/// Marks the HUD's combo-coin score popup; the HUD only shows and hides its object.
/// </summary>
public class ShowScore : MonoBehaviour
{
}
