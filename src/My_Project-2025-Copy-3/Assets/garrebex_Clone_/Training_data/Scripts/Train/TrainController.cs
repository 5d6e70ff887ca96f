/*
 * Drives one racing train: it builds the movement state machine and racing stats, moves the
 * vehicle, event receiver and any wagons by the same distance each frame, and keeps wheel
 * animation, VFX speed and the race meter in step with CurrentVelocity. The expected order is to
 * set TrainId, IsHuman and TrainVisual, then call Init, then InitPosition to place the train and
 * chain its wagons behind it. Reset zeroes distance and velocity, Pause and Resume freeze and
 * restore per-frame work, and CleanUp, also run from OnDestroy, releases references and destroys
 * the detached event receiver. Track-attached event components accepted by the current movement
 * state are tracked until their end event fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainController : Player
{
    protected const string TRAIN_MOVEMENT_CONTEXT_PREFAB_PATH = "Prefabs/Trains/TrainMovementStateMachine";
    protected const string AI_MOVEMENT_CONTEXT_PREFAB_PATH = "Prefabs/Trains/AIMovementStateMachine";

    public enum eTrainSize { SMALL, MEDIUM, LARGE }

    [SerializeField] protected TrainCameraAnchorController m_TrainCameraAnchorController;

    [SerializeField] protected Transform m_TrainVisualAnchor;

    [SerializeField] protected TrainEventReceiver m_TrainEventReceiver;
    [SerializeField] protected TrainCurvatureNotifier m_TrainCurvatureNotifier;

    protected bool m_IsInit;
    protected RaceLane m_RaceLane;

    protected TrainMovementContext m_TrainMovementContext;
    public TrainMovementContext TrainMovementContext { get { return m_TrainMovementContext; } }

    protected PlayerRaceUI m_PlayerRaceUI;
    /// <summary>
    /// The setter looks up the boost icon by m_TrainId, so TrainId must be set before PlayerRaceUI
    /// is assigned.
    /// </summary>
    public PlayerRaceUI PlayerRaceUI { get { return m_PlayerRaceUI; } set { m_PlayerRaceUI = value; m_PlayerRaceUI.PlayerControls.SetBoostIcon(GameConstants.TRAIN_IDS_TO_BOOST_TYPE[m_TrainId]); } }

    public EngineRacingStats m_EngineRacingStats;
    public EngineRacingStats EngineRacingStats { get { return m_EngineRacingStats; } }

    protected event Action<float> m_OnTrainMove;
    /// <summary>
    /// Removing before adding keeps a handler from being subscribed twice, so each listener gets
    /// Move's distance once per frame.
    /// </summary>
    public event Action<float> OnTrainMove
    {
        add
        {
            m_OnTrainMove -= value;
            m_OnTrainMove += value;
        }
        remove
        {
            m_OnTrainMove -= value;
        }
    }

    public RaceLane RaceLane { get { return m_RaceLane; } set { m_RaceLane = value; } }

    protected TrainVisual m_TrainVisual;
    /// <summary>
    /// Assigning a visual initialises it with this controller; Init reads its anchors, so it must
    /// be set before Init.
    /// </summary>
    public TrainVisual TrainVisual { get { return m_TrainVisual; } set { m_TrainVisual = value; if (m_TrainVisual != null) { m_TrainVisual.Init(this); } } }

    public Transform TrainVisualAnchor { get { return m_TrainVisualAnchor; } }

    protected float m_FrontToCenterOffset;
    public float FrontToCenterOffset { get { return m_FrontToCenterOffset; } }

    protected Transform m_InitPositionOffsetTransform;
    public Transform InitPositionOffsetTransform { get { return m_InitPositionOffsetTransform; } }

    /// <summary>
    /// Velocity is divided by this to get the wheel animation multiplier; at 1.0 the multiplier
    /// equals the velocity.
    /// </summary>
    protected float BASELINE_WHEEL_SPEED = 1.0f;

    protected bool m_IsHuman = true;
    public bool IsHuman { get { return m_IsHuman; } set { m_IsHuman = value; } }

    protected TrainController m_Opponent;

    protected GameEnums.eTrainIDs m_TrainId;
    public GameEnums.eTrainIDs TrainId { get { return m_TrainId; } set { m_TrainId = value; } }

    protected List<Wagon> m_Wagons = new List<Wagon>();
    public List<Wagon> Wagons { get { return m_Wagons; } }

    private bool m_IsPaused = false;
    /// <summary>
    /// Holds components that a movement state accepted and whose event has an end event; each is
    /// removed when that end event fires.
    /// </summary>
    private List<TrackAttachedEventComponent> m_OngoingTrackAttachedEventComponents = new List<TrackAttachedEventComponent>();

    public TrainCurvatureNotifier TrainCurvatureNotifier => m_TrainCurvatureNotifier;

    /// <summary>
    /// Set to the total distance when this human train takes the lead in single player, otherwise
    /// zero.
    /// </summary>
    private float m_DistanceWhenOvertakingAI;
    public float DistanceWhenOvertakingAI => m_DistanceWhenOvertakingAI;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CleanUp();
    }

    public override void Init()
    {
        // Base init runs on every call, but the block below runs only once per instance; the
        // wheel, wagon and curvature setup after it repeats on each call.
        base.Init();

        if (!m_IsInit)
        {
            m_IsInit = true;

            // The stats and the choice of human or AI movement prefab depend on TrainId and
            // IsHuman, so both must be set before the first Init.
            m_EngineRacingStats = new EngineRacingStats(TrainId, m_IsHuman);

            m_TrainMovementContext = Instantiate(Resources.Load<TrainMovementContext>(m_IsHuman ? TRAIN_MOVEMENT_CONTEXT_PREFAB_PATH : AI_MOVEMENT_CONTEXT_PREFAB_PATH));
            // The context is parented to the train with an identity local transform so it follows
            // the train exactly.
            m_TrainMovementContext.transform.parent = transform;
            m_TrainMovementContext.transform.localPosition = Vector3.zero;
            m_TrainMovementContext.transform.localEulerAngles = Vector3.zero;
            m_TrainMovementContext.transform.localScale = Vector3.one;

            m_TrainMovementContext.TrainController = this;
            m_TrainMovementContext.Init();

            if (m_TrainCameraAnchorController != null)
            {
                m_TrainCameraAnchorController.FollowTargetAnchor = TrainVisual.TrainVisualAnchorsDictionary[global::TrainVisual.eTrainVisualAnchors.FOLLOW_TARGET];
                m_TrainCameraAnchorController.VehicleCameraTarget = TrainVisual.VehicleCameraTarget;
                m_TrainCameraAnchorController.FrontTargetAnchor = TrainVisual.TrainVisualAnchorsDictionary[global::TrainVisual.eTrainVisualAnchors.FRONT];
                m_TrainCameraAnchorController.BackTargetAnchor = TrainVisual.TrainVisualAnchorsDictionary[global::TrainVisual.eTrainVisualAnchors.BACK];
                m_TrainCameraAnchorController.AttachTargetsOnTrain();
            }

            Transform frontGroundAnchor = TrainVisual.TrainVisualAnchorsDictionary[global::TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];
            if (frontGroundAnchor != null)
            {
                // Distance from the visual's front ground anchor to the train's origin, used by
                // InitPosition to place the train behind a start anchor.
                m_FrontToCenterOffset = Vector3.Distance(frontGroundAnchor.position, transform.position);

                GameObject initPositionObject = new GameObject();
                initPositionObject.name = "initPositionOffsetObject";
                m_InitPositionOffsetTransform = initPositionObject.transform;
                // The helper exists only when a front ground anchor was found, and InitPosition
                // applies the offset only when it exists.
                m_InitPositionOffsetTransform.parent = transform;
            }

            if (m_TrainEventReceiver != null)
            {
                m_TrainEventReceiver.TrainController = this;
            }

            // Unsubscribing before subscribing keeps the leader handler attached only once.
            GameSceneServices.Instance.GameUIService.RaceMeter.m_OnRaceLeaderChange -= OnRaceLeaderChange;
            GameSceneServices.Instance.GameUIService.RaceMeter.m_OnRaceLeaderChange += OnRaceLeaderChange;
        }

        m_TrainVisual.TrainAnimationController.WheelController.StartWheelAnimation();
        // Wheels start playing at zero speed, and Update then sets the real multiplier from
        // velocity.
        m_TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(0.0f);

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].Init();
            }
        }
        
        if (m_TrainCurvatureNotifier != null)
            m_TrainCurvatureNotifier.Init(this);
    }

    public void Reset()
    {
        TotalDistance = 0.0f;
        CurrentVelocity = 0.0f;

        if (m_TrainVisual != null)
        {
            m_TrainVisual.Reset();
        }

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].Reset();
            }
        }

        if (m_TrainCurvatureNotifier != null)
            m_TrainCurvatureNotifier.Reset();

        if (m_EngineRacingStats != null)
            m_EngineRacingStats.Reset();
    }
    
    public void CleanUp()
    {
        m_EngineRacingStats = null;

        if (m_OngoingTrackAttachedEventComponents != null)
        {
            m_OngoingTrackAttachedEventComponents.Clear();
            m_OngoingTrackAttachedEventComponents = null;
        }

        m_Opponent = null;

        if (m_TrainCameraAnchorController != null)
        {
            m_TrainCameraAnchorController.ReturnTargetsToInitialParents();
        }

        if (m_TrainEventReceiver != null)
        {
            // Destroyed explicitly because InitPosition reparents it away from the train.
            Destroy(m_TrainEventReceiver.gameObject);
        }

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].CleanUp();
            }
        }

        if (m_TrainCurvatureNotifier != null)
            m_TrainCurvatureNotifier.CleanUp();
    }

    public void Pause()
    {
        // While this flag is set, Update skips the race meter, wheel, VFX and base updates, so
        // wheel speed is forced to zero here rather than left at its last value.
        m_IsPaused = true;

        m_TrainMovementContext.PauseState();

        m_TrainVisual.TrainVFXController.OnPause();

        m_TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(0.0f);

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].Pause();
            }
        }
    }

    public void Resume()
    {
        // Wheel speed is not restored here; the next Update sets it from the current velocity.
        m_IsPaused = false;

        m_TrainMovementContext.ResumeState();

        m_TrainVisual.TrainVFXController.OnResume();

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].Resume();
            }
        }
    }

    public void SetState(eTrainStateID state)
    {
        // The movement context receives the state ID in its string form.
        m_TrainMovementContext.SetCurrentState((string)state);
    }

    public void InitPosition(TrackPath trackPath, Transform anchor)
    {
        (m_Vehicle as GGTVehicleBase).InitPosition(trackPath, anchor);

        if (m_TrainEventReceiver != null)
        {
            m_TrainEventReceiver.InitPosition(m_Vehicle.CurrentTrackPath, m_Vehicle.transform);
            // Reparented to the train's parent, so it no longer follows the train's transform;
            // Move advances it separately.
            m_TrainEventReceiver.transform.parent = transform.parent;
        }

        Transform initAnchor = anchor;

        bool initSuccess = true;
        
        if (m_InitPositionOffsetTransform != null)
        {
            initAnchor = m_InitPositionOffsetTransform;

            // The offset anchor sits m_FrontToCenterOffset behind the start anchor along its
            // forward axis: an anchor at (0,0,10) facing +Z with an offset of 3 gives (0,0,7).
            Vector3 offsetFromAnchor = anchor.forward * -1.0f;
            initAnchor.position = anchor.position + offsetFromAnchor * m_FrontToCenterOffset;
            initAnchor.eulerAngles = anchor.eulerAngles;

            TrackPath trackPath2 = m_Vehicle.CurrentTrackPath;
            // The candidates are the current path plus every path connected to it, looked up by
            // ID.
            List<string> trackPathList = new List<string>(trackPath2.m_ConnectingPaths);
            trackPathList.Add(trackPath2.m_Id);

            TrackPath nearestTrackPathWithNewOffset = null;
            float nearestTrackPathTime = -1.0f;
            float minSqrDistance = float.MaxValue;

            foreach (string trackPathId in trackPathList)
            {
                TrackPath tp = TrackController.Instance.GetTrackPath(trackPathId);

                // Among the paths that contain the offset point, the one whose nearest point lies
                // closest wins, and its path parameter is kept for placement.
                if (TrackController.IsPointOnPath(tp, initAnchor.position))
                {
                    float nearestPoint = tp.GetNearestPoint(initAnchor.position);
                    float sqrDistance = Vector3.Distance(tp.GetPointOnPath(nearestPoint), initAnchor.position);
                    if (sqrDistance < minSqrDistance)
                    {
                        minSqrDistance = sqrDistance;
                        nearestTrackPathWithNewOffset = tp;
                        nearestTrackPathTime = nearestPoint;
                    }
                }
            }

            // If no candidate contains the point, the vehicle stays where the first InitPosition
            // call put it and initSuccess turns false.
            if (nearestTrackPathWithNewOffset != null)
            {
                Vector3 pointToPositionTransform = nearestTrackPathWithNewOffset.GetPointOnPath(nearestTrackPathTime);

                transform.rotation = initAnchor.rotation;

                m_Vehicle.InitPosition(nearestTrackPathWithNewOffset, pointToPositionTransform);
            }
            else
            {
                initSuccess = false;
            }
        }

        // Wagon snapping, the VFX notice and starting the curvature notifier happen only after a
        // successful placement; without the offset helper, placement always counts as successful.
        if (initSuccess)
        {
            if (m_Wagons != null)
            {
                for (int i = 0; i < m_Wagons.Count; ++i)
                {
                    // The first wagon snaps behind the engine's visual and vehicle, and each later
                    // wagon behind the wagon before it, forming a chain.
                    if (i == 0)
                    {
                        m_Wagons[i].SnapBehindParent(TrainVisual, m_Vehicle);
                    }
                    else
                    {
                        m_Wagons[i].SnapBehindParent(m_Wagons[i - 1].TrainVisual, m_Wagons[i - 1]);
                    }
                }
            }

            m_TrainVisual.TrainVFXController.OnTrainPositionInitialized();

            if (m_TrainCurvatureNotifier != null)
                m_TrainCurvatureNotifier.Start();
        }
    }

    public void TriggerTrackAttachedEvents(List<TrackAttachedEvent> trackAttachedEvents)
    {
        if (trackAttachedEvents != null)
        {
            for (int i = 0; i < trackAttachedEvents.Count; ++i)
            {
                TrackAttachedEvent trackAttachedEvent = trackAttachedEvents[i];

                for (int j = 0; j < trackAttachedEvent.TrackAttachedEventComponents.Count; ++j)
                {
                    TrackAttachedEventComponent trackAttachedEventComponent = trackAttachedEvent.TrackAttachedEventComponents[j];
                    // The current movement state decides whether each component applies; only
                    // accepted components with an end event are tracked, and the train then
                    // listens for that end event.
                    bool componentTriggered = TrainMovementContext.CurrentTrainState.TryTriggerEventComponent(trackAttachedEventComponent);

                    if (componentTriggered && trackAttachedEvent.EndTrackAttachedEvent != null)
                    {
                        m_OngoingTrackAttachedEventComponents.Add(trackAttachedEventComponent);
                        trackAttachedEvent.EndTrackAttachedEvent.m_OnTriggered += OnTrackAttachedEventTriggered;
                    }
                }

                // The event itself is triggered on the vehicle whether or not any of its
                // components was accepted.
                trackAttachedEvent.Trigger(TrainMovementContext.TrainController.Vehicle, false);
            }
        }
    }

    public TrainController GetOpponentTrainController()
    {
        if (m_Opponent == null)
        {
            // Resolved once and cached: the opponent is whichever of the race's left and right
            // trains is not this one.
            m_Opponent = (this == GameSceneServices.Instance.RaceController.TrainControllerLeft) ? GameSceneServices.Instance.RaceController.TrainControllerRight : GameSceneServices.Instance.RaceController.TrainControllerLeft;
        }

        return m_Opponent;
    }

    public void AddWagon(Wagon wagon)
    {
        m_Wagons.Add(wagon);
    }

    protected void OnTrackAttachedEventTriggered(TrackAttachedEvent tae, VehicleBase vehicle)
    {
        // Stops listening to this end event and drops every tracked component that belongs to the
        // matching start event.
        tae.m_OnTriggered -= OnTrackAttachedEventTriggered;

        m_OngoingTrackAttachedEventComponents.RemoveAll((TrackAttachedEventComponent c) => { return tae.StartTrackAttachedEvent.TrackAttachedEventComponents.Contains(c); });
    }

    protected override void Update()
    {
        // A paused train skips all per-frame work, including base.Update.
        if (this != null && !m_IsPaused)
        {
            if (m_RaceLane != null && !GameSceneServices.IsInstanceNull && !RaceUtilities.IsInstanceNull)
            {
                // This train's progress along its lane is reported to the race meter for that
                // lane's side.
                GameSceneServices.Instance.GameUIService.RaceMeter.UpdateTrainPosition(m_RaceLane.TrackSide, RaceUtilities.Instance.GetTrainRatioOnRace(m_TotalDistance, m_RaceLane));
            }

            UpdateWheelAnimationSpeed();
            UpdateTrainVFXSpeed();
            base.Update();
        }
    }

    /// <summary>
    /// Empty, so this class never changes velocity itself; velocity is set through CurrentVelocity,
    /// as Reset does.
    /// </summary>
    protected override void UpdateVelocity()
    {
    }

    protected override void Move()
    {
        // Distance scales with velocity and frame time: velocity 2 over a 0.02 s frame moves 2
        // units.
        float distance = m_CurrentVelocity * Time.deltaTime * 50f;

        m_TotalDistance += distance;

        // The total is clamped so it never stays below zero when velocity is negative.
        if (m_TotalDistance < 0.0f)
        {
            distance = m_TotalDistance;
            m_TotalDistance = 0.0f;
        }

        // The same distance goes to the vehicle, the event receiver, every wagon and then the move
        // listeners, keeping them in step.
        m_Vehicle.MoveBy(distance);

        if (m_TrainEventReceiver != null)
            m_TrainEventReceiver.MoveBy(distance);

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].MoveBy(distance);
            }
        }

        if (m_OnTrainMove != null)
            m_OnTrainMove(distance);
    }
    
    private void UpdateWheelAnimationSpeed()
    {
        // For example, velocity 3 gives a multiplier of 3 for the engine's wheels and for every
        // wagon.
        float wheelSpeedMultiplier = m_CurrentVelocity / BASELINE_WHEEL_SPEED;

        if (m_TrainVisual != null)
        {
            m_TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(wheelSpeedMultiplier);
        }

        if (m_Wagons != null)
        {
            for (int i = 0; i < m_Wagons.Count; ++i)
            {
                m_Wagons[i].UpdateWheelAnimationSpeed(wheelSpeedMultiplier);
            }
        }
    }

    private void UpdateTrainVFXSpeed()
    {
        if(TrainVisual != null)
        {
            TrainVisual.CurrentTrainVelocity = m_CurrentVelocity;
        }
    }

    private void OnRaceLeaderChange(RaceLane.eTrackSide winningTrackSide)
    {
        // Compares this lane's side with the side the race meter reports as the new leader.
        bool isWinning = m_RaceLane.TrackSide == winningTrackSide;

        // Only a human train in single player records the distance at which it took the lead; any
        // other leader change, including losing the lead, sets the value back to zero.
        if (isWinning && m_IsHuman && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            m_DistanceWhenOvertakingAI = m_TotalDistance;
        }
        else
        {
            m_DistanceWhenOvertakingAI = 0;
        }
    }
}
