/*
 * Notify raises OnNotify to whoever subscribed; each empty subclass below is its own component
 * type, so SubjectManager.GetSubject keeps one of each on its object.
 */
using System;
using UnityEngine;

/// <summary>
/// A value's observers: whoever changes the value calls Notify.
/// </summary>
public class Subject : MonoBehaviour
{
	public event Action OnNotify;

	public void Notify()
	{
		// With no subscribers the event is null, and Notify does nothing.
		if (OnNotify != null)
		{
			OnNotify();
		}
	}
}

public class LoadingSubject : Subject { }
public class LoadingCompletedSubject : Subject { }
public class ScoreChangedSubject : Subject { }
public class CoinGoldChangedSubject : Subject { }
public class CoinSliverChangedSubject : Subject { }
public class CoinCopperChangedSubject : Subject { }
public class CoinChangedSubject : Subject { }
public class KeyChangedSubject : Subject { }
public class SubjectUnlockedRoomsNumberChange : Subject { }
public class SubjectLoadingCharacter : Subject { }
