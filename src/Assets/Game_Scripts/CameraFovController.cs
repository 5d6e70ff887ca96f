/*
 * Animates the field-of-view range of a set of Cinemachine follow-zoom extensions together. Init
 * records the first camera's min/max FOV as the baseline and attaches the timer callbacks.
 * StartFovTransition clamps the target to a per-track ceiling, takes the first camera's current
 * range as the start, and starts the timer, which Update advances every frame. On each timer
 * update every camera gets the eased interpolation, and on completion they all snap to the exact
 * target. Init has to run before any transition so the callbacks are attached.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Easing;

public class CameraFovController : MonoBehaviour
{
    #region Structs And Classes
    #endregion

    #region Delegates
    #endregion

    #region Constants
    #endregion

    #region Unity Inspector Variables

    [SerializeField] protected List<CinemachineFollowZoom> m_CamerasFOV = null;
    #endregion

    #region Static Readonly Variables
    /// <summary>
    /// Upper FOV bound for each track type, applied to both the min and max targets. A track type
    /// missing from this table makes the indexer in StartFovTransition throw KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<int, float> s_MaxFovPerTrackDictionary = new Dictionary<int, float>{
        {(int)GameEnums.eTrackTypes.NONE, 115},
        {(int)GameEnums.eTrackTypes.FUNNEL_TUNNEL, 115},
        {(int)GameEnums.eTrackTypes.DARING_DOCKS, 100},
        {(int)GameEnums.eTrackTypes.CHILLY_CASTLE, 75},
        {(int)GameEnums.eTrackTypes.ROARING_FALLS, 75}
    };
    #endregion

    #region Public Variables
    #endregion

    #region Protected Variables
    #endregion

    #region Private Variables
    private EaseFunction m_CurrentEaseFunction = null;
    private Timer m_FovTimer = new Timer(0f);
    private float m_InitialMinFOV = 62f;
    private float m_InitialMaxFOV = 70f;
    private float m_LerpStartMinFOV = 62f;
    private float m_LerpStartMaxFOV = 70f;
    private float m_TargetMinFOV = 62f;
    private float m_TargetMaxFOV = 70f;
    private Ease m_CurrentEase = Ease.Linear;
    #endregion

    #region Getters & Setters
    #endregion

    #region Unity Methods

    private void Update()
    {
        m_FovTimer.Update();
    }

    #endregion

    #region Public Methods

    public void Init()
    {
        m_FovTimer.IsHandlingPauseManager = true;
        m_FovTimer.m_OnUpdate = OnFovTimerUpdate;
        m_FovTimer.m_OnDone = OnFovTimerDone;

        if(m_CamerasFOV.Count > 0)
        {
            m_InitialMinFOV = m_CamerasFOV[0].m_MinFOV;
            m_InitialMaxFOV = m_CamerasFOV[0].m_MaxFOV;
        }
    }

    public void Reset()
    {
        m_FovTimer.Stop();

        for (int i = 0; i < m_CamerasFOV.Count; ++i)
        {
            m_CamerasFOV[i].m_MinFOV = m_InitialMinFOV;
            m_CamerasFOV[i].m_MaxFOV = m_InitialMaxFOV;
        }
    }

    public void StartFovTransition(float duration, Ease ease, float targetMinFOV, float targetMaxFOV)
    {
        m_TargetMinFOV = targetMinFOV;
        m_TargetMaxFOV = targetMaxFOV;

        // Example: a requested max of 90 on a track capped at 75 is clamped to 75. The lower bound
        // is always 0.
        float maxFov = s_MaxFovPerTrackDictionary[(int)ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID];
        m_TargetMinFOV = Mathf.Clamp(m_TargetMinFOV, 0, maxFov);
        m_TargetMaxFOV = Mathf.Clamp(m_TargetMaxFOV, 0, maxFov);

        if (m_CamerasFOV.Count > 0)
        {
            // Only the first camera is read here. Every camera is then driven from this one start
            // range, so they end in step even if they started apart.
            m_LerpStartMinFOV = m_CamerasFOV[0].m_MinFOV;
            m_LerpStartMaxFOV = m_CamerasFOV[0].m_MaxFOV;
        }

        m_CurrentEase = ease;
        m_CurrentEaseFunction = EaseManager.ToEaseFunction(ease);  //to be able to pass this on to Evaluate() method
        m_FovTimer.Start(duration);
    }

    public void ResetFovTransition(float duration, Ease ease)
    {
        StartFovTransition(duration, ease, m_InitialMinFOV, m_InitialMaxFOV);
    }
    #endregion

    #region Protected Methods

    protected void OnFovTimerUpdate()
    {
        // The timer ratio is passed as elapsed time over a duration of 1, so the ease curve turns
        // linear progress into eased progress.
        float ratio = EaseManager.Evaluate(m_CurrentEase, m_CurrentEaseFunction, m_FovTimer.Ratio, 1f, 0f, 0f);   //equation from tween.DoUpdate()
        for (int i = 0; i < m_CamerasFOV.Count; ++i)
        {
            // Mathf.Lerp clamps t to 0..1, so an ease that overshoots is cut off at the ends.
            // Example: start 62, target 80 and eased ratio 0.5 give 71.
            m_CamerasFOV[i].m_MinFOV = Mathf.Lerp(m_LerpStartMinFOV, m_TargetMinFOV, ratio);
            m_CamerasFOV[i].m_MaxFOV = Mathf.Lerp(m_LerpStartMaxFOV, m_TargetMaxFOV, ratio);
        }
    }

    protected void OnFovTimerDone()
    {
        // Writes the exact target so the final value does not depend on the last eased sample.
        for (int i = 0; i < m_CamerasFOV.Count; ++i)
        {
            m_CamerasFOV[i].m_MinFOV = m_TargetMinFOV;
            m_CamerasFOV[i].m_MaxFOV = m_TargetMaxFOV;
        }
    }
    #endregion

    #region Private Methods
    #endregion
}
