using System;
using UnityEngine;

/// <summary>
/// Gives a screen its own ambient light while it is shown, and puts the previous one back after.
/// </summary>
public class AmbientLightController : MonoBehaviour
{
	[Serializable]
	public class AmbientLight
	{
		[SerializeField] private Color m_AmbientColor = Color.white;
		[SerializeField] private float m_AmbientIntensity = 1f;

		public void SaveCurrentSceneAmbientLightSetttings()
		{
			m_AmbientColor = RenderSettings.ambientLight;
			m_AmbientIntensity = RenderSettings.ambientIntensity;
		}

		public void ApplyAmbientLight()
		{
			RenderSettings.ambientLight = m_AmbientColor;
			RenderSettings.ambientIntensity = m_AmbientIntensity;
		}
	}

	[SerializeField] private AmbientLight m_AmbientLight = new AmbientLight();

	private AmbientLight m_PreviousAmbientLight = null;

	public void Initialize()
	{
		m_PreviousAmbientLight = new AmbientLight();
		m_PreviousAmbientLight.SaveCurrentSceneAmbientLightSetttings();
		m_AmbientLight.ApplyAmbientLight();
	}

	public void CleanUp()
	{
		if (m_PreviousAmbientLight != null)
		{
			m_PreviousAmbientLight.ApplyAmbientLight();
			m_PreviousAmbientLight = null;
		}
	}
}
