using UnityEngine;

/// <summary>
/// VFXParent holds the effects added by triggers during a run; GameController destroys it when
/// the run leaves the main room.
/// </summary>
public static class TriggerToAddVFXR
{
	public static GameObject VFXParent;
}
