using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The room a run starts from: the capsules of the characters, the stage capsule and the room gallery.
/// It does not report the character entering it (GameController makes it active itself).
/// </summary>
public class MainRoom : Room
{
	public CharsScroll m_charsScroll;
	public CharInfoPanel m_charInfoPanel;
	/// <summary>Shows the gallery room (its prefab name is its sprite name).</summary>
	[SerializeField] private tk2dSprite m_galleryImage;

	public bool isGoingToRoomGallery;
	/// <summary>The room won at game over: the next run starts in it.</summary>
	public RoomManager.RoomInfo gachaedRoomInfo;

	private List<RoomManager.RoomInfo> m_gallery;
	private int m_galleryIndex;

	public CharacterManager.CharacterInfo CurrentCharacterInfo
	{
		get
		{
			CharacterManager manager = Singleton<CharacterManager>.Instance();
			return manager.GetCharacterInfo(manager.GetSelectedCharacter());
		}
	}

	protected override void OnCharacterEnter(GameController gc)
	{
	}

	public Vector3 GetCharacterSpawnPosition()
	{
		return transform.position + Vector3.up;
	}

	/// <summary>Back from a run: goes on to the room gallery when that was asked for.</summary>
	public void OnBackToRoom()
	{
		if (isGoingToRoomGallery)
		{
			SingletonBehaviour<UIManager>.Instance().MainUI().ShowRoomGallery();
		}
	}

	public void StartGame()
	{
		if (gachaedRoomInfo != null)
		{
			RoomLoader loader = SingletonBehaviour<RoomLoader>.Instance();
			loader.nextTargetRoom = gachaedRoomInfo.m_prefabName;
			loader.Reload();
			gachaedRoomInfo = null;
		}
		GameController gc = SingletonBehaviour<GameController>.Instance();
		gc.SetGameState(GameController.eGameState.PLAYING);
		gc.GetCharacter().SetState(CharacterBase.eCharacterState.STATE_RUNNING);
	}

	public void WakeupCharacterFree()
	{
		if (Global.FreeWakeupRemain > 0)
		{
			Global.FreeWakeupRemain--;
			WakeUp();
		}
	}

	public void WakeupCharacterAds()
	{
		Singleton<ADManager>.Instance().ShowVideoAd(watched => {
			if (watched)
			{
				WakeUp();
			}
		});
	}

	private void WakeUp()
	{
		CurrentCharacterInfo.ClearColdDown();
		m_charsScroll.m_charStage.RefreshStageTube();
	}

	#region Room Gallery

	/// <summary>Shows the room with that id, or with -1 the won room (else the first unlocked one).</summary>
	public void ShowRoomGallery(int roomID)
	{
		isGoingToRoomGallery = true;
		RoomManager manager = Singleton<RoomManager>.Instance();
		m_gallery = manager.GetRoomList().FindAll(r => r.m_isUnlocked && r.m_kind == "Room");
		m_galleryIndex = Mathf.Max(0, m_gallery.IndexOf(roomID < 0 ? gachaedRoomInfo : manager.GetRoomInfo(roomID)));
		ShowGalleryRoom();

		GameCamera.Instance.Mover.MoveRight();
	}

	private void ShowGalleryRoom()
	{
		m_galleryImage.gameObject.SetActive(true);
		m_galleryImage.SetSprite(m_gallery[m_galleryIndex].m_prefabName);
	}

	public void ResetZoomValue()
	{
		m_galleryImage.transform.localScale = Vector3.one;
	}

	/// <summary>Shows another unlocked room at random; the gallery buttons come back after it.</summary>
	public bool SelectRandomRoom()
	{
		if (m_gallery.Count < 2)
		{
			return false;
		}
		int index = UnityEngine.Random.Range(0, m_gallery.Count - 1);
		m_galleryIndex = index < m_galleryIndex ? index : index + 1;
		ShowGalleryRoom();
		Invoke("ShowGalleryButtons", 0.5f);
		return true;
	}

	private void ShowGalleryButtons()
	{
		SingletonBehaviour<UIManager>.Instance().MainUI().HUDRoomGalleryEnabled = true;
	}

	public void OnExitRoomGallery(Action onExit)
	{
		CloseGallery();
		onExit();
	}

	/// <summary>The next run starts in the room shown.</summary>
	public void OnSelectedCurrentRoom(Action onSelected)
	{
		string prefab = m_gallery[m_galleryIndex].m_prefabName;
		gachaedRoomInfo = null;
		CloseGallery();
		SingletonBehaviour<GameController>.Instance().ReloadNextRoomInMainRoom(prefab);
		onSelected();
	}

	private void CloseGallery()
	{
		isGoingToRoomGallery = false;
		m_galleryImage.gameObject.SetActive(false);
	}

	#endregion
}
