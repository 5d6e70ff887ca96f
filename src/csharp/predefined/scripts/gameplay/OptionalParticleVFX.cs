/*
 * Plays or stops a list of particle systems according to the choice the base class makes in
 * Initialize. Activate and Deactivate each run the base step first. They then call PlayParticles
 * with true or false, which walks the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionalParticleVFX : OptionalVFX
{
    #region Parameters
    [SerializeField]
    protected List<ParticleSystem> m_OptionalParticleSystems = new List<ParticleSystem>();
    #endregion

    #region Properties

    #endregion

    #region External Methods
    #endregion

    #region Internal Methods

    protected override void Activate()
    {
        base.Activate();

        PlayParticles(true);
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        PlayParticles(false);
    }

    /// <summary>
    /// An empty list makes this a no-op.
    /// </summary>
    protected void PlayParticles(bool play)
    {

        for (int i = 0; i < m_OptionalParticleSystems.Count; i++)
        {
            if (play)
            {
                m_OptionalParticleSystems[i].Play();
            }
            else
            {
                m_OptionalParticleSystems[i].Stop();
            }
        }
    }
    #endregion
    #region Events And Callbacks

    #endregion
}
