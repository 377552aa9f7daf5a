/*
 * Base confirm popup with cancel, confirm and buy buttons and title and content texts. Start calls
 * Init, which replaces the confirm and cancel click events so that only this class's handlers
 * remain. Those handlers run the optional onClickCancel or onClickConfirm callback and then hide
 * the view. On enable, if the main room has a character info panel, the content shows a
 * locked-character message, and Buy is enabled only when the character has a non-empty price.
 * HideView either destroys the popup or just deactivates it, depending on IsAutoDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPopupConfirmBase : MonoBehaviour {
    [SerializeField]
    protected Button m_btnCancel;
    [SerializeField]
    protected Button m_btnConfirm;
    [SerializeField]
    protected Button m_btnBuy;
    [SerializeField]
    protected Text m_txtTitle;
    [SerializeField]
    protected Text m_txtCountent;
    [SerializeField]
    protected Text m_txtButton;
    [SerializeField]
    protected Image m_bgImg;

    [SerializeField]
    protected Image m_confirmIcon;

    public Action onClickCancel;
    public Action onClickConfirm;

    /// <summary>
    /// Init sets this to true, so a caller who wants the popup kept for reuse must set it to false
    /// after Start has run.
    /// </summary>
    private bool m_isAutoDestroy;

    public string TextTitle {
        get { return m_txtTitle.text; }
        set { m_txtTitle.text = value; }
    }

    public string TextContent {
        get { return m_txtCountent.text; }
        set { m_txtCountent.text = value; }
    }

    public bool IsAutoDestroy {
        get { return m_isAutoDestroy; }
        set { m_isAutoDestroy = value; }
    }

    public Image ConfirmIcon {
        get { return m_confirmIcon; }
    }

    public Button BtnCancel {
        get {
            return m_btnCancel;
        }
    }

    #region Unity methods
    void Start () {
        Init();
    }

    void OnEnable () {

        // With no main room loaded, Buy stays disabled and the texts are left as they are.
        MainRoom room = RoomLoader.Instance ().GetMainRoom ();

        //Room's BuyButton
        if (m_btnBuy)
            m_btnBuy.interactable = false;

        if (room != null) {

            if (room.m_charInfoPanel != null) {

                // Fills the locked-character template with the character's name and turns literal
                // backslash-n sequences into real line breaks.
                m_txtCountent.text = string.Format(TextHelper.Text("TXT_CHAR_LOCKED"), room.m_charInfoPanel.GetCharacterName() ).Replace("\\n", "\n");

                // Buy is enabled only for a non-null, non-empty price; otherwise the label reads
                // N/A and Buy stays disabled from the step above.
                if (room.m_charInfoPanel.GetCharacterPrice () != null && !room.m_charInfoPanel.GetCharacterPrice().Equals (string.Empty)) {
                    m_txtButton.text = room.m_charInfoPanel.GetCharacterPrice ();
                    if (m_btnBuy)
                        m_btnBuy.interactable = true;
                }
                else if (m_txtButton) {
                    m_txtButton.text = "N/A";
                }
            }
        }
    }
    #endregion

    public virtual void Init () {
        m_isAutoDestroy = true;

        // New event objects drop any listeners set in the inspector or earlier, so calling Init
        // again does not stack duplicate handlers.
        m_btnConfirm.onClick = new Button.ButtonClickedEvent ();
        m_btnCancel.onClick = new Button.ButtonClickedEvent ();

        m_btnConfirm.onClick.AddListener (OnClickButtonConfirm);
        m_btnCancel.onClick.AddListener (OnClickButtonCancel);
    }

    public void OnClickButtonCancel () {
        if (onClickCancel != null) {
            onClickCancel ();
        }
        HideView ();
    }

    public void OnClickButtonConfirm () {
        if (onClickConfirm != null) {
            onClickConfirm ();
        }
        HideView ();
    }

    public void OnClickButtonBuy () {
        // The popup is hidden first; when auto-destroy is on, Unity removes the object only at the
        // end of the frame, so the purchase and the analytics event below still run.
        HideView ();

        MainRoom room = RoomLoader.Instance().GetMainRoom();
        if (room != null) {
            room.m_charInfoPanel.PurchaseCharacter ();
        }

        StatisticsAnalytics.CustomEvent("CharScroll_WantUnlocked");
    }

    public void HideView () {
        if (IsAutoDestroy) {
            Destroy (this.gameObject);
        }
        else {
            this.gameObject.SetActive (false);
        }
    }
}
