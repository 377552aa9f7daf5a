/*
 * Each time it is enabled, shows the play button and shows the spin button only while
 * TutorialManager.IsTeachSkill is true.
 */
using UnityEngine;

public class UIPopupNewChar : MonoBehaviour {
    public GameObject btnPlay;
    public GameObject btnSpin;

    void OnEnable() {
        btnPlay.SetActive(true);
        btnSpin.SetActive(TutorialManager.IsTeachSkill);
    }
}
