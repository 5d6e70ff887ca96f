using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CameraManager - Keeps the game's cameras by name (ManagedCamera components register theirs),
/// and hands each registered camera to the TouchManager so touches are cast through it.
/// </summary>
public class CameraManager : SingletonComponent<CameraManager>
{
	#region Constants

	/// <summary>
	/// Camera names for the main (world) camera and the GUI camera.
	/// </summary>
	private const string MAIN_CAMERA_NAME = "MainCamera";
	private const string GUI_CAMERA_NAME = "GUICamera";

	#endregion

	#region Members

	private readonly Dictionary<string, Camera> m_Cameras = new Dictionary<string, Camera>();

	#endregion

	#region Properties

	public Camera MainCamera
	{
		get { return GetCamera(MAIN_CAMERA_NAME); }
	}

	public Camera GUICamera
	{
		get { return GetCamera(GUI_CAMERA_NAME); }
	}

	#endregion

	#region Methods

	public void RegisterCamera(string cameraName, Camera camera)
	{
		m_Cameras[cameraName] = camera;
		TouchManager.Instance.AddCamera(camera);
	}

	public void UnregisterCamera(string cameraName)
	{
		Camera camera;
		if (m_Cameras.TryGetValue(cameraName, out camera))
		{
			m_Cameras.Remove(cameraName);
			if (!TouchManager.IsInstanceNull)
			{
				TouchManager.Instance.RemoveCamera(camera);
			}
		}
	}

	private Camera GetCamera(string cameraName)
	{
		Camera camera;
		m_Cameras.TryGetValue(cameraName, out camera);
		return camera;
	}

	#endregion
}
