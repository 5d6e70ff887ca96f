/*
 * Game service that owns the two per-player camera controllers, with the left one at index 0 and
 * the right one at index 1. Init initialises both, swaps in the race's left and right state
 * machines, and hands the resulting player and screen-effect cameras to the screen division
 * controller. AssignVehicles decides which vehicle each side shows. After that, vehicle-keyed
 * calls find the matching controller through a lazily filled cache and forward final-camera,
 * animator-state, vignette, target and audio-listener requests to it. CleanUp, which also runs on
 * destroy, cleans up the children and drops both caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCamerasController : GGTGameService
{
    #region Enums
    #endregion

    #region Structs And Classes
    #endregion

    #region Delegates
    #endregion

    #region Constants
    protected const string FINAL_CAM_STATE_NAME = "FINAL";
    #endregion


    #region Unity Inspector Variables

    [SerializeField]
    protected ScreenDivisionController m_ScreenDivisionController = null;

    [SerializeField]
    protected List<PlayerCamerasController> m_PlayerCamerasControllers = new List<PlayerCamerasController>();
    #endregion

    #region Static Readonly Variables
    #endregion

    #region Public Variables
    #endregion

    #region Protected Variables
    /// <summary>
    /// Cache of vehicle-to-controller lookups, filled on the first hit and cleared only in CleanUp.
    /// Reset and AssignVehicles leave it untouched, so a mapping found before vehicles are
    /// reassigned keeps returning the old controller.
    /// </summary>
    protected Dictionary<VehicleBase, PlayerCamerasController> m_PlayerCamerasControllerDict = new Dictionary<VehicleBase, PlayerCamerasController>(2);
    /// <summary>
    /// Cache of camera-to-vehicle lookups, with the same lifetime as the vehicle cache.
    /// </summary>
    protected Dictionary<Camera, VehicleBase> m_CameraToVehicleDict = new Dictionary<Camera, VehicleBase>(2);

    protected int m_FinalCamId = int.MaxValue;
    #endregion

    #region Private Variables
    #endregion

    #region Getters & Setters
    public ScreenDivisionController ScreenDivisionController { get { return m_ScreenDivisionController; } }

    /// <summary>
    /// These use fixed indices, so the list needs at least two entries, both here and in Init.
    /// </summary>
    public Camera LeftCamera { get { return m_PlayerCamerasControllers[0].CameraStateMachine.PlayerCamera; } }
    public Camera RightCamera { get { return m_PlayerCamerasControllers[1].CameraStateMachine.PlayerCamera; } }

    /// <summary>
    /// Hash of the FINAL state, computed once. int.MaxValue marks it as not yet computed.
    /// </summary>
    protected int FinalCamId
    {
        get
        {
            if (m_FinalCamId == int.MaxValue)
            {
                m_FinalCamId = Animator.StringToHash(FINAL_CAM_STATE_NAME);
            }
            return m_FinalCamId;
        }
    }
    #endregion

    #region Unity Methods

    protected void OnDestroy()
    {
        CleanUp();
    }
    #endregion

    #region Public Methods
    public override void Init()
    {
        base.Init();
        // The controllers are initialised before their state machines are replaced below.
        for (int i = 0; i < m_PlayerCamerasControllers.Count; i++)
        {
            m_PlayerCamerasControllers[i].Init();
        }

        //Override with the regular camera controller for still views on the loading page
        m_PlayerCamerasControllers[0].CameraStateMachine = RaceUtilities.Instance.LeftCameraStateMachineController;
        m_PlayerCamerasControllers[1].CameraStateMachine = RaceUtilities.Instance.RightCameraStateMachineController;

        // Reads the replaced state machines, so the split-screen setup gets the race's player
        // cameras rather than the ones first assigned to each controller.
        m_ScreenDivisionController.Init(m_PlayerCamerasControllers[0].CameraStateMachine.PlayerCamera, m_PlayerCamerasControllers[1].CameraStateMachine.PlayerCamera, m_PlayerCamerasControllers[0].ScreenFXCamera, m_PlayerCamerasControllers[1].ScreenFXCamera);
    }

    public override void CleanUp()
    {
        base.CleanUp();

        if (m_ScreenDivisionController != null)
        {
            m_ScreenDivisionController.CleanUp();
        }

        if (m_PlayerCamerasControllers != null)
        {
            for (int i = 0; i < m_PlayerCamerasControllers.Count; i++)
            {
                m_PlayerCamerasControllers[i].CleanUp();
            }
        }

        // The null checks let a second CleanUp, such as the one from OnDestroy, skip the
        // dictionaries that were already dropped.
        if (m_PlayerCamerasControllerDict != null)
        {
            m_PlayerCamerasControllerDict.Clear();
            m_PlayerCamerasControllerDict = null;
        }

        if (m_CameraToVehicleDict != null)
        {
            m_CameraToVehicleDict.Clear();
            m_CameraToVehicleDict = null;
        }

    }

    public override void Reset()
    {
        base.Reset();
        for (int i = 0; i < m_PlayerCamerasControllers.Count; i++)
        {
            m_PlayerCamerasControllers[i].Reset();
        }
    }

    public void AssignVehicles(VehicleBase playerOneVehicle, VehicleBase playerTwoVehicle)
    {
        // Example: with the tracks switched, player one's vehicle goes to the right-hand
        // controller at index 1 and player two's vehicle goes to the left.
        if (!ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched)
        {
            m_PlayerCamerasControllers[0].VehicleBase = playerOneVehicle;
            m_PlayerCamerasControllers[1].VehicleBase = playerTwoVehicle;
        }
        else
        {
            m_PlayerCamerasControllers[0].VehicleBase = playerTwoVehicle;
            m_PlayerCamerasControllers[1].VehicleBase = playerOneVehicle;
        }
    }

    public void PlayAnimatorState(VehicleBase vehicleBase, int stateId)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        if (playerCamerasController != null)
        {
            playerCamerasController.PlayState(stateId);
        }
    }

    public void PlayFinalCamera(VehicleBase vehicleBase, Action onDone = null)
    {
        // The FINAL state is played first, then the controller runs its final-camera sequence. A
        // vehicle with no controller gets neither, and in that case onDone is never invoked.
        PlayAnimatorState(vehicleBase, FinalCamId);


        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        if (playerCamerasController != null)
        {
            playerCamerasController.PlayFinalCamera(onDone);
        }
    }

    public void ChangeVignetteColor(VehicleBase vehicleBase, Color Color, float easeDuration)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        // Vignette requests for a vehicle with no controller are dropped without notice.
        if (playerCamerasController != null)
        {
            playerCamerasController.ChangeVignetteColor(Color, easeDuration);
        }

    }
    public void ChangeFullScreenVignetteColor(VehicleBase vehicleBase, Color Color, float easeDuration)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        if (playerCamerasController != null)
        {
            playerCamerasController.ChangeFullScreenVignetteColor(Color, easeDuration);
        }
    }

    /// <summary>
    /// Unlike the methods above, the target getters do not check for a missing controller, so the
    /// vehicle must already be assigned to one side.
    /// </summary>
    public Transform GetTrainFollowTarget(VehicleBase vehicleBase)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        return playerCamerasController.TrainFollowTarget;
    }

    public Transform GetTrainLookAtTarget(VehicleBase vehicleBase)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        return playerCamerasController.TrainLookAtTarget;
    }

    public Transform GetTrainFrontAnchorTarget(VehicleBase vehicleBase)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        return playerCamerasController.TrainFrontAnchorTarget;
    }

    public Transform GetTrainBackAnchorTarget(VehicleBase vehicleBase)
    {
        PlayerCamerasController playerCamerasController = GetPlayerCamerasController(vehicleBase);

        return playerCamerasController.TrainBackAnchorTarget;
    }

    public void AddAudioListenerUnderPreviewCamera()
    {
        AudioListener audioListener = ApplicationServices.Instance.AudioService.AudioListener;
        // Setting the parent keeps the world position, so the local transform is zeroed next to
        // place the listener exactly on the left player camera.
        audioListener.transform.parent = m_PlayerCamerasControllers[0].CameraStateMachine.PlayerCamera.transform;
        audioListener.transform.localPosition = Vector3.zero;
        audioListener.transform.localEulerAngles = Vector3.zero;
        audioListener.transform.localScale = Vector3.one;
    }

    public void AddAudioListenerUnderCamera(VehicleBase vehicleBase)
    {
        PlayerCamerasController playerCameraController = GetPlayerCamerasController(vehicleBase);

        AudioListener audioListener = ApplicationServices.Instance.AudioService.AudioListener;
        // Same placement under the given vehicle's camera. The vehicle needs an assigned
        // controller.
        audioListener.transform.parent = playerCameraController.CameraStateMachine.PlayerCamera.transform;
        audioListener.transform.localPosition = Vector3.zero;
        audioListener.transform.localEulerAngles = Vector3.zero;
        audioListener.transform.localScale = Vector3.one;
    }
    #endregion

    #region Protected Methods
    public PlayerCamerasController GetPlayerCamerasController(VehicleBase vehicleBase)
    {
        // A vehicle found in the list is cached. A miss returns null without being cached, so a
        // vehicle assigned later is still found.
        if (m_PlayerCamerasControllerDict.ContainsKey(vehicleBase))
        {
            return m_PlayerCamerasControllerDict[vehicleBase];
        }
        else
        {
            for (int i = 0; i < m_PlayerCamerasControllers.Count; ++i)
            {
                if (m_PlayerCamerasControllers[i].VehicleBase == vehicleBase)
                {
                    PlayerCamerasController cameraStateMachineController = m_PlayerCamerasControllers[i];
                    m_PlayerCamerasControllerDict.Add(vehicleBase, cameraStateMachineController);
                    return cameraStateMachineController;
                }
            }

            return null;
        }
    }

    public PlayerCamerasController GetPlayerCamerasController(int index)
    {
        // Only the upper bound is checked, so a negative index reaches the list indexer.
        if (index < m_PlayerCamerasControllers.Count)
        {
            return m_PlayerCamerasControllers[index];
        }
        return null;
    }

    public VehicleBase GetVehicleForCamera(Camera camera)
    {
        if (camera == null)
        {
            return null;
        }

        if (m_CameraToVehicleDict.ContainsKey(camera))
        {
            return m_CameraToVehicleDict[camera];
        }
        else
        {
            for (int i = 0; i < m_PlayerCamerasControllers.Count; ++i)
            {
                if (m_PlayerCamerasControllers[i].CameraStateMachine.PlayerCamera == camera)
                {
                    PlayerCamerasController player = m_PlayerCamerasControllers[i];
                    // The vehicle is cached as it is at the first lookup, even if none has been
                    // assigned yet, and that entry then stays until CleanUp.
                    m_CameraToVehicleDict.Add(camera, player.VehicleBase);
                    return player.VehicleBase;
                }
            }
            return null;
        }
    }

    #endregion

    #region Private Methods
    #endregion

}
