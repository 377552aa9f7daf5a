/*
 * Cooldown popup built on the confirm popup base, with three looks chosen through Style or
 * SetViewStyle. Every style sets the title and fills the content from a localized template,
 * turning literal backslash-n into line breaks. Free and Ads also swap the confirm icon, while
 * NoAds hides the confirm button and centers the cancel button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupWakeup : UIPopupConfirmBase {
    public enum ViewStyle {
        Free,
        Ads,
        NoAds,
    }

    [SerializeField]
    protected Sprite m_iconFree;
    [SerializeField]
    protected Sprite m_iconADs;

    /// <summary>
    /// Inserted into the Free and NoAds templates, so it must be set before the style is chosen.
    /// </summary>
    public string m_charName = "Minion";

    private ViewStyle m_style;
    public ViewStyle Style {
        get {
            return m_style;
        }

        set {
            SetViewStyle(value);
        }
    }

    public void SetViewStyle (ViewStyle style) {
        m_style = style;

        m_txtTitle.text = TextHelper.Text("TXT_POPUP_COOLDOWN_TITLE");

        switch (m_style) {
            case ViewStyle.Free: {
                    m_txtCountent.text = string.Format(TextHelper.Text("TXT_POPUP_COOLDOWN_FREE"), m_charName).Replace("\\n", "\n");
                    ConfirmIcon.sprite = m_iconFree;
                    break;
                }
            case ViewStyle.Ads: {
                    m_txtCountent.text = TextHelper.Text("TXT_POPUP_COOLDOWN_ADS").Replace("\\n", "\n");
                    ConfirmIcon.sprite = m_iconADs;
                    break;
                }
            case ViewStyle.NoAds: {
                    m_txtCountent.text = string.Format(TextHelper.Text("TXT_POPUP_COOLDOWN_NOADS"), m_charName.ToString()).Replace("\\n", "\n");
                    // With no confirm button, cancel is moved to x = 0 while its y and z stay
                    // unchanged.
                    m_btnConfirm.gameObject.SetActive(false);
                    Vector3 pos = m_btnCancel.transform.localPosition;
                    pos.x = 0;
                    m_btnCancel.transform.localPosition = pos;
                    break;
                }
        }
    }
}
