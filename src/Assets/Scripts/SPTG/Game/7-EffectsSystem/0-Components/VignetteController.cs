/*
 * Fades a renderer's tint color to a target color, either instantly or over a pause-aware timer.
 * The renderer is hidden whenever the final alpha is zero. Init must run before ChangeTo. Its
 * first run gives the renderer its own material copy, which OnDestroy destroys.
 */
using UnityEngine;

public class VignetteController : MonoBehaviour
{
	[SerializeField]
	protected Renderer m_Renderer;

	protected Material m_CachedMaterial;

	protected bool m_IsInit;

	protected Color m_InitialColor;
	protected Color m_TargetColor;

	[SerializeField]
	protected string m_ColorPropertyName = "_TintColor";

	protected Timer m_UpdateTimer = new Timer(0.0f, false);

	protected void OnDestroy()
	{
		if (m_CachedMaterial != null)
		{
			Object.Destroy(m_CachedMaterial);
			m_CachedMaterial = null;
		}
	}

	protected void Update()
	{
		if (m_UpdateTimer != null)
			m_UpdateTimer.Update();
	}

	public void Init()
	{
		if (!m_IsInit)
		{
			m_IsInit = true;

			m_CachedMaterial = new Material(m_Renderer.material);
			m_Renderer.material = m_CachedMaterial;

			m_UpdateTimer.IsHandlingPauseManager = true;
			m_UpdateTimer.m_OnUpdate = OnColorUpdate;
			m_UpdateTimer.m_OnDone = OnColorDone;
		}

		ChangeTo(Color.clear, 0f);
	}

	public void Reset()
	{
		ChangeTo(Color.clear, 0f);
	}

	/// <summary>
	/// Stops any running fade first. A zero duration sets the color at once. Otherwise the fade
	/// starts from the material's current color, so a change during a fade continues from where it
	/// stopped.
	/// </summary>
	public void ChangeTo(Color color, float easeDuration)
	{
		m_UpdateTimer.Stop();
		m_Renderer.enabled = true;

		if (easeDuration == 0f)
		{
			m_CachedMaterial.SetColor(m_ColorPropertyName, color);

			if (color.a == 0f)
				m_Renderer.enabled = false;
		}
		else
		{
			m_InitialColor = m_CachedMaterial.GetColor(m_ColorPropertyName);
			m_TargetColor = color;

			m_UpdateTimer.Start(easeDuration);
		}
	}

	protected void OnColorUpdate()
	{
		// Ratio is the timer's elapsed fraction, so the color moves linearly from the start color
		// to the target.
		m_CachedMaterial.SetColor(m_ColorPropertyName, Color.Lerp(m_InitialColor, m_TargetColor, m_UpdateTimer.Ratio));
	}

	protected void OnColorDone()
	{
		m_CachedMaterial.SetColor(m_ColorPropertyName, m_TargetColor);

		if (m_TargetColor.a == 0f)
			m_Renderer.enabled = false;
	}
}
