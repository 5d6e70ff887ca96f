/*
 * Animates the local height of a follow-target anchor with a DOTween ease driven by a pause-aware
 * timer. Init hooks the timer callbacks and records the anchor's starting height. Each transition
 * eases from the current height to a target, and completion snaps to the exact target. Reset stops
 * any transition and snaps back to the recorded height.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;

//----------------------------------------------------------------------------------------------
/// TrainHeightController is a lightweight class that manages the height of the train object relative to its spline.
//----------------------------------------------------------------------------------------------
public class TrainHeightController : MonoBehaviour
{
    [SerializeField]
    protected Transform m_TrainFollowTargetAnchor;
    
    private Timer                       m_HeightTransitionTimer = new Timer(0, false);
    /// <summary>
    /// Replaced in Init by the anchor's real starting height; Reset and ResetHeightTransition
    /// return to it.
    /// </summary>
    private float                       m_InitialHeight         = 15.0f;
    private float                       m_LerpStartHeight       = 15.0f;
    private float                       m_TargetHeight          = 15.0f;
    private DG.Tweening.Ease            m_CurrentEase           = DG.Tweening.Ease.Linear;
    private DG.Tweening.EaseFunction    m_CurrentEaseFunction;

    private void Update()
    {
        m_HeightTransitionTimer.Update();
    }

    public void Init()
    {
        m_HeightTransitionTimer.IsHandlingPauseManager  = true;
        // Assigned with =, so calling Init again replaces the callbacks rather than stacking them.
        m_HeightTransitionTimer.m_OnUpdate              = OnHeightTimerUpdate;
        m_HeightTransitionTimer.m_OnDone                = OnHeightTimerDone;

        m_InitialHeight = m_TrainFollowTargetAnchor.localPosition.y;
    }

    public void Reset()
    {
        m_HeightTransitionTimer.Stop();

        Vector3 targetPosition = m_TrainFollowTargetAnchor.localPosition;
        targetPosition.y = m_InitialHeight;
        m_TrainFollowTargetAnchor.localPosition = targetPosition;
    }

    //-------------------------------------------------------------------
    /// Starts a height transition over the provided duration with the given DOTween ease.
    //-------------------------------------------------------------------
    public void StartHeightTransition(float duration, DG.Tweening.Ease ease, float targetHeight)
    {
        m_TargetHeight = targetHeight;
        
        m_LerpStartHeight = m_TrainFollowTargetAnchor.localPosition.y;

        // When the anchor is already at the target, the timer is not started, though the new
        // target is still stored.
        if (!Mathf.Approximately(m_LerpStartHeight, m_TargetHeight))
        {
            m_CurrentEase         = ease;
            m_CurrentEaseFunction = EaseManager.ToEaseFunction(ease);

            m_HeightTransitionTimer.Start(duration);
        }
    }
    
    public void ResetHeightTransition(float duration, DG.Tweening.Ease ease)
    {
        StartHeightTransition(duration, ease, m_InitialHeight);
    }
    

    protected void OnHeightTimerUpdate()
    {
        float time = m_HeightTransitionTimer.Ratio;
        
        // With a duration of 1, the timer's ratio is used directly as the ease time, so the result
        // is the eased fraction of the way.
        float easedTime = EaseManager.Evaluate(m_CurrentEase, m_CurrentEaseFunction, time, 1f, 0f, 0f);
        // Mathf.Lerp clamps its fraction to 0..1, so eases that overshoot are flattened at the
        // ends. Example: start 15, target 5 and eased 0.5 give 10.
        float lerpHeight = Mathf.Lerp(m_LerpStartHeight, m_TargetHeight, easedTime);

        Vector3 targetPosition = m_TrainFollowTargetAnchor.localPosition;
        targetPosition.y = lerpHeight;
        m_TrainFollowTargetAnchor.localPosition = targetPosition;
    }

    protected void OnHeightTimerDone()
    {
        Vector3 targetPosition = m_TrainFollowTargetAnchor.localPosition;
        // Snaps exactly to the target so the final height does not depend on the last frame's
        // ratio.
        targetPosition.y = m_TargetHeight;
        m_TrainFollowTargetAnchor.localPosition = targetPosition;
    }
}
