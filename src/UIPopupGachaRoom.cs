/*
 * Popup that shows a room from RoomManager: its name, story, action text and room sprite. Each
 * text property reads or writes its label and tolerates an unassigned label: reads return an empty
 * string and writes are ignored. Assigning RoomInfo goes through SetData, which stores the info
 * and fills every field from it. The story text depends on the room's coin level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupGachaRoom : MonoBehaviour {
	public GameObject m_partyVFX;
    public GameObject m_gachaConfettiVFX;
	public Button m_BtnShared;
    public Button m_BtnPlay;
    public Button m_BtnBack;
    public Button m_BtnPrize;
    public Text m_LabTitle;
    public Text m_LabName;
    public Text m_LabStroy;
    public Text m_LabAction;
    public tk2dSprite m_roomImage;
    public GameObject m_roomNode;

    /// <summary>
    /// Last room passed to SetData, read back through the RoomInfo property.
    /// </summary>
    private RoomManager.RoomInfo m_roomInfo;

    #region Properties
    public string TitleText {
        get {
            if ( m_LabTitle != null ) {
                return m_LabTitle.text;
            }
            return string.Empty;
        }
        set {
            if ( m_LabTitle != null )
                m_LabTitle.text = value;
        }
    }

    public string NameText {
        get {
            if ( m_LabName != null ) {
                return m_LabName.text;
            }
            return string.Empty;
        }
        set {
            if ( m_LabName != null  )
                m_LabName.text = value;
        }
    }

    public string StoryText {
        get {
            if ( m_LabStroy != null ) {
                return m_LabStroy.text;
            }
            return string.Empty;
        }
        set {
            if ( m_LabStroy != null  )
                m_LabStroy.text = value;
        }
    }

    public string ActionText {
        get {
            if ( m_LabAction != null ) {
                return m_LabAction.text;
            }
            return string.Empty;
        }
        set {
            if ( m_LabAction != null  )
                m_LabAction.text = value;
        }
    }

    /// <summary>
    /// Write-only: sets the tk2d sprite from the given id, and does nothing when no sprite is
    /// assigned.
    /// </summary>
    public string RoomImageId {
        set {
            if (m_roomImage != null  )
                m_roomImage.SetSprite(value);
        }
    }

    public RoomManager.RoomInfo RoomInfo {
        get {
            return m_roomInfo;
        }
        set {
            SetData (value);
        }
    }
    #endregion

    public void SetData (RoomManager.RoomInfo info) {
        m_roomInfo = info;

        NameText = m_roomInfo.m_name;
        // At CoinLevel 1 the room's origin story is shown; at another level, such as 3, the text
        // comes from RoomManager.GetCoinLevelText(3).
        if (m_roomInfo.CoinLevel == 1) {
            StoryText = m_roomInfo.m_originStory;
        }
        else {
            StoryText = Singleton<RoomManager>.Instance().GetCoinLevelText(m_roomInfo.CoinLevel);
        }
        ActionText = m_roomInfo.Action;

        // The sprite is chosen by the room's prefab name.
        RoomImageId = m_roomInfo.m_prefabName;
    }
}
