/// <summary>
/// One instance per plain class, made on first ask.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T m_instance;

	public static T Instance()
	{
		if (m_instance == null)
		{
			m_instance = new T();
		}
		return m_instance;
	}
}
