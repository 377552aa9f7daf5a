/*
 * Shows a title and body text. Each setter writes both the text and its font size, and does
 * nothing when its field is unassigned. Awake blanks both fields at size 20 so no text from the
 * prefab is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessage : MonoBehaviour
{
    [SerializeField]
    private Text m_textTitle;
    [SerializeField]
    private Text m_textContent;

    void Awake()
    {
        SetTitle(string.Empty, 20);
        SetContent(string.Empty, 20);
    }

    public void SetTitle(string title, int fontSize = 20)
    {
        if (m_textTitle)
        {
            m_textTitle.text = title;
            m_textTitle.fontSize = fontSize;
        }
    }

    public void SetContent(string content, int fontSize = 20)
    {
        if (m_textContent)
        {
            m_textContent.text = content;
            m_textContent.fontSize = fontSize;
        }
    }
}
