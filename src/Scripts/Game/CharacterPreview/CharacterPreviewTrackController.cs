using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base controller for the train movement on tracks used in the interior CharacterPreview.
/// </summary>
public class CharacterPreviewTrackController : MonoBehaviour
{
    /// <summary>
    /// The speed the tracks are moving.
    /// </summary>
    protected const float TRACK_SPEED = 60;

    /// <summary>
    /// The default timer duration the train remains on the anchor before it starts moving out.
    /// </summary>
    protected const float TRAIN_MOVEMENT_DURATION = 1f;

    /// <summary>
    /// The ease function type to use when the train moves in to its anchor.
    /// </summary>
    protected static Ease TRAIN_IN_MOVEMENT_EASE_TYPE = Ease.OutQuad;

    /// <summary>
    /// The ease function to use when the train moves in to its anchor.
    /// </summary>
    protected static EaseFunction TRAIN_IN_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(TRAIN_IN_MOVEMENT_EASE_TYPE);

    /// <summary>
    /// A capped ratio for a timer recipient to know the current evolution for a scaling progression of the train.
    /// </summary>
    protected const float TRAIN_SCALING_TIMER_RATIO = 0.2f;

    /// <summary>
    /// The max distance from the train origin on the z axis that the train can reach in an idle movement.
    /// </summary>
    protected const float IDLE_MAX_DISTANCE = 2.0f;

    /// <summary>
    /// The number of steps the idle movement has.
    /// </summary>
    protected const int IDLE_MOVEMENT_COUNT = 9;

    /// <summary>
    /// The list of CharacterPreviewTracks from back to front.
    /// </summary>
    [SerializeField]
    protected List<CharacterPreviewTrack> m_Tracks = new List<CharacterPreviewTrack>();

    /// <summary>
    /// The anchor where the whole tracks container starts.
    /// </summary>
    [SerializeField]
    protected Transform m_StartAnchor;

    /// <summary>
    /// The anchor where the whole tracks container should be at the end of its movement.
    /// </summary>
    [SerializeField]
    protected Transform m_EndAnchor;

    /// <summary>
    /// The anchor where the tracks appear when in alpha.
    /// </summary>
    [SerializeField]
    protected Transform m_TracksFrontFadeStartAnchor;

    /// <summary>
    /// The anchor where the tracks disappear when in alpha.
    /// </summary>
    [SerializeField]
    protected Transform m_TracksFrontFadeEndAnchor;

    /// <summary>
    /// The anchor where the tracks disappear when back in alpha.
    /// </summary>
    [SerializeField]
    protected Transform m_TracksBackFadeStartAnchor;

    /// <summary>
    /// The anchor where the tracks appear when back in alpha.
    /// </summary>
    [SerializeField]
    protected Transform m_TracksBackFadeEndAnchor;

    /// <summary>
    /// The anchor where the train appears.
    /// </summary>
    [SerializeField]
    protected Transform m_TrainAppearanceAnchor;

    /// <summary>
    /// The anchor where the train is positioned to show itself on tracks.
    /// </summary>
    [SerializeField]
    protected Transform m_TrainAnchor;

    /// <summary>
    /// The anchor where the train disappears.
    /// </summary>
    [SerializeField]
    protected Transform m_TrainDisappearanceAnchor;

    /// <summary>
    /// The actual layer order of the tracks, from back to forth.
    /// </summary>
    protected CharacterPreviewTrack[] m_CurrentTracksOrder;

    /// <summary>
    /// Defines whether or not the train visuals disappear smoothly.
    /// </summary>
    [SerializeField]
    protected bool m_SmoothTrainRemoval = true;

    /// <summary>
    /// The duration of the train appearance movement.
    /// </summary>
    [SerializeField]
    protected float m_TrainMovementDuration = TRAIN_MOVEMENT_DURATION;

    /// <summary>
    /// Defines whether or not the tracks are set.
    /// </summary>
    protected bool m_TrackInitialized = false;

    /// <summary>
    /// Defines whether or not the idle movement is inverted or not.
    /// </summary>
    [SerializeField]
    protected bool m_IdleMovementIsReversed = false;

    /// <summary>
    /// Defines whether or not the train is allowed to play the idle movement.
    /// </summary>
    protected bool m_CanPlayIdleMovement = true;

    /// <summary>
    /// The list of train visuals that are removing.
    /// </summary>
    protected List<TrainVisual> m_TrainsToRemove = new List<TrainVisual>(5);
    
    /// <summary>
    /// The list of train removing tweener.
    /// </summary>
    protected List<Tweener> m_TrainRemovingTweens = new List<Tweener>(5);

    /// <summary>
    /// The train visual currently shown on the tracks.
    /// </summary>
    protected TrainVisual m_ActiveTrain;

    /// <summary>
    /// The timer used for timing train's movement to anchor.
    /// </summary>
    protected Timer m_TrainMovementTimer;

    /// <summary>
    /// The sequence playing the idle movement of the train.
    /// </summary>
    protected Sequence m_Sequence;

    /// <summary>
    /// The anchor where the train appears.
    /// </summary>
    public Transform TrainAppearanceAnchor
    {
        get
        {
            return m_TrainAppearanceAnchor;
        }
    }

    /// <summary>
    /// The anchor where the train is positioned to show itself on tracks.
    /// </summary>
    public Transform TrainAnchor
    {
        get
        {
            return m_TrainAnchor;
        }
        set {
            m_TrainAnchor = value;
        }
    }

    /// <summary>
    /// The anchor where the train disappears.
    /// </summary>
    public Transform TrainDisappearanceAnchor
    {
        get
        {
            return m_TrainDisappearanceAnchor;
        }
    }

    /// <summary>
    /// The train Visual that is currently used.
    /// </summary>
    public TrainVisual ActiveTrain
    {
        get
        {
            return m_ActiveTrain;
        }
    }

    #region MonoBehaviour Functions

    /// <summary>
    /// Update function. The tracks are moved in this update.
    /// </summary>
    protected virtual void Update()
    {
        // m_CurrentTracksOrder exists only after SetupTracks, which is what sets this flag.
        if (m_TrackInitialized)
        {
            MoveTracks();
        }

        if (m_TrainMovementTimer != null)
        {
            m_TrainMovementTimer.Update();
        }

        for (int i = 0; i < m_Tracks.Count; i++)
        {
            // Fades are refreshed every frame, including before Init.
            m_Tracks[i].UpdateFadeProperty(m_TracksFrontFadeStartAnchor, m_TracksFrontFadeEndAnchor, m_TracksBackFadeStartAnchor, m_TracksBackFadeEndAnchor);
        }
    }

    /// <summary>
    /// Destroy callback. Where all cleaning is done.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (m_CurrentTracksOrder != null)
        {
            m_CurrentTracksOrder = null;
        }

        if (m_TrainMovementTimer != null)
        {
            m_TrainMovementTimer.Stop();
            m_TrainMovementTimer = null;
        }

        if (m_TrainRemovingTweens != null)
        {
            // Tweens are killed without completing, so their OnComplete never runs. The trains
            // they carried are destroyed directly below instead.
            for (int i = m_TrainRemovingTweens.Count - 1; i >= 0; i--)
            {
                if (m_TrainRemovingTweens[i] != null)
                {
                    m_TrainRemovingTweens[i].Kill(false);
                    m_TrainRemovingTweens[i] = null;
                }
            }
            m_TrainRemovingTweens.Clear();
            m_TrainRemovingTweens = null;
        }

        if (m_TrainsToRemove != null)
        {
            for (int i = m_TrainsToRemove.Count - 1; i >= 0; i--)
            {
                if (m_TrainsToRemove[i] != null)
                {
                    Destroy(m_TrainsToRemove[i].gameObject);
                    m_TrainsToRemove[i] = null;
                }
            }
            m_TrainsToRemove.Clear();
            m_TrainsToRemove = null;
        }

        if (m_Sequence != null)
        {
            m_Sequence.Kill(false);
            m_Sequence = null;
        }
    }

    #endregion

    /// <summary>
    /// Inits the controller.
    /// </summary>
    public virtual void Init()
    {
        // SetupTracks runs first. The timer is built from the serialized duration, so changes made
        // to it after Init don't reach the timer.
        SetupTracks();
        m_TrainMovementTimer = new Timer(m_TrainMovementDuration, false);
        m_TrainMovementTimer.IsHandlingPauseManager = true;
        m_TrainMovementTimer.m_OnUpdate = OnTrainAnchorMovementUpdate;
        m_TrainMovementTimer.m_OnDone = OnTrainAnchorMovementDone;
    }

    /// <summary>
    /// Sets a train to start moving from its spawn anchor to its train anchor.
    /// </summary>
    /// <param name="activeTrain">The train visual to set.</param>
    public virtual void SetTrainToAppearanceAnchor(TrainVisual activeTrain)
    {
        activeTrain.gameObject.SetActive(true);
        m_ActiveTrain = activeTrain;
        if (m_TrainAppearanceAnchor != null)
        {
            // The train takes the anchor's parent so that its local position is in the same space
            // as the anchor's. It starts at zero scale, and the timer grows it during the move in.
            m_ActiveTrain.transform.parent = m_TrainAppearanceAnchor.parent;
            m_ActiveTrain.transform.localEulerAngles = Vector3.zero;
            m_ActiveTrain.transform.localPosition = m_TrainAppearanceAnchor.localPosition - GetTrainOffset(m_ActiveTrain);
            m_ActiveTrain.transform.localScale = Vector3.zero;
            if (m_TrainMovementTimer != null)
            {
                // The timer exists only after Init.
                m_TrainMovementTimer.Start();
            }
        }
        else
        {
            // Without an appearance anchor, the train is put straight onto its anchor at full
            // scale and starts idling at once.
            m_ActiveTrain.transform.parent = m_TrainAnchor.parent;
            m_ActiveTrain.transform.localEulerAngles = Vector3.zero;
            m_ActiveTrain.transform.localPosition = m_TrainAnchor.localPosition - GetTrainOffset(m_ActiveTrain);
            m_ActiveTrain.transform.localScale = Vector3.one;
            PlayIdleMovement();
        }
    }

    /// <summary>
    /// The callback called then the loading of a new train begins.
    /// </summary>
    public virtual void OnNewTrainLoadingBegin()
    {
        // Only the instant mode removes the old train here. In smooth mode, the train stays until
        // RemoveTrain is called for it.
        if (!m_SmoothTrainRemoval)
        {
            if (m_ActiveTrain != null) {
                RemoveTrain(m_ActiveTrain);
            }
        }
    }

    /// <summary>
    /// Removes a train from the tracks.
    /// </summary>
    /// <param name="trainVisualToRemove">The train visual that is being removed.</param>
    /// <param name="onRemovalDoneAction">An actionto perforlm when the removal is done.</param>
    public virtual void RemoveTrain(TrainVisual trainVisualToRemove, Action onRemovalDoneAction = null)
    {
        // A null train is ignored.
        if (trainVisualToRemove == null)
        {
            return;
        }
        // There is a single idle sequence, so it is stopped whichever train is removed.
        StopIdleMovement();

        // The timer is stopped before m_ActiveTrain is cleared, because its update callback
        // dereferences m_ActiveTrain on every tick.
        if (trainVisualToRemove == m_ActiveTrain)
        {
            if (m_TrainMovementTimer != null)
            {
                m_TrainMovementTimer.Stop();
            }
            m_ActiveTrain = null;
        }

        if (m_SmoothTrainRemoval)
        {
            CleanTrainRemovingTweenerList();
            m_TrainsToRemove.Add(trainVisualToRemove);
            // The train is reset to full scale in case it is removed in the middle of its
            // scale-in.
            trainVisualToRemove.transform.localScale = Vector3.one;
            // This uses the fixed TRAIN_MOVEMENT_DURATION, not the serialized
            // m_TrainMovementDuration. The completion callback drops the train from the pending
            // list and destroys it. onRemovalDoneAction is invoked only on this path.
            Tweener trainTween = trainVisualToRemove.transform.DOLocalMove(m_TrainDisappearanceAnchor.localPosition - GetTrainOffset(trainVisualToRemove), TRAIN_MOVEMENT_DURATION).SetEase(Ease.InQuad).OnComplete(() =>
            {
                m_TrainsToRemove.Remove(trainVisualToRemove);
                Destroy(trainVisualToRemove.gameObject);
                if (onRemovalDoneAction != null)
                {
                    onRemovalDoneAction();
                }
            });
            m_TrainRemovingTweens.Add(trainTween);
        }
        else
        {
            Destroy(trainVisualToRemove.gameObject);
        }
    }

    /// <summary>
    /// Sets the tracks to their first positions.
    /// </summary>
    protected virtual void SetupTracks()
    {
        m_TrackInitialized = true;

        m_CurrentTracksOrder = new CharacterPreviewTrack[m_Tracks.Count];
        for (int i = 0; i < m_Tracks.Count; i++)
        {
            m_Tracks[i].Init();
            if (i == 0)
            {
                m_Tracks[i].transform.localPosition = m_StartAnchor.localPosition;
            }
            else
            {
                // Tracks are laid end to end along +x, with centers half of each length apart.
                // Example: with the start at x 0 and lengths 10 and 20, the second center lands at
                // 15.
                m_Tracks[i].transform.localPosition = m_Tracks[i - 1].transform.localPosition + new Vector3(m_Tracks[i - 1].Length / 2 + m_Tracks[i].Length / 2, 0, 0);
            }
            m_CurrentTracksOrder[i] = m_Tracks[i];
        }
    }

    /// <summary>
    /// Moves the tracks.
    /// </summary>
    protected virtual void MoveTracks()
    {
        for (int i = 0; i < m_CurrentTracksOrder.Length; i++)
        {
            // TRACK_SPEED is in local units per second. At 60 and 30 frames per second, each track
            // moves 2 units a frame.
            m_CurrentTracksOrder[i].transform.localPosition += new Vector3(TRACK_SPEED * Time.deltaTime, 0, 0);
        }

        // This is a while rather than an if, so a long frame that pushes several tracks past the
        // end anchor recycles all of them in that frame.
        while (IsLastTrackBeyondEndAnchor())
        {
            // The tossed track moves to index 0, which keeps the array ordered back to front. It
            // is then placed behind the former first track, with their centers half of each length
            // apart.
            CharacterPreviewTrack trackTossed = m_CurrentTracksOrder[m_CurrentTracksOrder.Length - 1];
            for (int i = m_CurrentTracksOrder.Length - 2; i >= 0; i--)
            {
                m_CurrentTracksOrder[i + 1] = m_CurrentTracksOrder[i];
            }
            m_CurrentTracksOrder[0] = trackTossed;
            // This needs at least two tracks, because the neighbour read here is index 1.
            trackTossed.transform.localPosition = m_CurrentTracksOrder[1].transform.localPosition - new Vector3(m_CurrentTracksOrder[1].Length / 2 + trackTossed.Length / 2, 0, 0);
        }
    }

    /// <summary>
    /// Checks if the last track positionned is above the end anchor or not.
    /// </summary>
    /// <returns>True if the last track positionned is above the end anchor, false otherwise.</returns>
    protected virtual bool IsLastTrackBeyondEndAnchor() {
        CharacterPreviewTrack lastTrackPositionned = m_CurrentTracksOrder[m_CurrentTracksOrder.Length - 1];
        // The position is the track's center, yet a full Length is subtracted, so a track is
        // recycled only once its rear edge is half a length past the end anchor. Example: with
        // Length 20 and the end anchor at x 30, recycling starts at center 50, when the rear edge
        // is at 40.
        return (lastTrackPositionned.transform.localPosition.x - lastTrackPositionned.Length) >= m_EndAnchor.localPosition.x;
    }

    /// <summary>
    /// Gets the train offset.
    /// </summary>
    /// <param name="trainVisual">The train visual used.</param>
    /// <returns>The offset of the train for the train visual.</returns>
    protected virtual Vector3 GetTrainOffset(TrainVisual trainVisual)
    {
        // Both FRONT_GROUND_ANCHOR and CENTER must be in the dictionary, or the lookup throws.
        // Only z is offset. Example: a front at z 3 and a center at z 1 give (0, 0, 2), so the
        // train root is placed 2 units before the target on z.
        float zOffset = trainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR].localPosition.z - trainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.CENTER].localPosition.z;
        return new Vector3(0, 0, zOffset);
    }

    /// <summary>
    /// The callback called on update for the train anchor movement.
    /// </summary>
    protected virtual void OnTrainAnchorMovementUpdate()
    {
        // Position uses the OutQuad-eased ratio, while scale uses the raw ratio. Start and end are
        // recomputed on every tick, so anchors moved mid-move are followed.
        float ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(TRAIN_IN_MOVEMENT_EASE_TYPE, TRAIN_IN_EASE_FUNCTION, m_TrainMovementTimer.Ratio, 1f);
        m_ActiveTrain.transform.localPosition = Vector3.Lerp(m_TrainAppearanceAnchor.localPosition - GetTrainOffset(m_ActiveTrain), m_TrainAnchor.localPosition - GetTrainOffset(m_ActiveTrain), ratio);
        if (m_TrainMovementTimer.Ratio <= TRAIN_SCALING_TIMER_RATIO) 
        {
            // Scale grows linearly over the first 20% of the timer. Example: with a 1 s duration,
            // at 0.1 s the ratio is 0.1 and the scale is 0.5.
            float currentScale = m_TrainMovementTimer.Ratio / TRAIN_SCALING_TIMER_RATIO;
            m_ActiveTrain.transform.localScale = new Vector3(currentScale, currentScale, currentScale);
        }
        else
        {
            m_ActiveTrain.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The callback called when the train anchor movement is done.
    /// </summary>
    protected virtual void OnTrainAnchorMovementDone()
    {
        // The train snaps to the exact end, because the last update may stop short of ratio 1 and
        // PlayIdleMovement takes the current z as its origin.
        m_ActiveTrain.transform.localPosition = m_TrainAnchor.localPosition - GetTrainOffset(m_ActiveTrain);
        PlayIdleMovement();
    }

    /// <summary>
    /// Removes the null tween referenced in the train removing list.
    /// </summary>
    protected virtual void CleanTrainRemovingTweenerList()
    {
        if (m_TrainRemovingTweens != null)
        {
            for (int i = m_TrainRemovingTweens.Count - 1; i >= 0; i--)
            {
                if (m_TrainRemovingTweens[i] == null)
                {
                    m_TrainRemovingTweens.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Plays the Idle Movement.
    /// </summary>
    protected void PlayIdleMovement()
    {
        if (!m_CanPlayIdleMovement)
        {
            return;
        }

        // Killing the previous sequence keeps two sequences from driving the same transform.
        if (m_Sequence != null)
        {
            m_Sequence.Kill(false);
        }
        m_Sequence = DOTween.Sequence();
        // The idle origin is the train's z at call time, so this must run with the train at rest
        // on its anchor.
        float origin = m_ActiveTrain.transform.localPosition.z;
        for (int i = 0; i < IDLE_MOVEMENT_COUNT; i++)
        {
            float destination = origin;
            // Even steps go behind the origin and odd steps go ahead, swapped when reversed. Each
            // step is at most IDLE_MAX_DISTANCE away.
            if ((!m_IdleMovementIsReversed && i % 2 == 0) || (m_IdleMovementIsReversed && i % 2 == 1))
            {
                destination = UnityEngine.Random.Range(origin - IDLE_MAX_DISTANCE, origin);
            } else {
                destination = UnityEngine.Random.Range(origin + IDLE_MAX_DISTANCE, origin);
            }

            m_Sequence.Append(m_ActiveTrain.transform.DOLocalMoveZ(destination, m_TrainMovementDuration).SetEase(Ease.InOutQuad));
        }
        // A final step back to the origin makes each restart seamless. Destinations are drawn once
        // per call, so every loop repeats the same path. With the defaults, a loop lasts 10 steps
        // of 1 s.
        m_Sequence.Append(m_ActiveTrain.transform.DOLocalMoveZ(origin, m_TrainMovementDuration).SetEase(Ease.InOutQuad));
        m_Sequence.SetLoops(-1, LoopType.Restart);
    }

    /// <summary>
    /// Stops the Idle Movement.
    /// </summary>
    protected void StopIdleMovement()
    {
        if (m_Sequence != null)
        {
            // Killing without completing leaves the train wherever the current step had reached.
            m_Sequence.Kill(false);
        }
    }
}
