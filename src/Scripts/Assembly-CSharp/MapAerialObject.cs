/*
 * Moves one flying object along a path built from controller-supplied data. PlaySequence kills any
 * running sequence, places the container at the data's center point and assembles the waypoints,
 * closing the loop and reversing the order as the data and a random draw decide. It then builds a
 * DOTween path sequence that either loops without end or, for finite paths, also scales the object
 * in and out. Awake has to cache the starting scale and rotations first, because the scaling and
 * the rotation locking restore them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MapAerialObject : MonoBehaviour
{
    public enum eAerialObjects
    {
        FLYINGBIRD_BLUE,
        FLYINGBIRD_RED,
        FLYINGBIRD_ORANGE,
        PIDGEON,
        SEAGULL,
        STERNA,
        ALBATROSS,
        HOT_AIR_BALLOON_1,
        HOT_AIR_BALLOON_2,
        HOT_AIR_BALLOON_3,
        HOT_AIR_BALLOON_4,
    }

    #region Constants
    protected const float DEFAULT_AERIAL_SEQUENCE_DURATION      = 15f;
    protected const float DEFAULT_APPEARING_DURATION            = 0f;
    
    #endregion

    #region Members
    [HeaderAttribute("Components")]
    [SerializeField]
    protected Transform m_BaseContainer;

    [SerializeField]
    protected Transform m_AerialObjectTransform;

    // Animator
    [SerializeField]
    protected Animator m_Animator = null;

    [HeaderAttribute("Waypoints")]
    private List<Transform> m_Waypoints = new List<Transform>();

    [HeaderAttribute("Parameters")]
    [SerializeField]
    protected float m_Duration = DEFAULT_AERIAL_SEQUENCE_DURATION;

    [SerializeField]
    protected Ease m_EaseType = Ease.Linear;

    [SerializeField]
    protected float m_AppearDisappearDuration = 0f;

    protected Sequence m_AerialSequence;

    protected Timer m_AnimationDesyncTimer = new Timer(0f);
    
    protected float m_CachedDuration;
    protected Ease m_CachedEaseType;
    protected float m_CashedAppearDisapearDuration;
    protected Vector3 m_InitialObjectScale;
    protected float m_InitialLocalZEulerAngle;
    protected Quaternion m_InitialLocalRotation;
    protected Quaternion m_InitialAerialObjectWorldlRotation;
    protected MapAerialObjectsController.AerialData m_Data;

    #endregion

    #region Unity Interface
    public void Awake()
    {
        // These starting values are restored later: the scale is the target of the appear tween,
        // the container rotation is reapplied on every play, and the world rotation is reimposed
        // on each update when the data asks to preserve it.
        m_InitialAerialObjectWorldlRotation = m_AerialObjectTransform.rotation;
        m_InitialObjectScale = m_AerialObjectTransform.localScale;
        m_InitialLocalZEulerAngle = m_AerialObjectTransform.localEulerAngles.z;
        m_InitialLocalRotation = m_BaseContainer.localRotation;
    }

    private void Update()
    {
        m_AnimationDesyncTimer.Update();
    }
    #endregion

    #region Properties
    public bool IsPlayingSequence
    {
        get
        {
            return m_AerialSequence != null && m_AerialSequence.IsPlaying();
        }
    }
    #endregion

    #region Interface
    public void PlaySequence(MapAerialObjectsController.AerialData data)
    {
        StopSequence();

        m_BaseContainer.gameObject.SetActive(true);

        m_Data = data;

        if (m_Animator != null)
        {
            // The animator is frozen and then released after a random 0 to 2 seconds by the desync
            // timer, so objects started in the same frame do not animate in step.
            float animationStartDelay = UnityEngine.Random.Range(0f, 2f);
            m_Animator.speed = 0f;
            m_AnimationDesyncTimer.m_OnDone = PlayAnimation;
            m_AnimationDesyncTimer.Start(animationStartDelay);
        }

        m_Waypoints.Clear();
        m_Waypoints.AddRange(data.Waypoints);
        m_BaseContainer.transform.position = data.CenterPoint.position;
        m_BaseContainer.transform.localRotation = m_InitialLocalRotation;

        if(data.RandomizeRotation)
        {
            float angle = UnityEngine.Random.Range(0f, 360f);
            // The random angle is applied to the data's center point transform itself, about its
            // local forward axis, so the rotation stays on that transform after this call.
            data.CenterPoint.Rotate(Vector3.forward, angle);
        }

        Vector3[] waypoints = AssembleWaypoints();
        
		// The object starts on the first assembled waypoint, so the data must provide at least
		// one.
		this.m_AerialObjectTransform.position = waypoints[0];
        
        this.m_AerialSequence = DOTween.Sequence();

        Tweener pathTween = this.m_AerialObjectTransform.DOPath(waypoints, m_Duration, PathType.CatmullRom, PathMode.Full3D).SetLookAt(0.001f).SetEase(m_EaseType);

        int loops = m_Data.IsInfintiePath ? -1 : 0;
        this.m_AerialSequence.Append(pathTween).SetLoops(loops, LoopType.Incremental);  //Set the Append Type to incremental so the path goes one direction instead of back and forth

        if (!m_Data.IsInfintiePath)
        {
            // Appear
            this.m_AerialObjectTransform.localScale = Vector3.zero;
            // Example with a 15 second path and a 2 second fade: the scale grows from zero between
            // 0 and 2 s and shrinks between 13 and 15 s, ending exactly as the path does. With a
            // fade of 0, both changes are instant.
            m_AerialSequence.Insert(0f, m_AerialObjectTransform.DOScale(m_InitialObjectScale, m_AppearDisappearDuration).SetEase(Ease.Linear));

            // Disappear
            m_AerialSequence.Insert(m_Duration - m_AppearDisappearDuration, m_AerialObjectTransform.DOScale(Vector3.zero, m_AppearDisappearDuration).SetEase(Ease.Linear));
        }

        // Add Callbacks
        this.m_AerialSequence.OnComplete(OnSequenceCompleted);
        this.m_AerialSequence.OnUpdate(OnSequenceUpdate);
    }

    public void StopSequence()
    {
        if (m_AerialSequence != null)
        {
            m_AerialSequence.Kill();
            m_AerialSequence = null;
        }
    }
    #endregion

    #region Events
    protected void OnSequenceCompleted()
    {
    }

    protected void OnSequenceUpdate()
    {
        if (m_Data.PreserveWordRotation)
        {
            // This overwrites the look-at rotation of the path tween on every update, so the
            // object keeps its starting world orientation while it moves.
            m_AerialObjectTransform.rotation = m_InitialAerialObjectWorldlRotation;
        }
    }
    #endregion

    #region Path Types
    protected Vector3[] AssembleWaypoints()
    {
        List<Transform> transforms = new List<Transform>();
        transforms.AddRange(m_Waypoints);

        if (m_Data.CreateClosedLoop)
        {
            // Closing the loop repeats the first waypoint at the end, so A, B, C becomes A, B, C,
            // A.
            transforms.Add(transforms[0]);
        }

        Vector3[] waypoints = new Vector3[transforms.Count];

        // The integer range 1 to 9 holds four even values, so the given order is kept with a 4 in
        // 9 chance and reversed otherwise; reversed, A, B, C, A becomes A, C, B, A.
        int reverseDirection = UnityEngine.Random.Range(1, 10);

        if (reverseDirection % 2 == 0)
        {
            for (int i = 0; i < transforms.Count; i++)
            {
                waypoints[i] = transforms[i].position;
            }
        }
        else
        {
            for (int i = 0; i < transforms.Count; i++)
            {
                waypoints[i] = transforms[transforms.Count - 1 - i].position;
            }
        }

        return waypoints;
    }
    #endregion

    #region Animations
    protected void PlayAnimation()
    {
        m_Animator.speed = 1f;
    }
    #endregion
}
