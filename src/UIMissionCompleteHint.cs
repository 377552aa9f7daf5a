using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Mission-complete notices play one at a time in arrival order, each shown for 1.5 s.
/// </summary>
public class UIMissionCompleteHint : MonoBehaviour
{
	[SerializeField]
	private Text m_missionText;

    [SerializeField]
    private Animator m_anim;

    private Queue<string> m_msgQueue;
    private bool m_isOnAnim = false;


    void Awake ()
    {
        m_msgQueue = new Queue<string> ();
        m_isOnAnim = false;
    }

    void OnDisable()
    {
        // Queued notices are dropped when the object is disabled, so they do not play on the next
        // enable; disabling also stops the coroutine, so the next notice starts a new one.
        m_msgQueue.Clear ();
        m_isOnAnim = false;
    }


    public void ShowWithInfo (string msg)
    {
        m_msgQueue.Enqueue (msg);

        // A single coroutine drains the queue; new messages join it instead of starting another
        // run.
        if (!m_isOnAnim)
        {
            StartCoroutine ("StartAnim");
        }
    }

    IEnumerator StartAnim ()
    {
        float time = 1.5f;
        string animName = "Reset";

        // The flag stays set until the queue is empty, including messages added while one is
        // showing.
        m_isOnAnim = true;
        while (m_msgQueue.Count > 0)
        {
            string msg = m_msgQueue.Dequeue ();

            m_missionText.text = msg;
            m_anim.Play (animName);

            yield return new WaitForSeconds (time);
        }
        m_isOnAnim = false;
    }
}
