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
	[SerializeField] private Light m_MainLight = null;

	private AmbientLight m_PreviousAmbientLight = null;

	public Light MainLight { get { return m_MainLight; } }
	public AmbientLight PreviousAmbientLight { get { return m_PreviousAmbientLight; } }

	// Whether CleanUp puts the previous ambient light back (a screen that takes it over sets this off)
	public bool RevertToPreviousAmbientLightOnCleanUp { get; set; } = true;

	public void Initialize()
	{
		m_PreviousAmbientLight = new AmbientLight();
		m_PreviousAmbientLight.SaveCurrentSceneAmbientLightSetttings();
		m_AmbientLight.ApplyAmbientLight();
	}

	public void CleanUp()
	{
		// Restores the ambient light that was in place before Initialize
		if (m_PreviousAmbientLight != null && RevertToPreviousAmbientLightOnCleanUp)
		{
			m_PreviousAmbientLight.ApplyAmbientLight();
			m_PreviousAmbientLight = null;
		}
	}
}
