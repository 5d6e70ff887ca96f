/*
 * Slides a laser particle effect in from the left. Init moves the container one screen width to
 * the left and sets both laser particles to the screen width. StartLaser plays the white laser and
 * eases the container to local x 0, while StopLaser and CleanUp halt it.
 */
using UnityEngine;
using TelraTia.BelnoTra.Utilities;
using DG.Tweening;

public class GGTLoadingScreenLaser : MonoBehaviour
{
    private const float CONTAINER_MOVEMENT_DURATION = 0.5f;

    [SerializeField]
    protected Transform m_ParticleContainer = null;
    [SerializeField]
    protected ParticleSystem m_WhiteLaserParticle = null;
    [SerializeField]
    protected ParticleSystem m_YellowLaserParticle = null;
    
    private Tweener m_ContainerMovementTweener = null;
    private float m_screenSize = 0f;

    #region Public Methods
    public void Init()
    {
        m_screenSize = ScreenUtility.ScreenWidth;

        // Set the start position
        m_ParticleContainer.transform.localPosition -= Vector3.right * m_screenSize;

        // Set the particle width
        ParticleSystem.MainModule laserMain = m_WhiteLaserParticle.main;
        // Screen width plus 100, so a 1024-wide screen gives 1124.
        laserMain.startSizeX = m_screenSize + 100;

        laserMain = m_YellowLaserParticle.main;
        laserMain.startSizeX = m_screenSize + 100;
    }

    public void CleanUp()
    {
        if (m_ContainerMovementTweener != null)
        {
            m_ContainerMovementTweener.Kill();
        }

        m_WhiteLaserParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void StartLaser(float delay = 0.0f)
    {
        m_WhiteLaserParticle.Play();

        // Ends at x 0 whatever the original x was. From an original 200 on a 1024-wide screen, the
        // container moves from -824 to 0 over 0.5 s, starting slowly.
        m_ContainerMovementTweener = m_ParticleContainer.DOLocalMoveX(0, CONTAINER_MOVEMENT_DURATION).SetEase(Ease.InExpo);
    }

    public void StopLaser()
    {
        m_WhiteLaserParticle.Stop();
    }
    #endregion
}
