using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The row of character capsules in the main room; the capsule in front is the one on the stage.
/// </summary>
public class CharsScroll : MonoBehaviour
{
	public CharStage m_charStage;
	[SerializeField] private float m_spacing = 2f;
	[SerializeField] private float m_scrollSpeed = 20f;

	private List<UICharTube> m_tubes = new List<UICharTube>();
	private int m_loadedCount;
	private float m_targetX;

	void Start()
	{
		GameObject prefab = Resources.Load(UICharTube.CHAR_TUBE_SRC_PATH) as GameObject;
		foreach (CharacterManager.CharacterInfo info in Singleton<CharacterManager>.Instance().GetCharacterList())
		{
			UICharTube tube = Instantiate(prefab).GetComponent<UICharTube>();
			tube.transform.SetParent(transform);
			tube.transform.localPosition = new Vector3(m_tubes.Count * m_spacing, 0f, 0f);
			tube.IndexInScroll = m_tubes.Count;
			tube.SetController(this);
			tube.Init();
			tube.SetCharID(info.m_index);
			tube.onClickTube = OnClickTube;
			tube.SetResReq(Resources.LoadAsync("Characters/" + info.m_prefabName));
			m_tubes.Add(tube);
		}
		ShowTube(Singleton<CharacterManager>.Instance().GetSelectedCharacter(), true);
	}

	void Update()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.MoveTowards(pos.x, m_targetX, m_scrollSpeed * Time.deltaTime);
		transform.localPosition = pos;
	}

	/// <summary>Raises SubjectLoadingCharacter once every capsule has its character.</summary>
	public void LoadedACharacter(UICharTube tube)
	{
		m_loadedCount++;
		if (m_loadedCount == m_tubes.Count)
		{
			SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectLoadingCharacter>().Notify();
		}
	}

	/// <summary>The row slides in from the right.</summary>
	public void ScrollMoveIn()
	{
		Vector3 pos = transform.localPosition;
		pos.x = m_targetX + 10f;
		transform.localPosition = pos;
	}

	/// <summary>Brings that character's capsule to the stage and selects the character.</summary>
	public void GoToTube(int charID, bool immediately)
	{
		Singleton<CharacterManager>.Instance().SetSelectedCharacter(charID);
		ShowTube(charID, immediately);
		m_charStage.CreateCharInGame();
	}

	public void SetToTube(int charID)
	{
		GoToTube(charID, true);
	}

	private void OnClickTube(UICharTube tube)
	{
		GoToTube(tube.GetCharID(), false);
	}

	/// <summary>Scrolls the capsule of that character to the front and puts it on the stage.</summary>
	public void ShowTube(int charID, bool immediately)
	{
		int index = m_tubes.FindIndex(t => t.GetCharID() == charID);
		if (index < 0)
		{
			m_charStage.RefreshStageTube();
			return;
		}
		m_targetX = -index * m_spacing;
		if (immediately)
		{
			Vector3 pos = transform.localPosition;
			pos.x = m_targetX;
			transform.localPosition = pos;
		}
		for (int i = 0; i < m_tubes.Count; i++)
		{
			m_tubes[i].isInfrontTube = i == index;
		}
		m_charStage.StageTube(m_tubes[index]);
	}
}
