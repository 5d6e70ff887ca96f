/*
 * Sets up and drives one player's Cinemachine state machine. When the race is reversed, Init first
 * moves the start-race look-at and follow targets onto their reversed counterparts, applies
 * per-camera target and path overrides, and rewrites matching custom blends. It then plays the
 * animator's INIT state and initialises the final dolly and FOV controllers. Reset returns the
 * animator to INIT and resets both sub-controllers, but it does not undo the reversed
 * repositioning or the blend edits. Cameras are switched by playing animator states by hash, and
 * the final shot is handed to the dolly controller together with a completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cinemachine;

public class CameraStateMachineController : MonoBehaviour
{
    #region Enums
    #endregion

    #region Structs And Classes

    /// <summary>
    /// Inspector-configured replacement of targets and path on one virtual camera. A null field
    /// leaves the camera's current value as it is.
    /// </summary>
    [Serializable]
    public class VirtualCameraPropertiesOverride
    {
		#region Variables
		public CinemachineVirtualCamera m_CinemachineVirtualCameraToOverride = null;
        public Transform m_LookAtTargetOverride = null;
        public Transform m_FollowTargetOverride = null;
        public CinemachinePathBase m_PathOverride = null;
        #endregion

        #region Methods

        public void ApplyOverride()
        {
            // Without a camera there is nothing to apply to, so all the other fields are ignored.
            if(m_CinemachineVirtualCameraToOverride == null)
            {
                return;
            }

            if(m_LookAtTargetOverride != null)
            {
                m_CinemachineVirtualCameraToOverride.LookAt = m_LookAtTargetOverride;
            }

            if(m_FollowTargetOverride != null)
            {
                m_CinemachineVirtualCameraToOverride.Follow = m_FollowTargetOverride;
            }

            if (m_PathOverride != null)
            {
                // The path can only be swapped when the camera's body is a tracked dolly. For any
                // other body the path override is skipped without notice.
                CinemachineTrackedDolly cinemachineTrackedDolly = m_CinemachineVirtualCameraToOverride.GetCinemachineComponent<CinemachineTrackedDolly>();
                if(cinemachineTrackedDolly != null)
                {
                    cinemachineTrackedDolly.m_Path = m_PathOverride;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Replacement style and time for a custom blend, matched by the exact from/to camera names in
    /// the state-driven camera's blend list. Names that are not found there change nothing.
    /// </summary>
    [Serializable]
    public class VirtualBlendOverride
    {
        #region Variables
        public string m_From = null;
        public string m_To = null;
        public CinemachineBlendDefinition.Style m_Style = CinemachineBlendDefinition.Style.Cut;
        public float m_Time = 0f;
        #endregion
    }
    #endregion

    #region Delegates
    #endregion

    #region Constants
    protected const string ANIMATOR_INIT_STATE_NAME = "INIT";
    #endregion

    #region Unity Inspector Variables

    [SerializeField] protected Camera m_PlayerCamera = null;
    [SerializeField] protected CinemachineBrain m_CinemachineBrain = null;
    [SerializeField] protected Animator m_CinemachineStateMachineAnimator = null;
    [SerializeField] protected CinemachineStateDrivenCamera m_StateDrivenCamera = null;
    [SerializeField] protected Transform m_TrainFollowTarget = null;
    [SerializeField] protected Transform m_TrainLookAtTarget = null;
    [SerializeField] protected Transform m_TrainFrontAnchorTarget = null;
    [SerializeField] protected Transform m_TrainBackAnchorTarget = null;
    [SerializeField] protected TimeBasedDollyCameraController m_FinalTimeBasedDollyCameraController = null;
    [SerializeField] protected CameraFovController m_CameraFovController = null;

    [SerializeField] protected Transform m_StartRaceLookAtTarget = null;
    [SerializeField] protected Transform m_ReversedStartRaceLookAtTarget = null;
    [SerializeField] protected Transform m_StartRaceFollowTarget = null;
    [SerializeField] protected Transform m_ReversedStartRaceFollowTarget = null;
    [SerializeField] protected Transform m_StartRaceMultiLookAtTarget = null;
    [SerializeField] protected Transform m_ReversedStartRaceMultiLookAtTarget = null;
    [SerializeField] protected Transform m_StartRaceMultiFollowTarget = null;
    [SerializeField] protected Transform m_ReversedStartRaceMultiFollowTarget = null;
    [SerializeField] protected List<VirtualCameraPropertiesOverride> m_VirtualCameraPropertiesOverrides = new List<VirtualCameraPropertiesOverride>();
    [SerializeField] protected List<VirtualBlendOverride> m_VirtualBlendOverrides = new List<VirtualBlendOverride>();
    #endregion

    #region Static Readonly Variables
    #endregion

    #region Public Variables
    #endregion

    #region Protected Variables
    protected int m_AnimatorInitStateId = int.MaxValue;
    #endregion

    #region Private Variables
    #endregion

    #region Getters & Setters

    public Camera PlayerCamera { get { return m_PlayerCamera; } }
    public Transform TrainFollowTarget { get { return m_TrainFollowTarget; } }
    public Transform TrainLookAtTarget { get { return m_TrainLookAtTarget; } }
    public Transform TrainFrontAnchorTarget { get { return m_TrainFrontAnchorTarget; } }
    public Transform TrainBackAnchorTarget { get { return m_TrainBackAnchorTarget; } }
    public CameraFovController CameraFovController { get { return m_CameraFovController; } }

    /// <summary>
    /// Hashes the INIT state name on first use and caches it. int.MaxValue marks it as not yet
    /// computed.
    /// </summary>
    protected int AnimatorInitStateId
    {
        get
        {
            if (m_AnimatorInitStateId == int.MaxValue)
            {
                m_AnimatorInitStateId = Animator.StringToHash(ANIMATOR_INIT_STATE_NAME);
            }
            return m_AnimatorInitStateId;
        }
    }
    #endregion

    #region Public Methods

    public void Init()
    {
        if(ApplicationServices.Instance.GameStatusService.IsReversed)//Overriding the track specific previews to reversed game cam view
        {
            //applying look and follow target overrides
            if(m_StartRaceLookAtTarget != null && m_ReversedStartRaceLookAtTarget != null)
            {
                // Copies positions onto the shared start-race targets, so any camera following or
                // looking at them takes the reversed view. A pair with either side unassigned is
                // skipped.
                m_StartRaceLookAtTarget.position = m_ReversedStartRaceLookAtTarget.position;
            }

            if (m_StartRaceFollowTarget != null && m_ReversedStartRaceFollowTarget != null)
            {
                m_StartRaceFollowTarget.position = m_ReversedStartRaceFollowTarget.position;
            }

            if (m_StartRaceMultiLookAtTarget != null && m_ReversedStartRaceMultiLookAtTarget != null)
            {
                m_StartRaceMultiLookAtTarget.position = m_ReversedStartRaceMultiLookAtTarget.position;
            }

            if (m_StartRaceMultiFollowTarget != null && m_ReversedStartRaceMultiFollowTarget != null)
            {
                m_StartRaceMultiFollowTarget.position = m_ReversedStartRaceMultiFollowTarget.position;
            }

            for (int i = 0; i < m_VirtualCameraPropertiesOverrides.Count; i++)
            {
                m_VirtualCameraPropertiesOverrides[i].ApplyOverride();
            }

            // Blend edits need a state-driven camera and at least one override entry.
            if(m_StateDrivenCamera != null && m_VirtualBlendOverrides != null && m_VirtualBlendOverrides.Count > 0)
            {
                // This is a reference to the settings object, not a copy, so the edits below are
                // seen by everything that uses these blend settings.
                CinemachineBlenderSettings customBlends = m_StateDrivenCamera.m_CustomBlends;
                for (int i = 0; i < m_VirtualBlendOverrides.Count; i++)
                {
                    VirtualBlendOverride virtualBlendOverride = m_VirtualBlendOverrides[i];
                    // Every entry that matches both names is updated, so duplicate from/to pairs
                    // all receive the override.
                    for (int j = 0; j < customBlends.m_CustomBlends.Length; j++)
                    {
                        // CustomBlend is a struct, so this local copy is used only for the name
                        // comparison. The writes below go through the array index so that they
                        // change the stored element.
                        CinemachineBlenderSettings.CustomBlend customBlend = customBlends.m_CustomBlends[j];
                        if(customBlend.m_From == virtualBlendOverride.m_From && customBlend.m_To == virtualBlendOverride.m_To)
                        {
                            customBlends.m_CustomBlends[j].m_Blend.m_Style = virtualBlendOverride.m_Style;
                            customBlends.m_CustomBlends[j].m_Blend.m_Time = virtualBlendOverride.m_Time;
                        }
                    }
                }
            }
        }
        // INIT is played on both the normal and the reversed path, after all overrides have been
        // applied.
        PlayState(AnimatorInitStateId);
        if (m_FinalTimeBasedDollyCameraController != null)
        {
            m_FinalTimeBasedDollyCameraController.Init();
        }

        if (m_CameraFovController != null)
        {
            m_CameraFovController.Init();
        }
    }

    public void Reset()
    {
        PlayState(AnimatorInitStateId);

        // The sub-controllers are optional. A missing one is skipped rather than reset.
        if (m_FinalTimeBasedDollyCameraController != null)
        {
            m_FinalTimeBasedDollyCameraController.Reset();
        }

        if (m_CameraFovController != null)
        {
            m_CameraFovController.Reset();
        }
    }

    public void PlayState(int stateId)
    {
        // Switches the active virtual camera by jumping the driving animator to the given state
        // hash. Callers pass values from Animator.StringToHash, as the INIT and FINAL ids do.
        m_CinemachineStateMachineAnimator.Play(stateId);
    }

    public void PlayFinalCamera(Action onDone = null)
    {
        if (m_FinalTimeBasedDollyCameraController != null)
        {
            // The callback is stored on the dolly controller before Play, replacing any earlier
            // one. A null onDone clears it.
            m_FinalTimeBasedDollyCameraController.m_OnDone = onDone;
            m_FinalTimeBasedDollyCameraController.Play();
        }
        else if (onDone != null)
        {
            // Without a dolly controller there is no final shot to wait for, so the callback runs
            // at once and the caller can still continue.
            onDone.Invoke();
        }
    }

    #endregion

    #region Protected Methods
    #endregion

    #region Private Methods
    #endregion

}
