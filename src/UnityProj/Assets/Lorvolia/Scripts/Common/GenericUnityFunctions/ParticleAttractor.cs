/*
 * Each frame while the system plays and Enabled is true, pulls the live particles toward this
 * transform's position, pulling harder as each particle ages.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
	[SerializeField]
	protected ParticleSystem m_ParticleSystem;

	[SerializeField]
	private float m_Speed = 1f;

	private ParticleSystem.Particle[] m_Particles;

	private bool m_Enabled = true;

	public bool Enabled
	{
		get
		{
			return m_Enabled;
		}
		set
		{
			m_Enabled = value;
		}
	}

	private void Update()
	{
		InitializeIfNeeded();
		if (m_ParticleSystem.isPlaying && m_Enabled)
		{
			int particles = m_ParticleSystem.GetParticles(m_Particles);
			for (int i = 0; i < particles; i++)
			{
				// Fraction of lifetime elapsed: a start of 2 s with 1.5 s remaining gives 0.25.
				// With m_Speed 2 the clamp yields 0.5, so the particle moves halfway to the target
				// this frame. At 1 or more it lands on the target.
				float lifetimeRatio = (m_Particles[i].startLifetime - m_Particles[i].remainingLifetime) / m_Particles[i].startLifetime;
				float attraction = Mathf.Clamp01(lifetimeRatio * m_Speed);
				m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, base.transform.position, attraction);
			}
			m_ParticleSystem.SetParticles(m_Particles, particles);
		}
	}

	private void InitializeIfNeeded()
	{
		if (m_ParticleSystem != null && m_Particles == null)
		{
			// The buffer is sized once from maxParticles and is not resized later.
			m_Particles = new ParticleSystem.Particle[m_ParticleSystem.main.maxParticles];
		}
	}
}
