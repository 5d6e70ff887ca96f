using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: Instance finds the component in the scene or creates it on its own
/// GameObject (kept across scene loads) the first time it is asked for.
/// </summary>
public class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T>
{
	private static T m_Instance;

	private bool m_IsInitialized = false;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				T instance = FindObjectOfType<T>();

				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}

				m_Instance = instance;
				instance.InitializeOnce();
			}
			return m_Instance;
		}
	}

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	public static void PrewarmInstance()
	{
		if (Instance == null)
		{
			Debug.LogError("Could not create the instance of " + typeof(T).Name);
		}
	}

	protected virtual void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = (T)this;
			InitializeOnce();
		}
		else if (m_Instance != this)
		{
			Destroy(gameObject);
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			Clear();
			m_Instance = null;
		}
	}

	private void InitializeOnce()
	{
		if (!m_IsInitialized)
		{
			m_IsInitialized = true;
			Initialize();
		}
	}

	protected virtual void Initialize()
	{
	}

	public virtual void Clear()
	{
	}
}
