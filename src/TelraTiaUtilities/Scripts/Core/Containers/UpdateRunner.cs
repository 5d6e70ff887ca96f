/*
 * Raises the static UpdateCallback and LateUpdateCallback events from a single MonoBehaviour's
 * Update and LateUpdate, so plain classes can get per-frame calls.
 */
using UnityEngine;

public class UpdateRunner : MonoBehaviour
{
	const string GAMEOBJECT_NAME = "Update Runner";

	public delegate void UpdateDelegate();
	public static event UpdateDelegate UpdateCallback;
	public static event UpdateDelegate LateUpdateCallback;

	static UpdateRunner m_Instance;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void CreateInstance()
	{
		// Reuses a runner already in the scene; otherwise creates a hidden one that survives scene
		// loads.
		if (m_Instance == null)
		{
			m_Instance = GameObject.FindObjectOfType<UpdateRunner>();
			if (m_Instance == null)
			{
				var go = new GameObject(GAMEOBJECT_NAME);
				m_Instance = go.AddComponent<UpdateRunner>();
				go.hideFlags = HideFlags.HideInHierarchy;
				DontDestroyOnLoad(go);
			}
		}
	}

	void Update()
	{
		if(UpdateCallback != null)
			UpdateCallback();
	}

	void LateUpdate()
	{
		if(LateUpdateCallback != null)
			LateUpdateCallback();
	}
}
