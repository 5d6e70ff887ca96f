/*
 * Runs the water-surf boost effect. A row of Wagon objects is snapped onto the train's current
 * track path and its connecting paths. The wagons then move with the train through the OnTrainMove
 * event, and each one places one control point of a skewed water plane. A particle holder hops
 * backward-to-front along the wagons. The train body anchor is lifted and tilted in chained
 * phases. Five timers drive all of this: Update ticks them, and InitPosition binds their
 * callbacks. Init must run before StartVFX, and so must InitPosition, which supplies the body
 * anchor and the wagon snapping. CleanUp undoes the event subscription and the material copy.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using System.Collections.Generic;
using UnityEngine;

public class WaterBoostVFX : TrainBoostVFX
{
    #region Const

    // Shader
    protected const string SHADER_CLIP_VALUE = "_ClipValue";
    /// <summary>
    /// The range that the intro writes into the shader's _ClipValue. OnMoveInTimerUpdate lerps from
    /// 4 down to -1 over WAVE_IN_DURATION, so halfway through (ratio 0.5) the value is 1.5.
    /// </summary>
    protected const float MAX_CLIP_VALUE = 4;
    protected const float MIN_CLIP_VALUE = -1;
    protected const string SHADER_OVERALL_TRANSPARENCY = "_OverallTransparency";

    // Animations    
    protected const float WAVE_IN_DURATION = 0.8f;
    protected const float WAVE_OUT_DURATION = 0.8f;
    protected const float TRAIN_MOVEMENT_DURATION = 1f;
    protected const float TRAIN_MOVEMENT_CANCEL_DURATION = 0.5f;

    protected const float TRAIN_DOWN_ROTATION_DURATION = 0.5f;
    protected const float TRAIN_UP_ROTATION_DURATION = 1f;
    protected const float TRAIN_END_ROTATION_DURATION = 0.5f;

    // Wave Sizes    
    protected readonly Vector3 HIGH_WAVE_OFFSET = new Vector3(0, 3, 0);
    protected readonly Vector3 LOW_WAVE_OFFSET = new Vector3(0, -3, 0);

    // Rotation Eases
    protected static EaseFunction m_RotateUpEaseFunction = EaseManager.ToEaseFunction(m_RotateUpEaseType);
    protected static Ease m_RotateUpEaseType = Ease.InOutQuad;
    protected static EaseFunction m_RotateDownEaseFunction = EaseManager.ToEaseFunction(m_RotateDownEaseType);
    protected static Ease m_RotateDownEaseType = Ease.InOutSine;
    protected static EaseFunction m_RotateEndEaseFunction = EaseManager.ToEaseFunction(m_RotateEndEaseType);
    protected static Ease m_RotateEndEaseType = Ease.InCubic;

    // Train rotations
    protected readonly Vector3 TRAIN_HEIGHT_TARGET = new Vector3(0, 2, 0);
    /// <summary>
    /// Euler pitch targets for the body anchor. The first phase tilts it to 15 degrees on x, and
    /// the second phase then tilts it to -30.
    /// </summary>
    protected readonly Vector3 TRAIN_UP_ROTATION_TARGET = new Vector3(-30, 0, 0);
    protected readonly Vector3 TRAIN_DOWN_ROTATION_TARGET = new Vector3(15, 0, 0);

    #endregion

    #region Attributes

    /// <summary>
    /// The plane whose ControlPoints are indexed by wagon index in MoveWagons. It needs at least as
    /// many control points as there are wagons.
    /// </summary>
    [SerializeField, Header("Water Plane")]
    protected SkewPlane m_WaterPlane = null;

    [SerializeField]
    protected Renderer m_WaterPlaneRenderer = null;

    [Header("Wagons")]
    [SerializeField]
    protected List<Wagon> m_Wagons = new List<Wagon>();

    /// <summary>
    /// Serialized, but StartVFX overwrites it with HIGH_WAVE_OFFSET and the outro overwrites it
    /// again. It only shows on screen when MoveWagons next runs.
    /// </summary>
    [SerializeField]
    protected Vector3 m_WagonToPlaneOffset = Vector3.zero;

    [SerializeField]
    protected Vector3 m_WaterFrontOffset = new Vector3(0, 2, 0);

    [Header("Front Wave")]
    [SerializeField]
    protected Transform m_ParticleHolder = null;

    /// <summary>
    /// Played on start and stopped on stop and outro end. Reset also clears their live particles.
    /// </summary>
    [SerializeField]
    protected List<ParticleSystem> m_WaveFrontParticles = new List<ParticleSystem>();

    /// <summary>
    /// Candidate paths for snapping wagons; GatherNearbyTrackPaths rebuilds the list on every
    /// InitPosition.
    /// </summary>
    private List<TrackPath> m_TrackPaths = new List<TrackPath>();
    /// <summary>
    /// Created with zero duration; each wave-front hop restarts it with WAVE_IN_DURATION divided by
    /// the wagon count.
    /// </summary>
    private Timer m_FrontWaveTimer = new Timer(0);
    private Timer m_WaveMoveInTimer = new Timer(WAVE_IN_DURATION);
    private Timer m_WaveMoveOutTimer = new Timer(WAVE_OUT_DURATION);

    private Timer m_TrainMovementTimer = new Timer(0);
    private Timer m_TrainRotationTimer = new Timer(0);

    private Material m_WaterMat = null;

    /// <summary>
    /// Gates the wave-front hop chain. Once StopVFX clears it, OnWaveFrontTimerEnded does nothing,
    /// so the holder stops after its current hop.
    /// </summary>
    private bool m_IsWaveAppearing = true;

    /// <summary>
    /// The two endpoints of the current hop. The holder is interpolated from m_WaveFrontInitialPos
    /// to m_WaveFrontTarget, and m_WaveFrontWagonIndex counts down toward wagon 0.
    /// </summary>
    private Wagon m_WaveFrontTarget = null;
    private Wagon m_WaveFrontInitialPos = null;
    private int m_WaveFrontWagonIndex = 0;

    private Vector3 m_PositionTarget = Vector3.zero;
    private Vector3 m_PositionStart = Vector3.zero;

    private Vector3 m_RotationTarget = Vector3.zero;

    private Transform m_TrainBodyAnchor;

    private EaseFunction m_CurrentRotateEaseFunction;
    private Ease m_CurrentRotateEaseType;

    /// <summary>
    /// The next rotation phase, run when the rotation timer finishes. The chain goes down, then
    /// StartRotateUp, then StartWobblyRotation; null ends it.
    /// </summary>
    private System.Action m_NextRotationAction;

    #endregion

    #region Properties

    public override GameEnums.eBoostTypes BoostType
    {
        get { return GameEnums.eBoostTypes.WHEELIE_SURF; }
    }

    #endregion

    #region Unity methods

    // Update is called once per frame
    protected override void Update()
    {
        // The base update runs before the timers tick, so their callbacks see any state the base
        // class changed this frame.
        base.Update();

        m_WaveMoveInTimer.Update();
        m_WaveMoveOutTimer.Update();
        m_FrontWaveTimer.Update();

        m_TrainMovementTimer.Update();
        m_TrainRotationTimer.Update();
    }

    protected void OnDestroy()
    {
        // Destroy(wagon) removes the Wagon component after it has been detached from its path and
        // cleaned up; the list is then emptied.
        for (int i = 0; i < m_Wagons.Count; i++)
        {
            Wagon wagon = m_Wagons[i];
            wagon.DetachFromTrackPath();
            wagon.CleanUp();

            Destroy(wagon);
        }
        m_Wagons.Clear();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Every SetFloat in the timers writes to m_WaterMat. Assigning it as sharedMaterial makes
    /// those writes reach this renderer. The plane stays hidden until StartVFX.
    /// </summary>
    public override void Init(TrainVisual trainVisual, TrainController trainController)
    {
        base.Init(trainVisual, trainController);

        if (m_WaterPlane != null)
        {
            m_WaterPlane.Initialize();

            // Deep copy material
            m_WaterMat = new Material(m_WaterPlaneRenderer.material);
            m_WaterPlaneRenderer.sharedMaterial = m_WaterMat;

            m_WaterPlane.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the timer callbacks even when the controller or visual is missing. In that case,
    /// though, the wagons are not snapped and m_TrainBodyAnchor stays unset, which StartVFX needs.
    /// </summary>
    public override void InitPosition()
    {
        base.InitPosition();

        // Try to find a track path
        if (m_TrainController != null &&
            m_TrainVisual != null)
        {
            // Set the position first
            transform.position = m_TrainVisual.BoostAnchorsDictionary[GameEnums.eBoostTypes.WHEELIE_SURF][eBoostAnchor.DEFAULT].position;

            // This order is required, because AttachWagon searches the m_TrackPaths list filled
            // here.
            GatherNearbyTrackPaths();
            AttachWagons();

            // Register to track movement
            m_TrainController.OnTrainMove += MoveWagons;

            // Get train body animation anchor
            m_TrainBodyAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
        }

        // Create the intro
        m_WaveMoveInTimer.IsHandlingPauseManager = true;
        m_WaveMoveInTimer.m_OnUpdate = OnMoveInTimerUpdate;
        m_WaveMoveInTimer.m_OnDone = OnMoveInTimerEnded;

        // Create the outro
        m_WaveMoveOutTimer.IsHandlingPauseManager = true;
        m_WaveMoveOutTimer.m_OnUpdate = OnMoveOutTimerUpdate;
        m_WaveMoveOutTimer.m_OnDone = OnMoveOutTimerEnded;

        // Wave front timer
        m_FrontWaveTimer.IsHandlingPauseManager = true;
        m_FrontWaveTimer.m_OnUpdate = OnWaveFrontTimerUpate;
        m_FrontWaveTimer.m_OnDone = OnWaveFrontTimerEnded;

        // Setup train movement and rotations
        m_TrainMovementTimer.IsHandlingPauseManager = true;
        m_TrainMovementTimer.m_OnUpdate = OnTrainMovementTimerUpdate;
        m_TrainMovementTimer.m_OnDone = OnTrainMovementTimerDone;

        m_TrainRotationTimer.IsHandlingPauseManager = true;
        m_TrainRotationTimer.m_OnUpdate = OnTrainRotationTimerUpdate;
        m_TrainRotationTimer.m_OnDone = OnTrainRotationTimerDone;
    }

    public override void CleanUp()
    {
        // Remove movement register
        if (m_TrainController != null)
        {
            // Unsubscribing stops the controller from moving wagons and control points after
            // cleanup.
            m_TrainController.OnTrainMove -= MoveWagons;
        }

        base.CleanUp();

        // Destroy material deep copy
        if (m_WaterMat != null)
        {
            Destroy(m_WaterMat);
            m_WaterMat = null;
        }

        // Drops any pending rotation phase so a finishing timer cannot start another.
        m_NextRotationAction = null;
    }

    public override void StartVFX(float duration)
    {
        base.StartVFX(duration);

        // Setup wave appear
        m_IsWaveAppearing = true;
        // Both wave timers are stopped first so a running outro cannot keep lowering or fading the
        // plane over the new intro.
        m_WaveMoveInTimer.Stop();
        m_WaveMoveOutTimer.Stop();
        
        m_WaterPlane.gameObject.SetActive(true);
        // Restores full opacity, because a previous outro or Reset may have left it at 0.
        m_WaterMat.SetFloat(SHADER_OVERALL_TRANSPARENCY, 1);

        // Start wave up
        m_WagonToPlaneOffset = HIGH_WAVE_OFFSET;

        // Play wave front particles
        foreach (ParticleSystem ps in m_WaveFrontParticles)
        {
            ps.Play();
        }

        // Start the intro
        m_WaveMoveInTimer.Start();
        // Hops begin at wagon Count-2. With 5 wagons the holder goes 3→2, 2→1, then 1→0, each hop
        // lasting 0.8/5 = 0.16 s. It is then parented to wagon 0. With a single wagon the index is
        // -1, so it parents straight to wagon 0.
        m_WaveFrontWagonIndex = m_Wagons.Count - 2;
        // Detaches the holder from wagon 0, where the previous run left it, so the hops can place
        // it freely.
        m_ParticleHolder.transform.parent = transform;
        // Calling the end handler directly starts the first hop without waiting on the timer.
        OnWaveFrontTimerEnded();

        // Setup train movement
        m_PositionTarget = TRAIN_HEIGHT_TARGET;
        // Starting from the current local position lets the lift begin smoothly even if a previous
        // movement was cut short.
        m_PositionStart = m_TrainBodyAnchor.localPosition;
        m_TrainMovementTimer.Start(TRAIN_MOVEMENT_DURATION);

        // Setup train roation
        m_CurrentRotateEaseType = m_RotateDownEaseType;
        m_CurrentRotateEaseFunction = m_RotateDownEaseFunction;
        m_RotationTarget = TRAIN_DOWN_ROTATION_TARGET;
        m_NextRotationAction = StartRotateUp;
        // Starts the first of three rotation phases: 0.5 s to 15 degrees, then 1 s to -30 degrees,
        // then the timer stops.
        m_TrainRotationTimer.Start(TRAIN_DOWN_ROTATION_DURATION);
    }

    public override void StopVFX()
    {
        base.StopVFX();

        // Setup wave disappear
        m_IsWaveAppearing = false;

        // Stopping before starting restarts the outro from ratio 0 even if it was already running.
        m_WaveMoveInTimer.Stop();
        m_WaveMoveOutTimer.Stop();
        m_WaveMoveOutTimer.Start();

        // Stop wave front particles
        foreach (ParticleSystem ps in m_WaveFrontParticles)
        {
            ps.Stop();
        }

        // Setup train movement
        m_TrainMovementTimer.Stop();
        m_TrainRotationTimer.Stop();

        // Over 0.5 s the body returns to its rest position, and the rotation eases back to zero
        // with no following phase.
        m_PositionTarget = Vector3.zero;
        m_PositionStart = m_TrainBodyAnchor.localPosition;
        m_TrainMovementTimer.Start(TRAIN_MOVEMENT_CANCEL_DURATION);

        // Setup train roation
        m_CurrentRotateEaseType = m_RotateEndEaseType;
        m_CurrentRotateEaseFunction = m_RotateEndEaseFunction;
        m_RotationTarget = Vector3.zero;
        m_NextRotationAction = null;
        m_TrainRotationTimer.Start(TRAIN_END_ROTATION_DURATION);
    }

    public override void CancelStuntAnimation()
    {
        base.CancelStuntAnimation();

        // Reset train rotation and position
        m_TrainBodyAnchor.localEulerAngles = Vector3.zero;
        m_TrainBodyAnchor.localPosition = Vector3.zero;

        m_TrainRotationTimer.Stop();
        m_TrainMovementTimer.Stop();
    }

    public override void Reset()
    {
        base.Reset();

        // Halts every timer, clears the particles at once, and hides the plane. The next StartVFX
        // resets transparency, and the intro rewrites the clip value.
        m_FrontWaveTimer.Stop();
        m_WaveMoveInTimer.Stop();
        m_WaveMoveOutTimer.Stop();

        m_TrainMovementTimer.Stop();
        m_TrainRotationTimer.Stop();

        // Reset wave front particles
        foreach (ParticleSystem ps in m_WaveFrontParticles)
        {
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        // Hide the plane
        m_WaterPlane.gameObject.SetActive(false);
    }

    protected void OnTrainMovementTimerUpdate()
    {
        // A linear step of (target - start) × deltaTime / duration per frame. For example, going
        // from zero to (0,2,0) over 1 s at 60 fps adds about (0,0.033,0) each frame. The frame
        // steps only approximate the full distance, so OnTrainMovementTimerDone snaps to the exact
        // target.
        m_TrainBodyAnchor.localPosition += (m_PositionTarget - m_PositionStart) * Time.deltaTime * (1 / m_TrainMovementTimer.StartTime);
    }

    protected void OnTrainMovementTimerDone()
    {
        m_TrainBodyAnchor.localPosition = m_PositionTarget;
    }

    /// <summary>
    /// The eased 0–1 fraction comes from elapsed time over duration, using the current phase's
    /// ease, with overshoot and period both 0.
    /// </summary>
    protected void OnTrainRotationTimerUpdate()
    {
        // Evaluate start train rotation easing
        float ease = EaseManager.Evaluate(m_CurrentRotateEaseType, m_CurrentRotateEaseFunction, m_TrainRotationTimer.TimeSpent, m_TrainRotationTimer.StartTime, 0f, 0f);
        Quaternion targetRotation = Quaternion.Euler(m_RotationTarget);

        // Evaluate rotation
        m_TrainBodyAnchor.localRotation = Quaternion.Lerp(m_TrainBodyAnchor.localRotation, targetRotation, ease);
    }

    /// <summary>
    /// Runs the next rotation phase. During the StopVFX return phase the action is null, so nothing
    /// follows.
    /// </summary>
    protected void OnTrainRotationTimerDone()
    {
        if (m_NextRotationAction != null)
        {
            m_NextRotationAction();
        }
    }

    /// <summary>
    /// Called from the rotation timer's done callback, it restarts that same timer. The target is
    /// set after Start, which is fine because it is first read on the next update.
    /// </summary>
    protected void StartRotateUp()
    {
        // Evaluate end train rotation easing
        m_CurrentRotateEaseType = m_RotateUpEaseType;
        m_CurrentRotateEaseFunction = m_RotateUpEaseFunction;
        m_TrainRotationTimer.Start(TRAIN_UP_ROTATION_DURATION);
        m_RotationTarget = TRAIN_UP_ROTATION_TARGET;
        m_NextRotationAction = StartWobblyRotation;
    }

    /// <summary>
    /// The timer stops here, so the body holds the -30 degree pitch of the up phase until StopVFX
    /// or a cancel.
    /// </summary>
    protected void StartWobblyRotation()
    {
        // stop for now
        m_TrainRotationTimer.Stop();
    }

    protected void OnWaveFrontTimerUpate()
    {
        // Position and forward are both interpolated by the timer ratio, so the holder glides from
        // one wagon's pose to the next.
        Vector3 pos = Vector3.Lerp(m_WaveFrontInitialPos.transform.position, m_WaveFrontTarget.transform.position, m_FrontWaveTimer.Ratio);
        Vector3 forward = Vector3.Lerp(m_WaveFrontInitialPos.transform.forward, m_WaveFrontTarget.transform.forward, m_FrontWaveTimer.Ratio);

        m_ParticleHolder.transform.position = pos;
        m_ParticleHolder.transform.forward = forward;
    }

    /// <summary>
    /// Each call sets up one hop and lowers the index. The chain continues because the timer calls
    /// this handler again when each hop ends, until index 0 parents the holder to the front wagon.
    /// </summary>
    protected void OnWaveFrontTimerEnded()
    {
        if (m_IsWaveAppearing)
        {
            if (m_WaveFrontWagonIndex > 0)
            {
                m_WaveFrontTarget = m_Wagons[m_WaveFrontWagonIndex - 1];
                m_WaveFrontInitialPos = m_Wagons[m_WaveFrontWagonIndex];
                m_ParticleHolder.transform.position = m_WaveFrontInitialPos.transform.position;
                m_ParticleHolder.transform.forward = m_WaveFrontInitialPos.transform.forward;

                m_WaveFrontWagonIndex--;

                m_FrontWaveTimer.Start(WAVE_IN_DURATION / m_Wagons.Count);
            }
            else
            {
                // Assign it as the child of the first wagon
                m_ParticleHolder.transform.parent = m_Wagons[0].transform;
            }
        }
    }

    protected void OnMoveInTimerUpdate()
    {
        // Maps the intro ratio onto the clip range, for example 4 at the start and -1 at the end.
        m_WaterMat.SetFloat(SHADER_CLIP_VALUE, Mathf.Lerp(MAX_CLIP_VALUE, MIN_CLIP_VALUE, m_WaveMoveInTimer.Ratio));
    }

    protected void OnMoveInTimerEnded()
    {
    }

    protected void OnMoveOutTimerUpdate()
    {
        // At ratio 0.5 the offset is zero and transparency is 0.5; at the end the plane sits 3
        // units below the wagons and is fully transparent.
        m_WagonToPlaneOffset = Vector3.Lerp(HIGH_WAVE_OFFSET, LOW_WAVE_OFFSET, m_WaveMoveOutTimer.Ratio);
        m_WaterMat.SetFloat(SHADER_OVERALL_TRANSPARENCY, Mathf.Lerp(1, 0, m_WaveMoveOutTimer.Ratio));
    }

    protected void OnMoveOutTimerEnded()
    {
        // Turn off the wave plane
        m_WaterPlane.gameObject.SetActive(false);

        // Stop wave front particles
        foreach (ParticleSystem ps in m_WaveFrontParticles)
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Called with the distance the train moved. Wagon i drives control point i, and the offset is
    /// added in world space while the wagon's world rotation is copied.
    /// </summary>
    protected void MoveWagons(float distance)
    {
        for (int i = 0; i < m_Wagons.Count; i++)
        {
            Wagon wagon = m_Wagons[i];
            SkewPlaneControlPoint controlPoint = m_WaterPlane.ControlPoints[i];
            
            wagon.MoveBy(distance);
            controlPoint.transform.position = wagon.transform.position + m_WagonToPlaneOffset;
            controlPoint.transform.eulerAngles = wagon.transform.eulerAngles;
        }
    }

    /// <summary>
    /// Connecting paths are looked up through TrackController, and any it cannot return are
    /// skipped. The current path is added last, so in AttachWagon's strict comparison a connecting
    /// path at an equal distance wins over it.
    /// </summary>
    protected void GatherNearbyTrackPaths()
    {
        m_TrackPaths.Clear();

        TrackPath controllerPath = m_TrainController.Vehicle.CurrentTrackPath;
        
        for (int i = 0; i < controllerPath.m_ConnectingPaths.Count; i++)
        {
            TrackPath connectingPath = TrackController.Instance.GetTrackPath(controllerPath.m_ConnectingPaths[i]);
            if (connectingPath != null)
            {
                m_TrackPaths.Add(connectingPath);
            }
        }
        
        m_TrackPaths.Add(controllerPath);
    }

    protected void AttachWagons()
    {
        for (int i = 0; i < m_Wagons.Count; i++)
        {
            Wagon wagon = m_Wagons[i];
            if (wagon != null)
            {
                AttachWagon(wagon);
            }
        }
    }

    /// <summary>
    /// Finds the nearest point on each path to the wagon, turns it into a world position with
    /// GetPointOnPath, and keeps the closest one. If there is no non-null path, InitPosition
    /// receives a null path and Vector3.zero.
    /// </summary>
    protected void AttachWagon(Wagon wagon)
    {
        TrackPath closestPath = null;
        Vector3 closestPoint = Vector3.zero;
        Vector3 tempPoint = Vector3.zero;
        Vector3 wagonPos = wagon.transform.position;
        float closestDist = float.MaxValue;
        float currentDist = float.MaxValue;

        for (int i = 0; i < m_TrackPaths.Count; i++)
        {
            TrackPath trackPath = m_TrackPaths[i];
            if (trackPath != null)
            {
                // Find a point on the path
                tempPoint = trackPath.GetPointOnPath(trackPath.GetNearestPoint(wagonPos));

                // compare with closest point
                currentDist = Vector3.Distance(tempPoint, wagonPos);
                if (currentDist < closestDist)
                {
                    closestPath = trackPath;
                    closestDist = currentDist;
                    closestPoint = tempPoint;
                }
            }
        }

        // Snap to track
        wagon.InitPosition(closestPath, closestPoint);
    }
    #endregion
}
