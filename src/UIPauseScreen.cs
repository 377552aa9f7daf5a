using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public class UIPauseScreen : MonoBehaviour {


    [SerializeField]
    private MissionInfoBar[] m_barList;

    [SerializeField]
    private GameObject m_missionInfoNode;

    [SerializeField]
    private GameObject m_resumeBtn;

    [SerializeField]
    private GameObject m_homeBtn;

    Vector3 m_homebtn_initPos = new Vector3 (0, 70, 0);
    Vector3 m_resumebtn_initPos = new Vector3(0, -70, 0);

    Vector3 m_homebtn_missionPos = new Vector3 (-160, -210, 0);
    Vector3 m_resumebtn_missionPos = new Vector3 (160, -210, 0);

    public enum PauseType {
        None,
        Normal,
        Mission,
    }

    [Serializable]
    private struct MissionInfoBar {
        public string name;
        public Text m_text;
        public GameObject m_barObj;
        public GameObject m_checkMark;
    }

    public void RefreshView (PauseType type = PauseType.None) {

        switch (type) {
            case PauseType.None:
                if (MissionManager.IsEnabled) {
                    InitMissionView ();
                }
                else {
                    InitNormalView ();
                }
                break;
            case PauseType.Normal:
                InitNormalView ();
                break;
            case PauseType.Mission:
                InitMissionView ();
                break;
        }

        m_homeBtn.SetActive(TutorialManager.IsRegularStepEnd);
        
        if (TutorialManager.IsRegularStepEnd) {
            //新手教程后显示广告。
            Singleton<ADManager>.Instance().ShowInterstitialAd();
        }
    }

    private void InitMissionView () {
        if (m_missionInfoNode) {

            //Mission Info Setup
            m_homeBtn.SetActive (true);
            m_missionInfoNode.SetActive (true);

            m_homeBtn.transform.localPosition = m_homebtn_missionPos;
            m_resumeBtn.transform.localPosition = m_resumebtn_missionPos;

            List<MissionDataCounter> counterList = MissionManager.Instance.GetCounterList ();
            for (int i = 0, size = m_barList.Length; i < size; ++i) {

                MissionInfoBar bar = m_barList [i];

                if (i < counterList.Count && counterList[i] != null) {

                    MissionDataCounter counter = counterList [i];
                    if (counter.m_id == 0) {

                        //Hit Tutorial Screen
                        
					    InitNormalView ();
                        return;
                    }

                    bar.m_barObj.SetActive (true);

                    //Change transparency
                    Image barImg = bar.m_barObj.GetComponent<Image> ();
                    Color c = barImg.color;
                    c.a = 1;

                    string counter_text = counterList [i].GetMissionDesc (MissionDataCounter.MissionDescTextStyle.Progress_White);
                    if (counter.IsComplete) {
                        
                        counter_text = counterList [i].GetMissionDesc (MissionDataCounter.MissionDescTextStyle.DESC_Green);
                        c.a = 0;
                    }
                    else if (counter.isActiveAndEnabled) { //状态栏显示最近开始的任务
                        counter_text = counterList [i].GetMissionDesc (MissionDataCounter.MissionDescTextStyle.Active);
                    }

                    barImg.color = c;
                    bar.m_checkMark.SetActive (counter.IsComplete);
                    bar.m_text.text = counter_text;
                }
                else {
                    bar.m_barObj.SetActive (false);
                }
            }
            
        }
    }

    private void InitNormalView () {
        m_homeBtn.SetActive (false);

        if (m_missionInfoNode != null) {
            m_missionInfoNode.SetActive (false);
        }
        if (m_homeBtn != null) {
            m_homeBtn.transform.localPosition = m_homebtn_initPos;
        }
        if (m_resumeBtn != null) {
            m_resumeBtn.transform.localPosition = m_resumebtn_initPos;
        }
    }

    public void ClickBtnBackInGameplay () {
        AbortMission();
        UIManager.Instance().InfoUI().isEnablePause = false;
        StatisticsAnalytics.CustomEvent("Gameplay_PlayAgain");
    }

    public void AbortMission() {
        Singleton<GameManager>.Instance().SaveAll();
        GameController.Instance().PlayAgain();
    }

    public void ClickBtnResume () {
        ClosePauseScreen ();
    }

    
    private void ClosePauseScreen () {
        if (GameController.Instance().GetCurrentGameState() == GameController.eGameState.PAUSE) {
            GameController.Instance().GameResume ();
        }
        Destroy (this.gameObject);
    }
}
