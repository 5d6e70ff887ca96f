/*
 * Asks the game camera controller to play an animator state for the triggering vehicle when the
 * event starts, and optionally another when it ends. State names are hashed once, in Init or on
 * first property read, with -1 meaning not yet hashed. With m_IsForSinglePlayerOnly set, nothing
 * plays unless the game mode is SINGLE_PLAYER. An empty state name skips that step.
 */
using UnityEngine;

public class CameraTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Fields
    [SerializeField]
    protected string m_AnimatorStateName;
    [SerializeField]
    protected string m_EndAnimatorStateName;
    [SerializeField]
    protected bool m_IsForSinglePlayerOnly;
    #endregion

    #region Internal
    /// <summary>
    /// -1 is the not-yet-hashed marker checked both by the properties and by Init.
    /// </summary>
    protected int m_AnimatorStateId = -1;
    protected int m_EndAnimatorStateId = -1;
    #endregion

    #region Init
    public int AnimatorStateId
    {
        get
        {
            if (m_AnimatorStateId == -1)
            {
                m_AnimatorStateId = Animator.StringToHash(m_AnimatorStateName);
            }
            return m_AnimatorStateId;
        }
    }
    public int EndAnimatorStateId
    {
        get
        {
            if (m_EndAnimatorStateId == -1)
            {
                m_EndAnimatorStateId = Animator.StringToHash(m_EndAnimatorStateName);
            }
            return m_EndAnimatorStateId;
        }
    }
    #endregion

    #region Init
    public override void Init(TrackAttachedEvent trackAttachedEvent)
    {
        base.Init(trackAttachedEvent);

        // Init only hashes ids still at -1, so a property read earlier is not repeated.
        if (m_AnimatorStateId == -1)
        {
            m_AnimatorStateId = Animator.StringToHash(m_AnimatorStateName);
        }
        if (m_EndAnimatorStateId == -1)
        {
            m_EndAnimatorStateId = Animator.StringToHash(m_EndAnimatorStateName);
        }
    }
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);
        if (string.IsNullOrEmpty(m_AnimatorStateName) == false)
        {
            // The state plays if the flag is off or if the game is single player.
            if(!m_IsForSinglePlayerOnly || ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
            {
                GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(vehicleBase, AnimatorStateId);
            }
        }
    }
    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);

        if (!m_IsForSinglePlayerOnly || ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            if (string.IsNullOrEmpty(m_EndAnimatorStateName) == false)
            {
                // The end state is played the same way through the camera controller for the same
                // vehicle.
                GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(vehicleBase, EndAnimatorStateId);
            }
        }
    }
    #endregion
}
