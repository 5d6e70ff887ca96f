using UnityEngine;
using System;

/// <summary>
/// A wrapper class that combines both the StateMachine and an optional Vignette
/// </summary>
public class PlayerCamerasController : MonoBehaviour
{
    [SerializeField] protected Camera m_ScreenFXCamera;

    [SerializeField] protected VignetteController m_VignetteController;
    [SerializeField] protected VignetteController m_FullScreenVignetteController;

    protected CameraStateMachineController m_CameraStateMachine;
    protected VehicleBase m_VehicleBase;

    #region Properties
    public Camera ScreenFXCamera => m_ScreenFXCamera;
    public CameraStateMachineController CameraStateMachine
    {
        get => m_CameraStateMachine;
        // Every non-null assignment calls Init on the new state machine. Assigning null only
        // clears the reference.
        set
        {
            m_CameraStateMachine = value;
            if (m_CameraStateMachine != null)
            {
                m_CameraStateMachine.Init();
            }
        }
    }

    public VehicleBase VehicleBase { get => m_VehicleBase; set { m_VehicleBase = value; } }

    /// <summary>
    /// These forward to the state machine and throw NullReferenceException while none is assigned.
    /// </summary>
    public Transform TrainFollowTarget => m_CameraStateMachine.TrainFollowTarget;

    public Transform TrainLookAtTarget => m_CameraStateMachine.TrainLookAtTarget;

    public Transform TrainFrontAnchorTarget => m_CameraStateMachine.TrainFrontAnchorTarget;

    public Transform TrainBackAnchorTarget => m_CameraStateMachine.TrainBackAnchorTarget;
    #endregion


    #region MonoBehaviour functions
    protected void OnDestroy()
    {
        CleanUp();
    }
    #endregion

    /// <summary>
    /// Only the optional vignettes are set up here. The state machine is initialised through the
    /// CameraStateMachine setter.
    /// </summary>
    public void Init()
    {
        if(m_VignetteController != null)
        {
            m_VignetteController.Init();
        }

        if(m_FullScreenVignetteController != null)
        {
            m_FullScreenVignetteController.Init();
        }
    }

    /// <summary>
    /// Reset the vignettes and StateMachine to default color/value
    /// </summary>
    public void Reset()
    {
        if (m_CameraStateMachine != null)
        {
            m_CameraStateMachine.Reset();
        }

        if (m_VignetteController != null)
        {
            m_VignetteController.Reset();
        }

        if (m_FullScreenVignetteController != null)
        {
            m_FullScreenVignetteController.Reset();
        }
    }

    /// <summary>
    /// This only drops references and leaves vignettes and camera state as they are. OnDestroy also
    /// calls it.
    /// </summary>
    public void CleanUp()
    {
        m_CameraStateMachine = null;
        m_VehicleBase = null;
    }

    /// <summary>
    /// Set which dolly track animation the StateMachine should be playing
    /// </summary>
    /// <param name="stateId">Unique State Id</param>
    public void PlayState(int stateId)
    {
        // Unlike the vignette calls there is no null check, so a state machine must be assigned
        // first.
        m_CameraStateMachine.PlayState(stateId);
    }

    #region Vignette functions
    /// <summary>
    /// Set the Vignette color
    /// </summary>
    /// <param name="color">New Color of the Vignette</param>
    /// <param name="easeDuration">The duration of the transition to the new value</param>
    public void ChangeVignetteColor(Color color, float easeDuration)
    {
        // Both vignettes are optional, and these calls do nothing when one is unassigned.
        if (m_VignetteController != null)
        {
            m_VignetteController.ChangeTo(color, easeDuration);
        }
    }

    /// <summary>
    /// Set the FullScreen Vignette color
    /// </summary>
    /// <param name="color">New Color of the Vignette</param>
    /// <param name="easeDuration">The duration of the transition to the new value</param>
    public void ChangeFullScreenVignetteColor(Color color, float easeDuration)
    {
        if (m_FullScreenVignetteController != null)
        {
            m_FullScreenVignetteController.ChangeTo(color, easeDuration);
        }
    }
    #endregion

    #region FinalCamera
    public void PlayFinalCamera(Action onDone = null)
    {
        m_CameraStateMachine.PlayFinalCamera(onDone);
    }
    #endregion
}
