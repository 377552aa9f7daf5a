/*
 * Static entry points that load mission-related screens through UIManager and keep references to
 * what they open. One shared slot, _oPresentMissionScreen, holds the end, complete or pause
 * screen. Each method that fills it destroys the previous occupant first, so these screens replace
 * one another. The start screen and the mid-game complete tip bar are loaded once and then reused:
 * the start screen is refreshed, and the tip bar is handed completed missions to queue. The
 * complete-mission flow stages the missions and moves to the game-over screen when no completed
 * mission is pending and the game state is GAMEOVER.
 */
using UnityEngine;

public class UIMissions : MonoBehaviour {
    private static GameObject _oPresentMissionScreen;
    private static GameObject _oStartScreen;
    private static GameObject _oCompleteMissionTipBar;

    // Use this for initialization
    void Start () {
	
    }

    public static void ShowCompleteMissionTip(RoDMission completeMission) {
        // The tip bar is loaded on first use, and later completed missions are queued on the same
        // bar while it exists.
        if (_oCompleteMissionTipBar == null) {
            _oCompleteMissionTipBar = UIManager.Instance().LoadUI("Missions/CompleteMidGameScreen");
        }
        if (_oCompleteMissionTipBar != null) {
            MissionCompleteTopBar bar = _oCompleteMissionTipBar.GetComponent<MissionCompleteTopBar>();
            if (bar != null) {
                bar.EnqueueCompleteMission(completeMission);
            }
        }
    }

    public static void ShowGameoverScreen() {
        // The current mission screen is removed so that it does not remain under the game-over UI.
        if (_oPresentMissionScreen != null) {
            Destroy(_oPresentMissionScreen);
        }
        UIManager.Instance().LoadUI("UIGameOver");
    }

    public static void ShowCompeleteMissionScreen() {
        GameObject globalGO = Singleton<GameManager>.Instance().GetGlobal();
        if (globalGO) {
            MissionManager missionMngr = globalGO.GetComponent<MissionManager>();
            if (missionMngr) {
                // Peek reads the next completed mission. If none is pending and the game is over,
                // missions are staged and the game-over screen is shown; if none is pending during
                // play, nothing happens.
                RoDMission compeleteMission = missionMngr.PeekCompeleteMission();
                if (compeleteMission == null) {
                    if(GameController.Instance().GetCurrentGameState() == GameController.eGameState.GAMEOVER) {
                        missionMngr.StageMissions();
                        ShowGameoverScreen();
                    }
                }
                else {
                    if (_oPresentMissionScreen != null) {
                        Destroy(_oPresentMissionScreen);
                    }

                    _oPresentMissionScreen = UIManager.Instance().LoadUI("Missions/CompleteScreen");
                    // Places the loaded screen at the main camera's position.
                    _oPresentMissionScreen.transform.position = Camera.main.transform.position;
                }
            }
        }
    }

    public static void ShowEndScreen() {
        if (_oPresentMissionScreen != null) {
            Destroy(_oPresentMissionScreen);
        }
        _oPresentMissionScreen = UIManager.Instance().LoadUI("Missions/EndScreen");
        _oPresentMissionScreen.transform.position = Camera.main.transform.position;
    }

    public static void ShowStartScreen() {
        // The first call loads the start screen; later calls keep the same object and only refresh
        // it.
        if (_oStartScreen == null) {
            _oStartScreen = UIManager.Instance().LoadUI("Missions/StartScreen");
        }
        else {
            MissionStartScreen mss = _oStartScreen.GetComponent<MissionStartScreen>();
            if (mss != null) {
                mss.Refresh();
            }
        }
    }

    public static void ShowPauseScreen() {
        if (_oPresentMissionScreen != null) {
            Destroy(_oPresentMissionScreen);
        }
        _oPresentMissionScreen = UIManager.Instance().LoadUI("Missions/UIPauseScreen");
        // Called with no argument, RefreshView picks the mission or normal layout from
        // MissionManager.IsEnabled.
        _oPresentMissionScreen.GetComponent<UIPauseScreen>().RefreshView();
        _oPresentMissionScreen.transform.position = Camera.main.transform.position;
    }

    /// <summary>
    /// Removes the end, complete or pause screen if one is held, without opening another.
    /// </summary>
    public static void DestoryPresentScreen() {
        if (_oPresentMissionScreen != null) {
            Destroy(_oPresentMissionScreen);
        }
    }
}
