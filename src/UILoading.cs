/*
 * Writes loading progress into one text field. Each message starts with a localized loading
 * prefix, and the numeric forms add a percent or a count.
 */
using UnityEngine;

using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    [SerializeField]
	private Text m_loadingText;
    /// <summary>
    /// Static, so all loading screens share one prefix, filled in by Awake.
    /// </summary>
    private static string kStrLoading = string.Empty;

    #region Ungly Methods
    void Awake()
	{
        // The prefix must be set before ClearProgress, because every SetProgress form writes it
        // first.
        kStrLoading = TextHelper.Text("TXT_LOADING");
        ClearProgress();
    }

    void Start()
	{
    }

    #endregion

    public void ClearProgress()
	{
        m_loadingText.text = kStrLoading;
    }

    public void SetProgress(int progress)
	{
        m_loadingText.text = kStrLoading + progress + "%";
    }

    public void SetProgress(string info)
	{
        m_loadingText.text = kStrLoading + info;
    }

    public void SetProgress(string info, int subCount, int totalCount)
	{
        // The ratio is computed in float and rounded up, so a partial step never shows less than
        // it has reached: 3 of 8 gives 37.5, shown as 38%.
        int progress = Mathf.CeilToInt(((float)subCount / totalCount) * 100);
        m_loadingText.text = kStrLoading + info + progress + "%";
    }

    public void SetProgress(int progress, int subCount, int totalCount)
	{
        // The caller supplies the percent, which is shown beside the raw count, for example
        // "45%(9/20)".
        m_loadingText.text = kStrLoading + progress + "%" + "(" + subCount + "/" + totalCount + ")"; 
    }
}
