/*
 * Starts the star explosion particle system and, on clean-up, stops it along with its children,
 * clearing particles already emitted.
 */
using UnityEngine;

public class GGTLoadingExplosionParticlesVFX : MonoBehaviour
{
    [SerializeField] protected ParticleSystem m_ExplosionStarParticle;

    public void Play()
    {
        m_ExplosionStarParticle.Play();
    }

    public void CleanUp()
    {
        m_ExplosionStarParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }
}
