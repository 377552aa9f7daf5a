using UnityEngine;

/// <summary>
/// Fills the room prize popup through the UIPopupGachaRoom beside it. A room at its top level
/// offers the prize button instead of the play button.
/// </summary>
public class UIRoomGacha : MonoBehaviour
{
	public void Init(string title, RoomManager.RoomInfo roomInfo, bool maxLevel)
	{
		UIPopupGachaRoom popup = GetComponent<UIPopupGachaRoom>();
		popup.TitleText = title;
		popup.SetData(roomInfo);

		transform.FindChild("PlayButton").gameObject.SetActive(!maxLevel);
		transform.FindChild("ButtonPrize").gameObject.SetActive(maxLevel);
	}
}
