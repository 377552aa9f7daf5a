using System;
using System.Collections;
using UnityEngine;

public static class DelayToInvoke
{
	/// <summary>
	/// For StartCoroutine: waits delay seconds (scaled time), then calls action.
	/// </summary>
	public static IEnumerator DelayToInvokeDo(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}
}
