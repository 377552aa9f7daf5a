using UnityEngine;

/// <summary>
/// The stage capsule of the main room, where the selected character stands. A capsule dropped on it
/// selects that character.
/// </summary>
public class CharStage : MonoBehaviour
{
	[SerializeField] private UICharTube m_stageTube;

	// the capsule of the row that is on the stage
	private UICharTube m_staged;
	private GameController m_gameController;

	void Awake()
	{
		m_stageTube.IsStageTube = true;
		m_stageTube.onSelectTube = OnSelectTube;
		m_gameController = SingletonBehaviour<GameController>.Instance();
		m_gameController.OnLoadCharacterInMainRoom += OnCharacterLoaded;
	}

	void OnDestroy()
	{
		m_gameController.OnLoadCharacterInMainRoom -= OnCharacterLoaded;
	}

	private MainRoom Home
	{
		get { return SingletonBehaviour<RoomLoader>.Instance().GetMainRoom(); }
	}

	private void OnSelectTube(UICharTube tube)
	{
		Home.m_charsScroll.GoToTube(tube.GetCharID(), false);
	}

	/// <summary>The character loaded in the room is the selected one (the first load may pick one itself).</summary>
	private void OnCharacterLoaded(CharacterManager.CharacterInfo info)
	{
		CharacterManager manager = Singleton<CharacterManager>.Instance();
		if (info != null && info.m_index != manager.GetSelectedCharacter())
		{
			manager.SetSelectedCharacter(info.m_index);
		}
		Home.m_charsScroll.ShowTube(manager.GetSelectedCharacter(), false);
	}

	public bool CheckCharIsUnlock()
	{
		CharacterManager.CharacterInfo info = Home.CurrentCharacterInfo;
		return info != null && info.m_isUnlocked;
	}

	/// <summary>Loads the selected character into the room unless it is already there.</summary>
	public bool CreateCharInGame()
	{
		CharacterBase character = m_gameController.GetCharacter();
		if (character != null && character.GetCharacterID() == Singleton<CharacterManager>.Instance().GetSelectedCharacter())
		{
			return false;
		}
		m_gameController.LoadCharacterInMainRoom(true);
		return true;
	}

	public void StageTube(UICharTube tube)
	{
		if (m_staged != tube)
		{
			if (m_staged != null)
			{
				m_staged.Unstage();
			}
			m_staged = tube;
			tube.Stage(this);
		}
		RefreshStageTube();
	}

	/// <summary>The capsule left the stage.</summary>
	public void CleanStageTube()
	{
		m_staged = null;
		m_stageTube.ClearStage();
	}

	/// <summary>Shows the selected character's state on the stage capsule and the lock panel.</summary>
	public void RefreshStageTube()
	{
		CharacterManager.CharacterInfo info = Home.CurrentCharacterInfo;
		if (info != null)
		{
			m_stageTube.SetCharID(info.m_index);
		}
		if (m_staged != null)
		{
			m_staged.RefreshTube();
		}
		Home.m_charInfoPanel.Refresh();
	}
}
