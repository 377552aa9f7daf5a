using UnityEngine;

public class SubjectManager : SingletonBehaviour<SubjectManager>
{
	/// <summary>
	/// The one T on this object, added on first ask.
	/// </summary>
	public T GetSubject<T>() where T : Subject
	{
		T subject = GetComponent<T>();
		if (subject == null)
		{
			subject = gameObject.AddComponent<T>();
		}
		return subject;
	}
}
