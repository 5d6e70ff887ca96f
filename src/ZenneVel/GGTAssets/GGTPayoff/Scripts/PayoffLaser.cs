/*
 * Full-screen payoff laser made of a pink laser particle and four spark emitters inside a
 * container. Init moves the container one screen width to the left and scales the laser and sparks
 * to the screen width. StartLaser plays the sound and laser and tweens the container back to local
 * X 0, starting the left sparks when the tween begins and the right sparks when it ends. StopLaser
 * lets particles die out; CleanUp kills the tween and clears the particles at once.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using TelraTia.BelnoTra.Utilities;

public class PayoffLaser : MonoBehaviour
{
    private const float CONTAINER_MOVEMENT_DURATION = 0.5f;


    [SerializeField]
    protected Transform m_ParticleContainer = null;

    [SerializeField]
    protected ParticleSystem m_PinkLaserParticle = null;

    [SerializeField]
    protected ParticleSystem m_YellowLaserParticle = null;

    [SerializeField]
    protected ParticleSystem m_LeftTopSparks = null;

    [SerializeField]
    protected ParticleSystem m_LeftBottomSparks = null;

    [SerializeField]
    protected ParticleSystem m_RightTopSparks = null;

    [SerializeField]
    protected ParticleSystem m_RightBottomSparks = null;

    [Header("Audio")]
    [SerializeField]
    protected AudioClip m_LaserSFX = null;


    private List<ParticleSystem> m_Sparks = new List<ParticleSystem>();
    /// <summary>
    /// Kept so CleanUp can kill the sweep if it is still running.
    /// </summary>
    private Tweener m_ContainerMovementTweener = null;


    // Init -------------------------------------------------------------------
    public void Init()
    {  
        // StartLaser tweens the container to local X 0, so a container placed at 0 first jumps one
        // screen width to the left and later sweeps back across the whole screen.
        float screenWidth = ScreenUtility.ScreenWidth;

        // getting parent out of screen
        m_ParticleContainer.transform.localPosition -= Vector3.right * screenWidth;


        // Setting the width of the laser
        // STRETCH HORIZONTAL   (for laser but doesn't work for sparks)
        ParticleSystem.MainModule laserMain = m_PinkLaserParticle.main;
        // The laser is 100 units wider than the screen; on a 1024-wide screen its start width is
        // 1124.
        laserMain.startSizeX = screenWidth + 100f; 

        laserMain = m_YellowLaserParticle.main;
        laserMain.startSizeX = screenWidth + 100f;


        // taking sparks into account
        float particleSizeRatio = screenWidth / 1024f; // default horizontal size

        // Sparks scale by screenWidth / 1024. A 2048-wide screen gives 2, doubling start speed,
        // X/Y/Z start size and emission rate; a 1024-wide screen leaves them as authored. A second
        // Init would add the four emitters again and scale them again, and after CleanUp m_Sparks
        // is null, so Init has to run once, before CleanUp.
        m_Sparks.Add(m_LeftTopSparks);
        m_Sparks.Add(m_LeftBottomSparks);
        m_Sparks.Add(m_RightTopSparks);
        m_Sparks.Add(m_RightBottomSparks);

        for (int i = 0; i < m_Sparks.Count; i++)
        {
            ParticleSystem sparks = m_Sparks[i];
            ParticleSystem.MainModule sparksMain = sparks.main;
            ParticleSystem.MinMaxCurve sparksCurve;

            // Moving them towards the center
            sparksCurve = sparksMain.startSpeed;
            sparksCurve.constantMin *= particleSizeRatio;
            sparksCurve.constantMax *= particleSizeRatio;
            // MinMaxCurve is a struct, so each curve is read, changed and assigned back; changing
            // the copy alone would have no effect.
            sparksMain.startSpeed = sparksCurve;

            // STRETCH HORIZONTAL
            sparksCurve = sparksMain.startSizeX;
            sparksCurve.constantMin *= particleSizeRatio;
            sparksCurve.constantMax *= particleSizeRatio;
            sparksMain.startSizeX = sparksCurve;

            // STRETCH VERTICAL
            sparksCurve = sparksMain.startSizeY;
            sparksCurve.constantMin *= particleSizeRatio;
            sparksCurve.constantMax *= particleSizeRatio;
            sparksMain.startSizeY = sparksCurve;

            // STRETCH DEPTH
            sparksCurve = sparksMain.startSizeZ;
            sparksCurve.constantMin *= particleSizeRatio;
            sparksCurve.constantMax *= particleSizeRatio;
            sparksMain.startSizeZ = sparksCurve;

            // emittion rate (number of particles)
            ParticleSystem.EmissionModule sparksEmission = sparks.emission;
            sparksCurve = sparksEmission.rateOverTime;
            // Emission scales its single constant. For example, a rate of 30 per second becomes 60
            // on a 2048-wide screen.
            sparksCurve.constant *= particleSizeRatio;
            sparksEmission.rateOverTime = sparksCurve;
        }
    }

    // CleanUp ----------------------------------------------------------------
    public void CleanUp()
    {
        if (m_ContainerMovementTweener != null)
        {
            m_ContainerMovementTweener.Kill();
        }

        // StopEmittingAndClear removes live particles at once, unlike the plain Stop(true) in
        // StopLaser.
        m_PinkLaserParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LeftTopSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LeftBottomSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_RightTopSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_RightBottomSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        m_Sparks.Clear();
        m_Sparks = null;
    }

    // Start and stop ---------------------------------------------------------
    public void StartLaser(float delay = 0)
    {
        // With no clip assigned the sound is skipped, but the laser and sweep still run.
        if (m_LaserSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_LaserSFX);
        }


        // The pink laser plays at once while the sweep waits for the delay. OnStart fires after
        // the delay and starts the left sparks; OnComplete fires after the 0.5 s InExpo move and
        // starts the right ones.
        m_PinkLaserParticle.Play();

        // moving laser from left to right
        m_ContainerMovementTweener = m_ParticleContainer.DOLocalMoveX(0, CONTAINER_MOVEMENT_DURATION).SetEase(Ease.InExpo).SetDelay(delay).
                                                        OnStart(StartLeftSparks).
                                                        OnComplete(StartRightSparks);
    }

    public void StopLaser()
    {
        // Stop(true) halts emission on each system and its children but lets existing particles
        // live out their lifetime.
        m_PinkLaserParticle.Stop(true);
        m_LeftTopSparks.Stop(true);
        m_LeftBottomSparks.Stop(true);
        m_RightTopSparks.Stop(true);
        m_RightBottomSparks.Stop(true);
    }

    protected void StartLeftSparks()
    {
        m_LeftTopSparks.Play();
        m_LeftBottomSparks.Play();
    }

    protected void StartRightSparks()
    {
        m_RightTopSparks.Play();
        m_RightBottomSparks.Play();
    }
}
