using System;

/// <summary>
/// Plain (non MonoBehaviour) singleton, created on first access.
/// The instance is set before Initialize runs, so Initialize may use Instance itself.
/// </summary>
public class Singleton<T> where T : Singleton<T>
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = (T)Activator.CreateInstance(typeof(T), true);
				m_Instance.Initialize();
			}
			return m_Instance;
		}
	}

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	protected virtual void Initialize()
	{
	}
}
