/*
 * Shows the player's mission list, or an all-complete message once MissionManager reports that
 * every mission is done. Each mission counter gets one bar, which shows either a dot or a check
 * mark plus a description. Init subscribes to MissionManager's cooldown-tick and cooldown-refresh
 * events, so the cooldown text and the whole view update from those callbacks, and OnEnable
 * redraws the view as well. The counter list is cached between refreshes and dropped once all
 * missions are complete, so a fresh list is fetched the next time. The ads icon and the cooldown
 * button are shown and enabled together, depending on whether a video ad is available.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UIMissionInfoPanel : MonoBehaviour {

    [SerializeField]
    private InfoBar[] m_infoBars = null;
    
    [SerializeField]
    private GameObject m_adsNode;

    [SerializeField]
    private GameObject m_infoNode;

    [SerializeField]
    private Animator m_adsIconAnim;

    [SerializeField]
    private Button m_cdButton;

    [SerializeField]
    private Text m_cooldownText;

    [SerializeField]
    private Text m_allCompleteText;

    private List<MissionDataCounter> m_counterList;

    public bool IsShowAdsIcon {

        get {
            return m_adsNode.activeInHierarchy;
        }

        // Showing the ads node also makes the cooldown button interactable, and hiding it disables
        // the button, so the button can only be pressed while the icon is visible.
        set {
            m_adsNode.SetActive(value);
            
            //Button
            m_cdButton.interactable = value;
        }
    }


    public bool IsFlashIcon {
        set {
            // Flash fires only when it is requested, the ads icon is visible and an animator is
            // assigned; every other case, including false, sets the Normal trigger.
            if (value == true && IsShowAdsIcon && m_adsIconAnim != null) {
                m_adsIconAnim.SetTrigger("Flash");
            }
            else {
                m_adsIconAnim.SetTrigger("Normal");
            }
        }
    }
    #region Unity methods
    void Awake ()  {
        Init ();
    }

    public void Init() {
        MissionManager.Instance.onCooldown += OnCooldown;
        MissionManager.Instance.onCooldonwRefresh += RefreshView;
        if (m_allCompleteText != null) {
            m_allCompleteText.text = TextHelper.Text("TXT_MISSION_ALL_COMPLETE");
            m_allCompleteText.gameObject.SetActive(false);
        }

        // Clearing the cache makes the next RefreshView fetch a new counter list from
        // MissionManager.
        m_counterList = null;
    }

    void OnEnable() {
        RefreshView();
    }

    #endregion

    public void RefreshView () {
        
        bool is_all_complete = MissionManager.Instance.IsAllComplete;
        
        m_allCompleteText.gameObject.SetActive(is_all_complete);
        m_infoNode.SetActive(!is_all_complete);

        if (is_all_complete == false) {

            // The cached list is reused on later refreshes, and each counter's completion and
            // description are read live from its counter object.
            if (m_counterList == null) {
                m_counterList = MissionManager.Instance.GetCounterList();
            }
            if (m_counterList != null && m_counterList.Count > 0) {

                // Bars pair with counters by index, so m_infoBars needs at least as many entries
                // as there are counters.
                for (int i = 0, size = m_counterList.Count; i < size; ++i) {
                    InfoBar infoBar = m_infoBars[i];
                    MissionDataCounter counter = m_counterList[i];
                    
                    // The dot and check mark never show together: an incomplete counter shows the
                    // dot, a complete one shows the check mark.
                    infoBar.m_dot.SetActive(!counter.IsComplete);
                    infoBar.m_checkMark.SetActive(counter.IsComplete);
                    infoBar.m_text.text = counter.MissionDesc;
                }
            }
        }
        else {
            m_counterList = null;
        }
        
        // The ad icon state is refreshed on every call, whether or not all missions are complete.
        IsShowAdsIcon = Singleton<ADManager>.Instance().HasVideoAd();

    }

    /// <summary>
    /// Called by MissionManager's onCooldown event with the remaining time, which
    /// Utility.ConvertTime formats for display.
    /// </summary>
    private void OnCooldown(long remain) {
        if (m_cooldownText != null) {
            m_cooldownText.text = Utility.ConvertTime(remain);
        }
    }

    public void OnBtnCDClick () {
        MissionManager.Instance.ClearCooldown ();
    }

    [Serializable]
    private class InfoBar {
        public GameObject m_checkMark;
        public GameObject m_dot;
        public Text m_text;
    }
}
