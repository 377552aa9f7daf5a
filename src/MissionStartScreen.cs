/*
 * Refreshes, on request, the mission info panel found under this object.
 */
using UnityEngine;

public class MissionStartScreen : MonoBehaviour
{
	public void Refresh()
	{
		GetComponentInChildren<UIMissionInfoPanel>().RefreshView();
	}
}
