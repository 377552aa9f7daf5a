using UnityEngine;

/// <summary>
/// Base of the scene managers: Instance() gives the live component, or a new object named after T
/// carrying a new one (also when the last one was destroyed).
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance()
	{
		if (m_instance == null)
		{
			// The object stays inactive while the component is added, so an Awake that asks for
			// Instance() again finds this one instead of making a second.
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			m_instance = go.AddComponent<T>();
			go.SetActive(true);
		}
		return m_instance;
	}
}
