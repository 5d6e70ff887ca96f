/*
 * Base for a train's boost effect. Subclasses report their boost kind through BoostType. Starting
 * or stopping the effect also starts or cancels the train's speed-lines effect through the train's
 * VFX controller, when m_PlaySpeedLines is set. TrainTiltVFX reads OverrideTiltInCurves to keep
 * the train level in curves while this boost runs.
 */
using UnityEngine;

/// <summary>
/// Script that handles the VFX and behavior for the train boost
/// </summary>
public abstract class TrainBoostVFX : BaseTrainVFX
{
    public enum eBoostAnchor
    {
        DEFAULT = 0,
        FIRE_BOOST_LEFT_WHEEL,
        FIRE_BOOST_RIGHT_WHEEL
    }

    /// <summary>
    /// Defaults to GameEnums.eBoostTypes.NONE
    /// </summary>
    public virtual GameEnums.eBoostTypes BoostType { get { return GameEnums.eBoostTypes.NONE; } }

    /// <summary>
    /// When set, TrainTiltVFX turns tilting off when this boost starts, and keeps it off at curve
    /// changes while this boost is active.
    /// </summary>
    [SerializeField]
    protected bool m_OverrideTiltInCurves = false;
    public bool OverrideTiltInCurves { get { return m_OverrideTiltInCurves; } }

    [SerializeField]
    protected bool m_OverrideSpeedLinesGradient = false;
    public bool OverrideSpeedLinesGradient { get { return m_OverrideSpeedLinesGradient; } }

    [SerializeField]
    protected Gradient m_BoostSpeedLinesGradient;
    public Gradient BoostSpeedLinesGradient { get { return m_BoostSpeedLinesGradient; } }

    [SerializeField]
    protected bool m_PlaySpeedLines = true;

    public override void StartVFX(float duration)
    {
        base.StartVFX(duration);

        // Speed lines are started with the boost's own duration.
        if (m_PlaySpeedLines && m_TrainVisual != null)
        {
            m_TrainVisual.TrainVFXController.PlayTrainVFX(TrainVFXController.eTrainVFX.SPEED_LINES, duration);
        }
    }

    public override void StopVFX()
    {
        base.StopVFX();

        if (m_PlaySpeedLines && m_TrainVisual != null)
        {
            m_TrainVisual.TrainVFXController.CancelTrainVFX(TrainVFXController.eTrainVFX.SPEED_LINES);
        }
    }

    public virtual void CancelStuntAnimation() { }
}
