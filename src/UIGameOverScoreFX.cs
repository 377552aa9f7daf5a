/*
 * Plays the attached particle system, then after a fixed 0.5 s Invoke passes this GameObject to
 * the stored callback.
 */
using UnityEngine;

public class UIGameOverScoreFX : MonoBehaviour
{
	System.Action<GameObject> callback;

	public void Play (System.Action<GameObject> callback)
	{
		this.callback = callback;
		ParticleSystem particleSystem = GetComponent<ParticleSystem> ();
		particleSystem.Play ();
        
		Invoke ("PlayOver", 0.5f);
	}

	public void PlayOver ()
	{
		if (callback != null) {
			callback (this.gameObject);
		}

	}
}
