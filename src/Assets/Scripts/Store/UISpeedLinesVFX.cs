/*
 * Sizes and places a speed-lines particle system. It covers the whole screen in single player, or
 * one half otherwise. The class also wraps play, stop, pause and resume.
 */
using UnityEngine;
using TelraTia.BelnoTra.Utilities;

public class UISpeedLinesVFX : MonoBehaviour {
    private const float POSITION_Z = -0.5f;
    
    //Inspector variables
    [SerializeField] protected ParticleSystem m_ParticleSystem = null;

    protected void OnDestroy()
    {
        Stop();
    }
	
	/// <summary>
	/// Does nothing unless ApplicationServices exists, the optional-VFX tier is above TIER_0 and a
	/// particle system is assigned. Example: outside single player, a screen width of 1000 gives
	/// sideWidth 500 and offsetX 250, negated to -250 on the LEFT side. In single player, sideWidth
	/// is 1000 and offsetX is 0.
	/// </summary>
	public void Init (PlayerRaceUI.eRaceUISide raceSide)
	{
        if(!ApplicationServices.IsInstanceNull)
        {
            TierService.eDeviceTier tier = ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.OPTIONAL_VFX);
            if(tier > TierService.eDeviceTier.TIER_0 && m_ParticleSystem != null)
            {
                float sideWidth = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER ? ScreenUtility.ScreenWidth : ScreenUtility.ScreenWidth / 2.0f;
                float offsetX = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER ? 0.0f : sideWidth / 2.0f;
                offsetX = raceSide == PlayerRaceUI.eRaceUISide.LEFT ? -offsetX : offsetX;

                Vector3 scale = new Vector3(sideWidth, 0, ScreenUtility.ScreenHeight);
                Vector3 position = new Vector3(offsetX, 0, POSITION_Z);

                m_ParticleSystem.transform.localScale = scale;
                m_ParticleSystem.transform.position = position;
            }
        }
    }

    public void Play()
    {
        if(m_ParticleSystem != null)
        {
            m_ParticleSystem.Play();
        }
    }

    public void Stop()
    {
        if(m_ParticleSystem != null)
        {
            // Also clears particles already emitted, including those of child systems.
            m_ParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    public void Pause()
    {
        if(m_ParticleSystem != null && m_ParticleSystem.isPlaying)
        {
            m_ParticleSystem.Pause();
        }
    }

    public void Resume()
    {
        if(m_ParticleSystem != null && m_ParticleSystem.isPaused)
        {
            m_ParticleSystem.Play();
        }
    }
}
