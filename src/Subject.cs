using System;
using UnityEngine;

/// <summary>
/// A value's observers: whoever changes the value calls Notify. Handlers of destroyed objects are
/// skipped and dropped, as screens subscribe by method and are destroyed without unsubscribing.
/// </summary>
public class Subject : MonoBehaviour
{
	public event Action OnNotify;

	public void Notify()
	{
		if (OnNotify == null)
		{
			return;
		}
		foreach (Action handler in OnNotify.GetInvocationList())
		{
			UnityEngine.Object owner = handler.Target as UnityEngine.Object;
			if (!ReferenceEquals(owner, null) && owner == null)
			{
				OnNotify -= handler;
				continue;
			}
			handler();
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
