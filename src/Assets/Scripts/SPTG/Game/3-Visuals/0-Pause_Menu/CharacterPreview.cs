/*
 * Shows one train on a turntable in a menu, rotating and whistling on tap. LoadTrain stores the
 * requested train and, after an optional pause-aware delay, InstantiateTrain builds it and swaps
 * it in as the active train. While a train is active, each frame the anchor turns slowly and
 * horizontal drags add extra turn. The train also slides along its own axis so its outer end eases
 * back toward a circle around this object. A touch released close to where it began plays the
 * whistle, and a timer blocks repeats.
 */
using UnityEngine;

public class CharacterPreview : MonoBehaviour, ITouchable
{
    protected const string DEFAULT_TRAIN_LAYER = "Train";

    /// <summary>
    /// Seconds per full automatic turn. 360 degrees over 20 seconds gives 18 degrees per second.
    /// </summary>
    protected const int ROTATION_DURATION = 20;

    protected const float SLIDING_EASE_STRENGTH = 10f;

    /// <summary>
    /// Dot-product threshold for "aligned". 0.999 is about 2.6 degrees between the two forward
    /// vectors.
    /// </summary>
    protected const float ONE_MINUS_EPSILON = 0.999f;

    /// <summary>
    /// Largest distance, in TouchEvent position units, between touch start and end that still
    /// counts as a tap.
    /// </summary>
    protected const float TAP_THRESHOLD = 1;

    protected const float ROTATION_SPEED_STRENGTH = 2f;

    protected const float WHEEL_ROTATION_SPEED = 3f;

    protected static readonly Vector3 FULL_ROTATION = new Vector3(0f, 360f, 0f);

    /// <summary>
    /// Yaw applied to the rotation anchor each time a new train is switched in.
    /// </summary>
    protected static readonly Vector3 INITIAL_ROTATION_VECTOR = new Vector3(0f, 220f, 0f);

    private const float PLAY_WHISTLE_DELAY = 1.5f;

    protected const float TRAIN_START_LOAD_DELAY = 0.3f;

    [SerializeField]
    protected Camera m_Camera;

    [SerializeField]
    protected Transform m_CircleRadiusAnchor;

    [SerializeField]
    protected Transform m_RotationAnchor;

    /// <summary>
    /// When empty, the "Train" layer is used and no layer or culling change is made.
    /// </summary>
    public string m_TrainPreviewLayerName;

    public float m_CameraViewPortXOffset;

    /// <summary>
    /// Zero or less loads at once and skips the next-train sound.
    /// </summary>
    [SerializeField]
    protected float m_DelayBeforeStartingTrainLoading = 0.3f;

    protected int m_TrainPreviewLayerValue;

    /// <summary>
    /// Holds the layer index returned by NameToLayer, not a bit mask.
    /// </summary>
    protected int m_DefaultLayerMask;

    protected GameEnums.eTrainIDs m_NextTrainToLoad;
    protected TrainVisual m_ActiveTrain;
    /// <summary>
    /// A freshly built, inactive train waiting to be promoted by SwitchToCachedTrain. It is null
    /// once promoted.
    /// </summary>
    protected TrainVisual m_CachedTrain;

    /// <summary>
    /// The train end used for sliding. It starts at BACK for each new train and changes when the
    /// other end lines up with the radius anchor.
    /// </summary>
    protected Transform m_CloserAnchor;

    protected TouchableComponent m_TouchableComponent;

    protected float m_CircleRadius;
    protected Vector2 m_CircleCenter2D;

    protected bool m_IsDragged;
    /// <summary>
    /// The horizontal drag delta from the latest move event. HandleRotation applies it once and
    /// then zeroes it.
    /// </summary>
    protected float m_DragRotationValue;

    protected float m_DeviceScreenSize;

    /// <summary>
    /// Delays the start of loading after LoadTrain. Its callback is OnLoadTrainDelayDone.
    /// </summary>
    protected Timer m_LoadTrainDelayTimer;

    protected bool m_PlayWhistleOnLoad;
    /// <summary>
    /// Callback kept until the whistle timer next finishes. It is run from ReenableWhistle.
    /// </summary>
    protected System.Action m_OnWhistleDelayEnded;

    /// <summary>
    /// Position where the current touch began. OnTouchEnded measures the tap distance from it.
    /// </summary>
    protected Vector2 m_TouchPositionDelta = Vector2.zero;

    protected bool m_CanPlayWhistle = true;

    /// <summary>
    /// Blocks spam-guarded whistles for 1.5 seconds, then calls ReenableWhistle.
    /// </summary>
    private Timer m_PlayWhistleTimer = new Timer(PLAY_WHISTLE_DELAY, false);

    public Transform RotationAnchor
    {
        get { return m_RotationAnchor; }
    }

    public GameEnums.eTrainIDs NextTrainToLoad
    {
        set { m_NextTrainToLoad = value; }
    }

    /// <summary>
    /// Layers are set before any train exists so that InstantiateTrain can compare against them.
    /// The circle is measured once here, so later moves of this object or the radius anchor are not
    /// reflected.
    /// </summary>
    protected virtual void Awake()
    {
        SetupCameraViewPort();

        SetupLayer();

        RegisterTouchComponent();

        m_DeviceScreenSize = HardwareManager.Instance.GetDeviceScreenSize();

        SetCircleRadius();

        // Both timers follow the pause manager, so delays do not run out while the game is paused.
        m_LoadTrainDelayTimer = new Timer(m_DelayBeforeStartingTrainLoading, false);
        m_LoadTrainDelayTimer.IsHandlingPauseManager = true;
        m_LoadTrainDelayTimer.m_OnDone = OnLoadTrainDelayDone;

        if (m_PlayWhistleTimer != null)
        {
            m_PlayWhistleTimer.IsHandlingPauseManager = true;
            m_PlayWhistleTimer.m_OnDone = ReenableWhistle;
        }
    }

    protected virtual void Update()
    {
        if (m_ActiveTrain != null)
        {
            HandleRotation();
            HandleTrainSliding();
        }

        if (m_LoadTrainDelayTimer != null)
            m_LoadTrainDelayTimer.Update();

        if (m_PlayWhistleTimer != null)
            m_PlayWhistleTimer.Update();
    }

    protected virtual void OnDestroy()
    {
        m_ActiveTrain = null;
        m_CachedTrain = null;
        if (m_LoadTrainDelayTimer != null)
        {
            m_LoadTrainDelayTimer.Stop();
            m_LoadTrainDelayTimer = null;
        }
        if (m_PlayWhistleTimer != null)
        {
            m_PlayWhistleTimer.Stop();
            m_PlayWhistleTimer.m_OnDone = null;
        }

        UnregisterTouchComponent();
    }

    /// <summary>
    /// Requesting the train already shown only restarts its wheels, with no reload and no whistle.
    /// Otherwise the id and whistle flag are stored, and a later call made during the delay
    /// replaces them. Loading NONE does nothing once the delay ends.
    /// </summary>
    public virtual void LoadTrain(GameEnums.eTrainIDs id = GameEnums.eTrainIDs.NONE, bool playWhistleOnLoad = false)
    {
        if (m_ActiveTrain != null && m_ActiveTrain.TrainID == id)
        {
            m_ActiveTrain.TrainAnimationController.WheelController.StartWheelAnimation();
            m_ActiveTrain.TrainAnimationController.WheelController.UpdateSpeedMultiplier(WHEEL_ROTATION_SPEED);

            return;
        }

        m_NextTrainToLoad = id;
        m_PlayWhistleOnLoad = playWhistleOnLoad;

        if (m_DelayBeforeStartingTrainLoading > 0f) m_LoadTrainDelayTimer.Start(m_DelayBeforeStartingTrainLoading);
        else OnLoadTrainDelayDone();
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        m_IsDragged = true;
        // Only the x delta from the latest move is kept. Vertical drags do not rotate.
        m_DragRotationValue = evt.deltaPosition.x;
    }

    /// <summary>
    /// Returning true claims the touch, so this preview receives its move and end events.
    /// </summary>
    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        m_TouchPositionDelta = evt.position;
        return true;
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        // A tap whistles with the spam guard. A drag ends only the drag state.
        if (Vector2.Distance(evt.position, m_TouchPositionDelta) < TAP_THRESHOLD)
            PlayWhistle(null, true);

        m_IsDragged = false;
    }

    /// <summary>
    /// Plays only when whistles are enabled and the active train has a whistle sound. With
    /// spamGuard, whistles are disabled until the 1.5 second timer re-enables them. Without it,
    /// m_CanPlayWhistle stays true and no timer starts.
    /// </summary>
    public virtual void PlayWhistle(System.Action onWhistleDelayEnded = null, bool spamGuard = false)
    {
        if (m_CanPlayWhistle && m_ActiveTrain != null && m_ActiveTrain.TrainSFXWhistle != null)
        {
            if (m_PlayWhistleTimer != null && spamGuard)
            {
                m_CanPlayWhistle = false;
                m_PlayWhistleTimer.Start();
            }

            AudioManager.Instance.PlaySFX(m_ActiveTrain.TrainSFXWhistle);
            if (onWhistleDelayEnded != null)
                m_OnWhistleDelayEnded = onWhistleDelayEnded;
        }
    }

    protected virtual void SetupCameraViewPort()
    {
        // Only the viewport's left edge moves. Width and height stay at full size.
        m_Camera.rect = new Rect(m_CameraViewPortXOffset, 0f, 1f, 1f);
    }

    protected virtual void SetupLayer()
    {
        m_DefaultLayerMask = LayerMask.NameToLayer(DEFAULT_TRAIN_LAYER);

        if (string.IsNullOrEmpty(m_TrainPreviewLayerName))
        {
            m_TrainPreviewLayerValue = m_DefaultLayerMask;
        }
        else
        {
            m_TrainPreviewLayerValue = LayerMask.NameToLayer(m_TrainPreviewLayerName);
        }

        // A custom layer isolates the preview: the camera renders only that layer, for example
        // layer 9 gives mask 512. This object's hierarchy is moved onto it.
        if (m_TrainPreviewLayerValue != m_DefaultLayerMask)
        {
            m_Camera.cullingMask = 1 << m_TrainPreviewLayerValue;
            GenericFunctions.SetLayerRecursively(gameObject, m_TrainPreviewLayerValue);
        }
    }

    /// <summary>
    /// Destroys the current train, then activates the cached one with running wheels and resets the
    /// turntable yaw. It does nothing when no train is cached.
    /// </summary>
    protected virtual void SwitchToCachedTrain()
    {
        if (m_CachedTrain != null)
        {
            RemoveTrain(m_ActiveTrain);
            m_CachedTrain.gameObject.SetActive(true);

            m_CachedTrain.TrainAnimationController.WheelController.StartWheelAnimation();
            m_CachedTrain.TrainAnimationController.WheelController.UpdateSpeedMultiplier(WHEEL_ROTATION_SPEED);

            m_ActiveTrain = m_CachedTrain;
            m_CachedTrain = null;

            ResetRotationAnchor();
        }
    }

    protected virtual void RegisterTouchComponent()
    {
        // Registered at priority Interface6 and swallowing touches, so lower handlers do not also
        // receive touches taken here. Only a single touch is handled.
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
        m_TouchableComponent.getTouchHandler().m_swallowsTouches = true;
        m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = false;
        m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches = false;
    }

    protected virtual void UnregisterTouchComponent()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    protected virtual void OnLoadTrainDelayDone()
    {
        // Loading is skipped while paused or when no train was requested.
        if (m_NextTrainToLoad != GameEnums.eTrainIDs.NONE && !PauseManager.Instance.IsPaused)
        {
            if (m_DelayBeforeStartingTrainLoading > 0f)
            {
                AudioManager.Instance.PlaySFX("GGT2_CS_NextTrain", false);
            }

            InstantiateTrain(m_NextTrainToLoad);
        }
    }

    /// <summary>
    /// Any cached train not yet promoted is destroyed first. The new train is built inactive, moved
    /// onto the preview layer and placed at the rotation anchor, then promoted at once.
    /// </summary>
    protected virtual void InstantiateTrain(GameEnums.eTrainIDs id)
    {
        if (m_CachedTrain != null)
        {
            Destroy(m_CachedTrain.gameObject);
        }

        OnTrainLoadingBegin();

        m_CachedTrain = ApplicationServices.Instance.TrainResourcesService.GetTrainVisualInstance(id);
        m_CachedTrain.Init(null);

        m_CachedTrain.InstantiateWagonsForMenus(id);

        if (m_TrainPreviewLayerValue != m_DefaultLayerMask)
        {
            GenericFunctions.SetLayerRecursively(m_CachedTrain.gameObject, m_TrainPreviewLayerValue);
        }

        m_CachedTrain.gameObject.SetActive(false);

        var prefabScale = m_CachedTrain.transform.localScale;
        m_CachedTrain.transform.SetParent(m_RotationAnchor);
        m_CachedTrain.transform.localPosition = Vector3.zero;
        m_CachedTrain.transform.localEulerAngles = Vector3.zero;
        m_CachedTrain.transform.localScale = prefabScale;

        // A virtual hook derived classes can change. The base version also sets unit scale.
        ParentTrainToRotationAnchor(m_CachedTrain);

        // Requires a BACK anchor in the train's anchor dictionary. HandleTrainSliding also needs
        // FRONT.
        m_CloserAnchor = m_CachedTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BACK];

        SwitchToCachedTrain();

        OnTrainLoadingEnd();
    }

    protected virtual void OnTrainLoadingBegin()
    { }

    /// <summary>
    /// The load whistle runs without the spam guard, so it does not block a following tap.
    /// </summary>
    protected virtual void OnTrainLoadingEnd()
    {
        if (m_PlayWhistleOnLoad)
        {
            PlayWhistle();
        }
    }

    protected virtual void RemoveTrain(TrainVisual trainVisualToRemove)
    {
        if (trainVisualToRemove != null)
        {
            Destroy(trainVisualToRemove.gameObject);
        }
    }

    protected virtual void ParentTrainToRotationAnchor(TrainVisual trainVisual)
    {
        trainVisual.transform.SetParent(m_RotationAnchor);
        trainVisual.transform.localPosition = Vector3.zero;
        trainVisual.transform.localEulerAngles = Vector3.zero;
        trainVisual.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Radius is measured in the XZ plane only. For example, center (0,0,0) and anchor (3,1,4) give
    /// 5.
    /// </summary>
    protected virtual void SetCircleRadius()
    {
        Vector2 circleRadiusAnchor2D = new Vector2(m_CircleRadiusAnchor.position.x, m_CircleRadiusAnchor.position.z);
        m_CircleCenter2D = new Vector2(transform.position.x, transform.position.z);

        m_CircleRadius = Vector2.Distance(circleRadiusAnchor2D, m_CircleCenter2D);
    }

    /// <summary>
    /// Automatic spin runs only when not dragging. A drag turns by -dx * 2 / screen size. For
    /// example, dx 50 on a size of 5 gives -20 degrees.
    /// </summary>
    protected virtual void HandleRotation()
    {
        if (!m_IsDragged)
        {
            m_RotationAnchor.transform.Rotate(FULL_ROTATION * Time.deltaTime / ROTATION_DURATION, Space.Self);
        }
        m_RotationAnchor.transform.Rotate(0, -m_DragRotationValue * ROTATION_SPEED_STRENGTH / m_DeviceScreenSize, 0, Space.Self);

        m_DragRotationValue = 0f;
    }

    /// <summary>
    /// Only when not dragging. The excess distance of the chosen end beyond the circle is scaled by
    /// how far that end's forward vector is from the radius anchor's forward. FRONT moves the train
    /// backward and BACK moves it forward along its local z. For example, excess 2, alignment 0.5
    /// and dt 0.02 move it 2*0.5*0.02/10 = 0.002.
    /// </summary>
    protected virtual void HandleTrainSliding()
    {
        if (!m_IsDragged)
        {
            float frontForwardAlignement = Vector3.Dot(m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT].forward, m_CircleRadiusAnchor.forward);

            // same comparison precision, in case both anchors were aligned, only one wagon would be chosen
            if (frontForwardAlignement >= ONE_MINUS_EPSILON)
            {
                m_CloserAnchor = m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT];
            }

            float backForwardAlignement = Vector3.Dot(m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BACK].forward, m_CircleRadiusAnchor.forward);

            // same comparison precision, in case both anchors were aligned, only one wagon would be chosen
            if (backForwardAlignement >= ONE_MINUS_EPSILON)
            {
                m_CloserAnchor = m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BACK];
            }

            float closerAlignement = m_CloserAnchor == m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT] ? frontForwardAlignement : backForwardAlignement;

            Vector2 anchor2d = new Vector2(m_CloserAnchor.position.x, m_CloserAnchor.position.z);
            var currentDistance = Vector2.Distance(anchor2d, m_CircleCenter2D) - m_CircleRadius;

            // Ends inside the circle produce no movement; the train is never pulled outward.
            var slidingDistance = Mathf.Max(0, currentDistance);
            slidingDistance = m_CloserAnchor == m_ActiveTrain.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT] ? -slidingDistance : slidingDistance;

            m_ActiveTrain.transform.Translate(0, 0, slidingDistance * (1f - closerAlignement) * Time.deltaTime / SLIDING_EASE_STRENGTH, Space.Self);
        }
    }

    protected virtual void ResetRotationAnchor()
    {
        // Called on every train switch, so each new train starts from the same yaw.
        m_RotationAnchor.localEulerAngles = INITIAL_ROTATION_VECTOR;
    }

    /// <summary>
    /// Re-enables whistles and runs any stored callback. The callback is not cleared, so it can run
    /// again on a later timer.
    /// </summary>
    private void ReenableWhistle()
    {
        m_CanPlayWhistle = true;
        if (m_OnWhistleDelayEnded != null)
            m_OnWhistleDelayEnded();
    }
}
