/*
 * Swings an arm transform between an inactive and an active orientation, each copied from an
 * anchor transform, using a DOTween local rotation. Init and Reset snap the arm to inactive.
 * Trigger computes a duration from the train's velocity and tweens to active, and End tweens back
 * to inactive using that same duration. Each move kills the previous tween, so at most one runs at
 * a time.
 */
using UnityEngine;

using DG.Tweening;

public class CrankyTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Fields
    [SerializeField]
    protected float m_AnimationDuration = 1f;
    /// <summary>
    /// The velocity at which the arm animation lasts exactly m_AnimationDuration.
    /// </summary>
    [SerializeField]
    protected float m_TrainVelocityUsedToSetDefaultDuration = 4f;
    [SerializeField]
    protected Transform m_ArmRotationAnchor;
    [SerializeField]
    protected Transform m_ArmActiveAnchor;
    [SerializeField]
    protected Transform m_ArmInactiveAnchor;
    #endregion

    #region Internal
    protected Tweener m_RotationTweener;
    /// <summary>
    /// Set on each Trigger and reused by the tween that End starts.
    /// </summary>
    protected float m_CurrentAnimationDuration = 1f;
    #endregion

    #region Monobehaviour
    protected void OnDestroy()
    {
        // Killing the tween on destroy stops it from going on rotating the arm's transform.
        if (m_RotationTweener != null)
        {
            m_RotationTweener.Kill();
            m_RotationTweener = null;
        }
    }
    #endregion

    #region Init
    public override void Init(TrackAttachedEvent trackAttachedEvent)
    {
        base.Init(trackAttachedEvent);

        MoveTowardInactivePosition(true);
    }

    public override void Reset()
    {
        base.Reset();

        MoveTowardInactivePosition(true);
    }
    #endregion

    #region Event Overrides 
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
        m_CurrentAnimationDuration = CalculateDurationForCurrentVelocity(trainController);

        MoveTowardActivePosition(false);
    }
    
    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);

        MoveTowardInactivePosition(false);
    }
    #endregion

    #region Utility
    protected float CalculateDurationForCurrentVelocity(TrainController trainController)
    {
        // Duration is inversely proportional to velocity. With duration 1 at reference velocity 4,
        // a train at 8 gets 1 * 4 / 8 = 0.5 seconds and a train at 2 gets 2 seconds.
        return m_AnimationDuration * m_TrainVelocityUsedToSetDefaultDuration / trainController.CurrentVelocity;
    }
    protected void MoveTowardActivePosition(bool snap)
    {
        // Any running tween is killed first, so two tweens never drive the same rotation at once.
        if (m_RotationTweener != null)
        {
            m_RotationTweener.Kill();
            m_RotationTweener = null;
        }

        if (snap)
        {
            m_ArmRotationAnchor.localEulerAngles = m_ArmActiveAnchor.localEulerAngles;
        }
        else
        {
            m_RotationTweener = m_ArmRotationAnchor.DOLocalRotate(m_ArmActiveAnchor.localEulerAngles, m_CurrentAnimationDuration).SetEase(Ease.InOutQuad);
        }
    }
    protected void MoveTowardInactivePosition(bool snap)
    {
        if (m_RotationTweener != null)
        {
            m_RotationTweener.Kill();
            m_RotationTweener = null;
        }

        if (snap)
        {
            m_ArmRotationAnchor.localEulerAngles = m_ArmInactiveAnchor.localEulerAngles;
        }
        else
        {
            m_RotationTweener = m_ArmRotationAnchor.DOLocalRotate(m_ArmInactiveAnchor.localEulerAngles, m_CurrentAnimationDuration).SetEase(Ease.InOutQuad);
        }
    }
    #endregion
}
