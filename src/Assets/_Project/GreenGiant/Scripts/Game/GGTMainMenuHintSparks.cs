/*
 * Controls four corner spark particle systems and plays them in a timed sequence. Init scales each
 * system's speed, size and emission rate to the screen width. StartSparks schedules each corner
 * through DelayCall and keeps the returned IDs so InterruptSparks can cancel them. StopSparks
 * halts emission on all four, and CleanUp also clears their particles and drops the list.
 */
using System.Collections.Generic;
using TelraTia.BelnoTra.Utilities;
using UnityEngine;

/// <summary>
/// Main menu hint sparks.
/// Handles sparks shooting out from 4 sides of the screen.
/// </summary>
public class GGTMainMenuHintSparks : MonoBehaviour
{
    private const float SPARK_DELAY_DURATION = 1.0f;

    [SerializeField]
    protected ParticleSystem m_LeftTopSparks = null;
    [SerializeField]
    protected ParticleSystem m_LeftBottomSparks = null;
    [SerializeField]
    protected ParticleSystem m_RightTopSparks = null;
    [SerializeField]
    protected ParticleSystem m_RightBottomSparks = null;

    private List<ParticleSystem> m_Sparks = new List<ParticleSystem>();
    /// <summary>
    /// Holds one DelayCall ID for each call scheduled in StartSparks; -1 means there is nothing to
    /// cancel.
    /// </summary>
    private int[] m_CancelIDs = new int[] { -1, -1, -1, -1, -1 };

    #region Public Methods
    public void Init()
    {
        float screenWidth = ScreenUtility.ScreenWidth;
        ParticleSystem.MainModule particleMain;
        // The reference width is 1024. A 2048-wide screen gives scale 2, doubling start speed,
        // start size on each axis and emission rate, and a 512-wide screen halves them.
        float scale = screenWidth / 1024;

        // Each call appends to the list and multiplies the values again, so a second Init would
        // add duplicates and compound the scaling.
        m_Sparks.Add(m_LeftTopSparks);
        m_Sparks.Add(m_LeftBottomSparks);
        m_Sparks.Add(m_RightTopSparks);
        m_Sparks.Add(m_RightBottomSparks);

        for (int i = 0; i < m_Sparks.Count; i++)
        {
            ParticleSystem system = m_Sparks[i];
            particleMain = system.main;

            // Make sparks move faster
            ParticleSystem.MinMaxCurve speed = particleMain.startSpeed;
            // Only constantMin and constantMax are scaled, so curve-based settings keep their
            // original values.
            speed.constantMin *= scale;
            speed.constantMax *= scale;
            particleMain.startSpeed = speed;

            // Make sparks appear bigger
            ParticleSystem.MinMaxCurve sizeX = particleMain.startSizeX;
            sizeX.constantMin *= scale;
            sizeX.constantMax *= scale;
            particleMain.startSizeX = sizeX;

            ParticleSystem.MinMaxCurve sizeY = particleMain.startSizeY;
            sizeY.constantMin *= scale;
            sizeY.constantMax *= scale;
            particleMain.startSizeY = sizeY;

            ParticleSystem.MinMaxCurve sizeZ = particleMain.startSizeZ;
            sizeZ.constantMin *= scale;
            sizeZ.constantMax *= scale;
            particleMain.startSizeZ = sizeZ;

            // Increase rate of sparks flying
            ParticleSystem.EmissionModule emission = system.emission;
            ParticleSystem.MinMaxCurve rateOverTime = emission.rateOverTime;
            // The rate constant is scaled too, so 20 per second becomes 40 at scale 2.
            rateOverTime.constant *= scale;
            emission.rateOverTime = rateOverTime;
        }
    }

    public void CleanUp()
    {
        m_LeftTopSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LeftBottomSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_RightTopSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_RightBottomSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        m_Sparks.Clear();
        // The list is null after this, so Init cannot run again without throwing.
        m_Sparks = null;
    }

    public void StopSparks()
    {
        m_LeftTopSparks.Stop();
        m_LeftBottomSparks.Stop();
        m_RightTopSparks.Stop();
        m_RightBottomSparks.Stop();
    }

    public void StartSparks()
    {
        // Starts clockwise from the top left, one second apart: left top at 1 s, right top at 2 s,
        // right bottom at 3 s and left bottom at 4 s. All four stop at 6 s.
        m_CancelIDs[0] = DelayCall.BySeconds(SPARK_DELAY_DURATION, StartLeftTopSparks);
        m_CancelIDs[1] = DelayCall.BySeconds(SPARK_DELAY_DURATION * 2, StartRightTopSparks);
        m_CancelIDs[2] = DelayCall.BySeconds(SPARK_DELAY_DURATION * 3, StartRightBottomSparks);
        m_CancelIDs[3] = DelayCall.BySeconds(SPARK_DELAY_DURATION * 4, StartLeftBottomSparks);
        m_CancelIDs[4] = DelayCall.BySeconds(SPARK_DELAY_DURATION * 6, StopSparks);
    }

    public void InterruptSparks()
    {
        // Cancels every stored ID and resets it to -1. Systems that are already playing keep
        // emitting until StopSparks runs.
        for (int i = 0; i < m_CancelIDs.Length; i++)
        {
            if (m_CancelIDs[i] > -1)
            {
                DelayCall.CancelWithID(m_CancelIDs[i]);
                m_CancelIDs[i] = -1;
            }
        }
    }
    #endregion

    #region Private Methods
    private void StartLeftTopSparks()
    {
        m_LeftTopSparks.Play();
    }

    private void StartLeftBottomSparks()
    {
        m_LeftBottomSparks.Play();
    }

    private void StartRightTopSparks()
    {
        m_RightTopSparks.Play();
    }

    private void StartRightBottomSparks()
    {
        m_RightBottomSparks.Play();
    }
    #endregion
}
