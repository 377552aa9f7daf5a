/*
 * Routes the end of a run either to the mission rewards screen or straight to the game-over
 * screen, depending on MissionManager.IsRewardEnabled. On enable, each info bar is filled from the
 * mission counter with the same index. Completed missions with unclaimed rewards get a flashing
 * reward button and are counted in m_rewardsNum; claimed ones show a check mark over a transparent
 * background; unfinished ones show progress text and carry no gold. Each reward click pays that
 * bar's gold, marks its counter as rewarded and lowers the count. The Next button appears when the
 * count reaches zero, and pressing Next destroys this screen and opens the game-over screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UIMissionRewardsScreen : MonoBehaviour {

    [SerializeField]
    private Button m_nextButton;

    [SerializeField]
    private MissionInfoBar[] m_infoList;

    [SerializeField]
    private AudioClip m_coinSFX;

    [SerializeField]
    private ParticleSystem m_coinVFX;

    /// <summary>
    /// Number of completed but unclaimed rewards on screen; the Next button stays hidden until
    /// claims bring this to zero or below.
    /// </summary>
    private int m_rewardsNum;

    private Vector3 m_pos_center = Vector3.zero;
    /// <summary>
    /// Text offset used for completed missions, whose bars also show a reward button or check mark.
    /// </summary>
    private Vector3 m_pos_left = new Vector3 (-60, 0, 0);

    [Serializable]
    private class MissionInfoBar {
        public string name;
        public Text m_text;

        public Image m_barImg;

        public Button m_rewardButton;

        public int m_rewardGold = 0;

        public GameObject m_checkMark;

        /// <summary>
        /// Counter backing this bar, stored in RefreshView so that a claim can mark it as rewarded.
        /// </summary>
        public MissionDataCounter m_counter;
    }

    public static void CheckRewards () {
        if (MissionManager.IsRewardEnabled) {
            ShowUIMissionRewards ();
        }
        else {
            ShowUIGameOver ();
        }
    }

    private static void ShowUIMissionRewards () {
        UIManager.Instance ().LoadUI ("Missions/UIMissionRewardsScreen");
    }

    /// <summary>
    /// Shifts the HUD back to its gameplay layout before loading the game-over UI.
    /// </summary>
    private static void ShowUIGameOver () {
        UIManager.Instance ().InfoUI ().ShiftHUDGamePlay ();
        UIManager.Instance ().LoadUI ("UIGameOver");
    }

    #region Unity methods

    void OnEnable () {
        RefreshView ();
    }

    #endregion
    
    public void RefreshView () {
        // Next is hidden and the count is reset before the loop recounts. If no unclaimed reward
        // is found, Next stays hidden, because only a reward click turns it on.
        m_nextButton.gameObject.SetActive (false);
        
        m_rewardsNum = 0;
        m_coinVFX.gameObject.SetActive(false);
        
        for (int i = 0, size = m_infoList.Length; i < size; ++i) {

            MissionInfoBar bar = m_infoList [i];
            // Counter i pairs with bar i; a null counter hides that bar entirely.
            MissionDataCounter counter = MissionManager.GetCounter(i);
            if (counter != null) {

                bar.m_barImg.gameObject.SetActive (true);

                //Background
                Color c = bar.m_barImg.color;

                bar.m_rewardGold = counter.RewardGold;
                bar.m_counter = counter;

                if (counter.IsComplete) {

                    // Claimed rewards get a transparent background and green text; unclaimed ones
                    // get an opaque background and active-style text.
                    if (counter.IsGetRewards) {
                        c.a = 0;
                        bar.m_text.text = counter.GetMissionDesc(MissionDataCounter.MissionDescTextStyle.DESC_Green);
                    }
                    else {
                        c.a = 1;
                        bar.m_text.text = counter.GetMissionDesc(MissionDataCounter.MissionDescTextStyle.Active);
                    }

                    bar.m_text.transform.localPosition = m_pos_left;

                    bar.m_rewardButton.gameObject.SetActive (!counter.IsGetRewards);
                    bar.m_checkMark.SetActive (counter.IsGetRewards);

                    //num
                    if (!counter.IsGetRewards) {
                        // Example: with three completed missions, one already claimed, the count
                        // ends at 2, so two reward clicks are needed before Next appears.
                        ++m_rewardsNum;

                        UIEffect.SetButtonFlash(bar.m_rewardButton);
                    }
                }
                else {
                    c.a = 1;
                    bar.m_text.text = counter.GetMissionDesc(MissionDataCounter.MissionDescTextStyle.Progress_White);
                    // An incomplete counter that is active and enabled gets the active style
                    // instead of white progress text.
                    if (counter.isActiveAndEnabled) {    //正在进行中的这一条目
                        bar.m_text.text = counter.GetMissionDesc (MissionDataCounter.MissionDescTextStyle.Active);
                    }

                    // An unfinished mission carries no gold, so a click on this bar would add no
                    // coins.
                    bar.m_rewardGold = 0;
                    bar.m_rewardButton.gameObject.SetActive (false);
                    bar.m_checkMark.SetActive (false);
                }
                bar.m_barImg.color = c;
            }
            else {
                bar.m_barImg.gameObject.SetActive(false);
            }
        }

        // The HUD switches to its game-over layout only when the info UI exists.
        if (UIManager.Instance ().InfoUI () != null) {
            UIManager.Instance().InfoUI().ShiftHUDGameOver ();
        }
    }

    /// <summary>
    /// index selects the bar in m_infoList; coins are added only when the bar's gold is positive.
    /// </summary>
    public void OnClickBtnReward (int index) {
        
		MissionInfoBar bar = m_infoList [index];
        
        if (bar.m_rewardGold > 0) {
		    //Add Coin
		    Helper.AddCoin (bar.m_rewardGold);
        }

        //change bar invisible
        bar.m_rewardButton.gameObject.SetActive (false);
        bar.m_checkMark.SetActive (true);
        Color c = bar.m_barImg.color;
        c.a = 0;
        bar.m_barImg.color = c;
        bar.m_text.text = GetRewardCoinDesc (bar.m_rewardGold);
        bar.m_text.color = Color.green;
        
        AudioManager.Instance().Play (m_coinSFX, transform);
        m_coinVFX.gameObject.SetActive(true);
        m_coinVFX.Play(true);

        if (bar.m_counter != null) {
            // Marking the counter makes any later RefreshView show this bar as claimed instead of
            // offering the reward again.
            bar.m_counter.IsGetRewards = true;
        }

        // Each click lowers the count once; when it reaches zero or below, Next becomes available.
        --m_rewardsNum;
        if (m_rewardsNum <= 0) {
            m_nextButton.gameObject.SetActive (true);
        }
    }

    public void OnClickBtnNext () {
        // Unity defers the destruction to the end of the frame, so the game-over screen still
        // loads from this call.
        Destroy (gameObject);

        ShowUIGameOver ();
    }

    private string GetRewardCoinDesc (int coinNum) {
        // Fills the localized coin-reward template with the amount as a string.
        return string.Format(TextHelper.Text("TXT_GET_REWARDS_COINS"), coinNum.ToString());
    }
}
