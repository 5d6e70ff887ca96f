/*
 * Base for every train state. It maps a serialized state ID onto the state machine's ID and
 * exposes the owning movement context and the train's racing stats. It gives empty virtual hooks
 * for tap, boost, event-button, pause and resume input. It also decides which track-attached event
 * components a train may trigger, rejecting component types by game mode and by human or AI
 * control before triggering them on the train's vehicle.
 */
using static GameEnums;
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------------------------
/// BasicTrainState provides a default implementation for all train states.
//----------------------------------------------------------------------------------------------
public abstract class BasicTrainState : State
{
    /// <summary>
    /// Time-scale components are rejected in two-player mode and for AI trains. The human list is
    /// empty, so the human check never rejects anything.
    /// </summary>
    protected static readonly List<System.Type> MULTIPLAYER_REJECTED_TRACK_EVENT_COMPONENT_TYPES = new List<System.Type>()
    {
        typeof(TimeScaleTrackAttachedEventComponent)
    };

    protected static readonly List<System.Type> AI_REJECTED_TRACK_EVENT_COMPONENT_TYPES = new List<System.Type>()
    {
        typeof(TimeScaleTrackAttachedEventComponent)
    };

    protected static readonly List<System.Type> HUMAN_REJECTED_TRACK_EVENT_COMPONENT_TYPES = new List<System.Type>();

    //-------------------------------------------------------------------
    #region Public Members

    [TypeSafeEnum(typeof(eTrainStateID))]
    public string m_TrainStateID;

    #endregion
    
    protected string     m_LoopingSFXName;
    protected float      m_PitchBase;
    protected float      m_PitchMin;
    protected float      m_PitchMax;
    protected float      m_PitchDivider;
    protected AudioClip  m_UpdateLoopingSFX;
    protected AudioClip  m_StartLoopingSFX;
    protected AudioClip  m_EndLoopingSFX;

    /// <summary>
    /// Null when the current context is not a TrainMovementContext; RacingStats and the default
    /// methods below dereference it.
    /// </summary>
    public virtual TrainMovementContext TrainMovementContext => m_CurrentContext as TrainMovementContext;
    protected      EngineRacingStats    RacingStats          => TrainMovementContext.TrainController.EngineRacingStats;

    protected virtual void Awake()
    {
        // Copies the serialized ID into StateId when the component wakes.
        StateId = m_TrainStateID;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public virtual void InitializeState()
    {

    }
    
    public virtual void Pause()
    {

    }

    public virtual void Resume()
    {

    }

    public virtual void OnTap()
    {

    }
    
    public virtual void OnBoost()
    {

    }

    public virtual void OnEventButton()
    {
        
    }
    
    public virtual bool TryTriggerEventComponent(TrackAttachedEventComponent component)
    {
        // Triggers only active events that pass the compatibility filter, and returns whether it
        // did.
        if (component.TrackAttachedEvent.IsEventActive && IsEventCompatible(component))
        {
            component.Trigger(TrainMovementContext.TrainController.Vehicle);
            return true;
        }
        return false;
    }
    
    public virtual void CancelState(eTrainStateID nextStateId)
    {
        // Cancelling simply switches the context to the given state.
        TrainMovementContext.SetCurrentState(nextStateId);
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    public override void OnBegin()
    {
        base.OnBegin();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    protected virtual bool IsEventCompatible(TrackAttachedEventComponent component)
    {
        // Any matching rule rejects the component; for example, a time-scale component in a
        // two-player race returns false even for a human train.
        if ((ApplicationServices.Instance.GameStatusService.GameMode == eGameModes.TWO_PLAYERS && MULTIPLAYER_REJECTED_TRACK_EVENT_COMPONENT_TYPES.Contains(component.ComponentType))
            || (TrainMovementContext.TrainController.IsHuman && HUMAN_REJECTED_TRACK_EVENT_COMPONENT_TYPES.Contains(component.ComponentType))
            || (!TrainMovementContext.TrainController.IsHuman && AI_REJECTED_TRACK_EVENT_COMPONENT_TYPES.Contains(component.ComponentType)))
        {
            return false;   
        }

        return true;
    }
}

//-------------------------------------------------------------------
/// eTrainStateID is the unique identifies for all train states.
//-------------------------------------------------------------------
public class eTrainStateID : TypeSafeEnum
{
    public static readonly eTrainStateID INIT             = new eTrainStateID();
    public static readonly eTrainStateID IDLE             = new eTrainStateID();
    public static readonly eTrainStateID RACE_START       = new eTrainStateID();
    public static readonly eTrainStateID INITIAL_BOOST    = new eTrainStateID();
    public static readonly eTrainStateID TAP              = new eTrainStateID();
    public static readonly eTrainStateID BOOST            = new eTrainStateID();
    public static readonly eTrainStateID AUTOPILOT        = new eTrainStateID();
    public static readonly eTrainStateID END              = new eTrainStateID();
    public static readonly eTrainStateID END_AUTOPILOT    = new eTrainStateID();
}
