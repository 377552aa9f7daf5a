using UnityEngine.UI;

/// <summary>
/// The game-over score bar: a Slider whose value counts score toward maxValue.
/// </summary>
public class ProgressBar : Slider
{
}
