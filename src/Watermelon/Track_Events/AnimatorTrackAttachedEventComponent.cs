/*
 * Drives a serialized Animator from track-event callbacks. Reset plays the optional init state,
 * Trigger plays the main state and End plays the end state, each only when an Animator is assigned
 * and that state's name is set. State names are turned into Animator hashes either up front in
 * Init or lazily by the id properties, with int.MaxValue meaning not yet hashed. With
 * m_SmoothTransition set, the hash goes to SetTrigger instead of Play, so the controller then
 * needs a trigger parameter with the same name as the state. Playback speed can also follow the
 * train's velocity through a float parameter.
 */
using UnityEngine;

public class AnimatorTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Constants
    protected const string ANIMATION_MULTIPLIER_PARAMETER_NAME = "SpeedMultiplier";
    #endregion

    #region Fields
    [SerializeField]
    protected Animator m_Animator;
    [SerializeField]
    protected string m_InitAnimationName;
    [SerializeField]
    protected string m_AnimationName;
    [SerializeField]
    protected string m_EndAnimationName;
    [SerializeField]
    protected bool m_SmoothTransition;
    [SerializeField]
    protected bool m_MultiplySpeedWithTrainVelocity;
    [SerializeField]
    protected string m_SpeedMultiplierParamName = ANIMATION_MULTIPLIER_PARAMETER_NAME;
    /// <summary>
    /// The multiplier meant for a train moving at m_TrainVelocityUsedToSetDefaultMultiplier. Init
    /// rescales it so that 4 becomes the reference velocity.
    /// </summary>
    [SerializeField]
    protected float m_AnimationMultiplyerAtNormalVelocity = 1f;
    [SerializeField]
    protected float m_TrainVelocityUsedToSetDefaultMultiplier = 4f;
    #endregion

    #region Internal
    /// <summary>
    /// int.MaxValue marks an id that has not been hashed yet, and the properties below hash on
    /// first read.
    /// </summary>
    protected int m_InitAnimationId = int.MaxValue;
    protected int m_AnimationId = int.MaxValue;
    protected int m_EndAnimationId = int.MaxValue;
    protected int m_SpeedMultiplierParamId = int.MaxValue;
    #endregion

    #region Init
    public int InitAnimationId
    {
        get
        {
            if(m_InitAnimationId == int.MaxValue)
            {
                m_InitAnimationId = Animator.StringToHash(m_InitAnimationName);
            }
            return m_InitAnimationId;
        }
    }
    public int AnimationId
    {
        get
        {
            if (m_AnimationId == int.MaxValue)
            {
                m_AnimationId = Animator.StringToHash(m_AnimationName);
            }
            return m_AnimationId;
        }
    }
    public int EndAnimationId
    {
        get
        {
            if(m_EndAnimationId == int.MaxValue)
            {
                m_EndAnimationId = Animator.StringToHash(m_EndAnimationName);
            }
            return m_EndAnimationId;
        }
    }
    public int SpeedMultiplierParamId
    {
        get 
        {
            if (m_SpeedMultiplierParamId == int.MaxValue)
            {
                m_SpeedMultiplierParamId = Animator.StringToHash(m_SpeedMultiplierParamName);
            }
            return m_SpeedMultiplierParamId;
        }
    }
    #endregion

    #region Event Overrides 
    public override void Init(TrackAttachedEvent trackAttachedEvent)
    {
        base.Init(trackAttachedEvent);

        // Reset the initial speed multiplier based on the default train velocity
        m_AnimationMultiplyerAtNormalVelocity *= 4f / m_TrainVelocityUsedToSetDefaultMultiplier;
        // Fixing the reference at 4 after rescaling means a repeated Init multiplies by 4 / 4 and
        // changes nothing. Example: a multiplier of 1 set for velocity 8 becomes 1 * 4 / 8 = 0.5.
        m_TrainVelocityUsedToSetDefaultMultiplier = 4f;

        if (m_Animator != null)
        {
            if(string.IsNullOrEmpty(m_InitAnimationName) == false)
            {
                m_InitAnimationId = Animator.StringToHash(m_InitAnimationName);
            }
            if (string.IsNullOrEmpty(m_AnimationName) == false)
            {
                m_AnimationId = Animator.StringToHash(m_AnimationName);
            }
            if(string.IsNullOrEmpty(m_EndAnimationName) == false)
            {
                m_EndAnimationId = Animator.StringToHash(m_EndAnimationName);
            }
        }
    }
    public override void Reset()
    {
        base.Reset();

        // Reset jumps straight to the init state with Play, whatever m_SmoothTransition says.
        if (m_Animator != null && string.IsNullOrEmpty(m_InitAnimationName) == false)
        {
            m_Animator.Play(InitAnimationId);
        }
    }
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        if (m_Animator != null && string.IsNullOrEmpty(m_AnimationName) == false)
        {
            if (m_MultiplySpeedWithTrainVelocity)
            {
                // Vehicles with no train controller leave the speed parameter at whatever value it
                // already holds.
                TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
                if (trainController != null)
                {
                    // The speed parameter is written before the state starts, so the new state
                    // plays at the train's current pace.
                    m_Animator.SetFloat(SpeedMultiplierParamId, GetSpeedMultiplier(trainController.CurrentVelocity));
                }
            }

            if (m_SmoothTransition)
            {
                m_Animator.SetTrigger(AnimationId);
            }
            else
            {
                m_Animator.Play(AnimationId);
            }
        }
    }
    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);

        if (m_Animator != null && string.IsNullOrEmpty(m_EndAnimationName) == false)
        {
            if (m_SmoothTransition)
            {
                m_Animator.SetTrigger(EndAnimationId);
            }
            else
            {
                m_Animator.Play(EndAnimationId);
            }
        }
    }
    #endregion

    #region Utility
    protected float GetSpeedMultiplier(float currentVelocity)
    {
        // Linear in velocity, with 4 as the reference. Continuing the Init example, a multiplier
        // of 0.5 at velocity 8 gives 0.5 * 8 / 4 = 1, which is normal speed, and at velocity 4 it
        // gives 0.5.
        return m_AnimationMultiplyerAtNormalVelocity * currentVelocity / 4f;
    }

    #endregion
}
