using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// A CharacterPreviewTrackController for the store. It handles the presentation and the payoff environment.
/// </summary>
public class StoreCharacterPreviewTrackController : CharacterPreviewTrackController
{
    /// <summary>
    /// The duration for the train to move from an anchor to the other when for the presentation or the payoff.
    /// </summary>
    protected const float DURATION_TO_PRESENTATION = 0.7f;

    /// <summary>
    /// The easing to use for fading back anchors end reculation when playing the payoff.
    /// </summary>
    protected static Ease FADE_END_EXTENSION_EASE_TYPE = Ease.InOutQuint;

    /// <summary>
    /// The easing function to use for fading back anchors end reculation when playing the payoff.
    /// </summary>
    protected static EaseFunction FADE_END_EXTENSION_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(FADE_END_EXTENSION_EASE_TYPE);

    /// <summary>
    /// The easing to use for moving from the presentation anchor to the payoff anchor when playing the payoff.
    /// </summary>
    protected static Ease PAYOFF_MOVEMENT_EASE_TYPE = Ease.InOutQuint;

    /// <summary>
    /// The easing function to use for moving from the presentation anchor to the payoff anchor when playing the payoff.
    /// </summary>
    protected static EaseFunction PAYOFF_MOVEMENT_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(PAYOFF_MOVEMENT_EASE_TYPE);

    /// <summary>
    /// The speed multiplier to apply on wheels.
    /// </summary>
    protected const float WHEEL_ROTATION_SPEED = 3f;

    /// <summary>
    /// An additional distance to push the fade back end anchor to.
    /// </summary>
    protected const float ADDITIONNAL_FADE_BACK_END_DISTANCE = 15f;

    /// <summary>
    /// An additional distance to push the fade front end anchor to.
    /// </summary>
    protected const float ADDITIONNAL_FADE_FRONT_END_DISTANCE = -30f;

    /// <summary>
    /// Defines whether or not the payoff environment is prepared.
    /// </summary>
    protected bool m_IsPlayingPayoff = false;

    /// <summary>
    /// A timer to manage the extension of the backward and forward fading in the payoff.
    /// </summary>
    protected Timer m_FadeEndExtensionTimer = new Timer(DURATION_TO_PRESENTATION, false);

    /// <summary>
    /// A timer to manage the movement to the payoff anchor in the payoff.
    /// </summary>
    protected Timer m_MoveToPayoffAnchorTimer = new Timer(DURATION_TO_PRESENTATION, false);

    /// <summary>
    /// An action to call when the presentation process is done.
    /// </summary>
    public Action m_OnPresentationDone;

    /// <summary>
    /// The anchor where the train is positioned to show itself to the user at the start of the presentation.
    /// </summary>
    [SerializeField]
    protected Transform m_TrainPresentationAnchor;

    /// <summary>
    /// The anchor where the train is positioned to show its VO to the user at the end of the presentation.
    /// </summary>
    [SerializeField]
    protected Transform m_TrainPayoffAnchor;

    /// <summary>
    /// The eliteUIPanel that wraps the entire preview to enable its disabled state as the entire scene slides in its initial position.
    /// </summary>
    [SerializeField]
    protected EliteUIPanel m_ContainerPanel;

    /// <summary>
    /// The anchor loaded duruing the interior loading that place the preview in the background for the payoff.
    /// </summary>
    [SerializeField]
    protected Transform m_PayoffAnchor;

    /// <summary>
    /// Defines whether or not the train is at the presentation anchor.
    /// </summary>
    protected bool m_TrainIsAtPresentationAnchor = false;

    /// <summary>
    /// Defines whether or not the train VO is finished.
    /// </summary>
    protected bool m_TrainVOIsDone = false;

    /// <summary>
    /// The tweener used to move the train to anchors.
    /// </summary>
    protected Tweener m_PresentationTweener;

    /// <summary>
    /// The base position of the fade back start anchor before its update in the payoff.
    /// </summary>
    protected Vector3 m_PayoffFadeBackStartPosition;

    /// <summary>
    /// The base position of the fade front start anchor before its update in the payoff.
    /// </summary>
    protected Vector3 m_PayoffFadeFrontStartPosition;

    /// <summary>
    /// The moving fade back end anchor destination position in the payoff.
    /// </summary>
    protected Vector3 m_PayoffFadeBackEndPosition;

    /// <summary>
    /// The moving fade front end anchor destination position in the payoff.
    /// </summary>
    protected Vector3 m_PayoffFadeFrontEndPosition;

    /// <summary>
    /// The position of the interior CharacterPreview before the payoff.
    /// </summary>
    protected Vector3 m_PrepayoffLocalPosition;

    /// <summary>
    /// The euler angles of the interior CharacterPreview before the payoff.
    /// </summary>
    protected Vector3 m_PrepayoffLocalEulerAngle;

    /// <summary>
    /// The scale of the interior CharacterPreview before the payoff.
    /// </summary>
    protected Vector3 m_PrepayoffLocalScale;

    #region MonoBehaviour Functions

    /// <summary>
    /// Destroy callback.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The tween is killed without completing, so the anchor callbacks don't run on a destroyed
        // object.
        if (m_PresentationTweener != null)
        {
            m_PresentationTweener.Kill(false);
            m_PresentationTweener = null;
        }

        if (m_FadeEndExtensionTimer != null)
        {
            m_FadeEndExtensionTimer.Stop();
        }

        if (m_MoveToPayoffAnchorTimer != null)
        {
            m_MoveToPayoffAnchorTimer.Stop();
        }
    }

    /// <summary>
    /// OnEnable callback.
    /// </summary>
    protected virtual void OnEnable()
    {
        // The wheel animation restarts when the preview is re-enabled with a train on it.
        if (m_ActiveTrain != null)
        {
            m_ActiveTrain.TrainAnimationController.WheelController.StartWheelAnimation();
            m_ActiveTrain.TrainAnimationController.WheelController.UpdateSpeedMultiplier(WHEEL_ROTATION_SPEED);
        }
    }

    /// <summary>
    /// Update callback. The payoff timers are updated in this update.
    /// </summary>
    protected override void Update()
    {
        // base.Update feeds the fade anchors to the tracks before the extension timer moves them,
        // so the tracks lag the anchors by one frame.
        base.Update();

        if (m_FadeEndExtensionTimer != null)
        {
            m_FadeEndExtensionTimer.Update();
        }

        if (m_MoveToPayoffAnchorTimer != null)
        {
            m_MoveToPayoffAnchorTimer.Update();
        }
    }

    #endregion
    
    /// <summary>
    /// Inits the tracks controller and the controlled objects.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_ContainerPanel.Initialize();
        // Idle stays off until PrepareForPayoff, so the train rests still when it arrives at the
        // presentation and train anchors.
        m_CanPlayIdleMovement = false;

        // The designed fade anchor positions are captured before being zeroed, because they are
        // the payoff targets. Call Init only once: a second call would capture the zeroed anchors.
        // End anchors get extra reach; for example, a back end at x 40 becomes 55, and a front end
        // at x -10 becomes -40.
        m_PayoffFadeBackStartPosition = m_TracksBackFadeStartAnchor.localPosition;
        m_PayoffFadeFrontStartPosition = m_TracksFrontFadeStartAnchor.localPosition;
        m_PayoffFadeBackEndPosition = m_TracksBackFadeEndAnchor.localPosition + new Vector3(ADDITIONNAL_FADE_BACK_END_DISTANCE, 0, 0);
        m_PayoffFadeFrontEndPosition = m_TracksFrontFadeEndAnchor.localPosition + new Vector3(ADDITIONNAL_FADE_FRONT_END_DISTANCE, 0, 0);

        // The anchors collapse to the local origin until the payoff extension lerps them out.
        m_TracksBackFadeStartAnchor.localPosition = Vector3.zero;
        m_TracksFrontFadeStartAnchor.localPosition = Vector3.zero;
        m_TracksBackFadeEndAnchor.localPosition = Vector3.zero;
        m_TracksFrontFadeEndAnchor.localPosition = Vector3.zero;

        // Tracks are only hidden. SetupTracks has already run, so MoveTracks keeps moving them
        // while they are inactive.
        for (int i = 0; i < m_Tracks.Count; i++)
        {
            m_Tracks[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the train to the presentation anchor and prepares the presentation callbacks.
    /// </summary>
    public void MoveToPresentationAnchor()
    {
        if (m_ActiveTrain != null)
        {
            // The move starts before the VO because, when there is no VO, the VO callback fires at
            // once. The presentation completes only when both the move and the VO have finished,
            // in either order.
            MoveToAnchor(m_TrainPresentationAnchor, DURATION_TO_PRESENTATION, Ease.InOutQuad, OnTrainAtPresentationAnchor);
            // Full scale is set in case the base scale-in was interrupted, since MoveToAnchor
            // stops its timer.
            m_ActiveTrain.transform.localScale = Vector3.one;
            PlayTrainVO();
        }
    }

    /// <summary>
    /// Moves the train to the regular train anchor and prepares the post presentation callbacks.
    /// </summary>
    public void MoveToTrainAnchor()
    {
        if (m_ActiveTrain != null)
        {
            // These flags are reset only here. A new presentation needs this call first, or its
            // completion fires on the first of the two events.
            m_TrainIsAtPresentationAnchor = false;
            m_TrainVOIsDone = false;
            MoveToAnchor(m_TrainAnchor, DURATION_TO_PRESENTATION, Ease.InOutQuad, OnTrainAtTrainAnchor);
            m_ActiveTrain.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Shows the preview container panel.
    /// </summary>
    /// <param name="snap">Defines whether or not the panel must snap to its destination without animation.</param>
    public void Show(bool snap)
    {
        if (snap)
        {
            m_ContainerPanel.Show(0, false, true);
        }
        else
        {
            m_ContainerPanel.Show(false, true);
        }
    }

    /// <summary>
    /// Hides the preview container panel.
    /// </summary>
    /// <param name="snap">Defines whether or not the panel must snap to its destination without animation.</param>
    /// <param name="action">An action to perform when the hiding is done.</param>
    public void Hide(bool snap, Action<bool, EliteUIPanel> action = null)
    {
        // The callback is set before hiding so that it is in place however soon the panel
        // completes. It replaces any earlier callback, and null clears it.
        m_ContainerPanel.OnCompleteCallback = action;
        if (snap)
        {
            m_ContainerPanel.Hide(0, false, true);
        }
        else
        {
            m_ContainerPanel.Hide(false, true);
        }
    }

    /// <summary>
    /// Prepares all the payoff related objects.
    /// </summary>
    public void PrepareForPayoff()
    {
        for (int i = 0; i < m_Tracks.Count; i++)
        {
            m_Tracks[i].gameObject.SetActive(true);
        }

        m_FadeEndExtensionTimer.IsHandlingPauseManager = true;
        m_FadeEndExtensionTimer.m_OnUpdate = OnFadeBackEndExtensionUpdate;
        m_FadeEndExtensionTimer.m_OnDone = OnFadeBackEndExtensionDone;
        m_FadeEndExtensionTimer.Start();

        // The current transform is captured as the start of the payoff move.
        m_PrepayoffLocalPosition = transform.localPosition;
        m_PrepayoffLocalEulerAngle = transform.localEulerAngles;
        m_PrepayoffLocalScale = transform.localScale;

        // Without a payoff anchor, the preview stays where it is and only the fade extension runs.
        if (m_PayoffAnchor != null)
        {
            m_MoveToPayoffAnchorTimer.IsHandlingPauseManager = true;
            m_MoveToPayoffAnchorTimer.m_OnUpdate = OnMoveToPayoffAnchorUpdate;
            m_MoveToPayoffAnchorTimer.m_OnDone = OnMoveToPayoffAnchorDone;
            m_MoveToPayoffAnchorTimer.Start();
        }

        // This allows idle but does not start it.
        m_CanPlayIdleMovement = true;
        // From here on GetTrainOffset applies the base offset, so later anchor moves place the
        // train differently.
        m_IsPlayingPayoff = true;
    }

    /// <summary>
    /// Moves the train to the payoff anchor.
    /// </summary>
    public void MoveToPayoffAnchor()
    {
        if (m_ActiveTrain != null)
        {
            // Completion reuses the presentation callback. That callback starts idle, which is
            // allowed by now, and fires m_OnPresentationDone again if the VO flag is still set.
            MoveToAnchor(m_TrainPayoffAnchor, DURATION_TO_PRESENTATION, Ease.InOutQuad, OnTrainAtPresentationAnchor);
            m_ActiveTrain.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Moves the train to anchor with a certain duration and easing type.
    /// </summary>
    /// <param name="anchor">The anchor the train is moving to.</param>
    /// <param name="duration">The duration of the movement.</param>
    /// <param name="easeType">The easing type for the movement.</param>
    /// <param name="action">An action to perform when the movement is done.</param>
    protected void MoveToAnchor(Transform anchor, float duration, Ease easeType, TweenCallback action = null)
    {
        // Idle, the appearance timer and any earlier presentation tween all write the train's
        // position, so all of them are stopped first. Killing without completing keeps the old
        // callback from running. This requires m_ActiveTrain, which the public callers check.
        StopIdleMovement();
        if (m_TrainMovementTimer != null)
        {
            m_TrainMovementTimer.Stop();
        }

        if (m_PresentationTweener != null)
        {
            m_PresentationTweener.Kill(false);
        }

        m_PresentationTweener = m_ActiveTrain.transform.DOLocalMove(anchor.localPosition - GetTrainOffset(m_ActiveTrain), duration).SetEase(easeType).OnComplete(action);
    }

    /// <summary>
    /// Plays the train's VO if it has one.
    /// </summary>
    protected void PlayTrainVO()
    {
        if (GameConstants.TRAIN_IDS_TO_STORE_VO.ContainsKey(m_ActiveTrain.TrainID))
        {
            VOController.PlayVoiceOver(GameConstants.TRAIN_IDS_TO_STORE_VO[m_ActiveTrain.TrainID], OnTrainVODone, 0f, string.Empty, null);
        }
        else
        {
            // With no VO, this completes at once with a null resource, which OnTrainVODone
            // ignores.
            OnTrainVODone(null);
        }
    }

    /// <summary>
    /// The callback called when the train is at its presentation anchor.
    /// </summary>
    protected void OnTrainAtPresentationAnchor()
    {
        m_TrainIsAtPresentationAnchor = true;
        PlayIdleMovement();
        // Either this method or OnTrainVODone finishes the presentation, whichever of the two runs
        // second.
        if (m_TrainVOIsDone)
        {
            OnPresentationDone();
        }
    }

    /// <summary>
    /// The callback called when the train is at its train anchor.
    /// </summary>
    protected void OnTrainAtTrainAnchor()
    {
        PlayIdleMovement();
    }

    /// <summary>
    /// The callback called when the train is VoiceoverResource is done.
    /// </summary>
    /// <param name="voiceoverResource">The voiceoverResource that has been played.</param>
    protected void OnTrainVODone(TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource voiceoverResource)
    {
        m_TrainVOIsDone = true;
        if (m_TrainIsAtPresentationAnchor)
        {
            OnPresentationDone();
        }
    }

    /// <summary>
    /// Callback called then the presentation is done.
    /// </summary>
    protected void OnPresentationDone()
    {
        if (m_OnPresentationDone != null)
        {
            m_OnPresentationDone();
        }
    }

    /// <summary>
    /// Updates the backward and forward fading whose ends are extended.
    /// </summary>
    protected void OnFadeBackEndExtensionUpdate()
    {
        float ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(FADE_END_EXTENSION_EASE_TYPE, FADE_END_EXTENSION_EASE_FUNCTION, m_FadeEndExtensionTimer.Ratio, 1f);

        // All four anchors grow from the origin, where Init collapsed them, out to their captured
        // targets.
        m_TracksBackFadeStartAnchor.localPosition = Vector3.Lerp(Vector3.zero, m_PayoffFadeBackStartPosition, ratio);
        m_TracksFrontFadeStartAnchor.localPosition = Vector3.Lerp(Vector3.zero, m_PayoffFadeFrontStartPosition, ratio);
        m_TracksBackFadeEndAnchor.localPosition = Vector3.Lerp(Vector3.zero, m_PayoffFadeBackEndPosition, ratio);
        m_TracksFrontFadeEndAnchor.localPosition = Vector3.Lerp(Vector3.zero, m_PayoffFadeFrontEndPosition, ratio);
    }

    /// <summary>
    /// Callback called then the backward and forward fading done being extended.
    /// </summary>
    protected void OnFadeBackEndExtensionDone()
    {
        m_TracksBackFadeEndAnchor.localPosition = m_PayoffFadeBackEndPosition;
        m_TracksFrontFadeEndAnchor.localPosition = m_PayoffFadeFrontEndPosition;
    }

    /// <summary>
    /// Updates the preview moving from its interior anchor to its payoff anchor.
    /// </summary>
    protected void OnMoveToPayoffAnchorUpdate()
    {
        float ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(PAYOFF_MOVEMENT_EASE_TYPE, PAYOFF_MOVEMENT_EASE_FUNCTION, m_MoveToPayoffAnchorTimer.Ratio, 1f);
        transform.localPosition = Vector3.Lerp(m_PrepayoffLocalPosition, m_PayoffAnchor.localPosition, ratio);
        transform.localEulerAngles = Vector3.Lerp(m_PrepayoffLocalEulerAngle, m_PayoffAnchor.localEulerAngles, ratio);
        transform.localScale = Vector3.Lerp(m_PrepayoffLocalScale, m_PayoffAnchor.localScale, ratio);
    }

    /// <summary>
    /// Callback called then the movement timer is done.
    /// </summary>
    protected void OnMoveToPayoffAnchorDone()
    {
        // The preview snaps to the exact anchor transform, because the last update may stop short
        // of ratio 1.
        transform.localPosition = m_PayoffAnchor.localPosition;
        transform.localEulerAngles = m_PayoffAnchor.localEulerAngles;
        transform.localScale = m_PayoffAnchor.localScale;
    }

    /// <summary>
    /// Gets the offset of a train visual considering that the train must be positioned to the center of its visual element then it is not positioned in a regular train anchor. The train are not centered in that case.
    /// </summary>
    /// <param name="trainVisual">The train visual to find the offset for.</param>
    /// <returns>The offset for this train visual.</returns>
    protected override Vector3 GetTrainOffset(TrainVisual trainVisual)
    {
        // Before the payoff, the train root sits exactly on each anchor. From PrepareForPayoff on,
        // the base front-ground offset applies.
        if (!m_IsPlayingPayoff)
        {
            return Vector3.zero;
        }

        return base.GetTrainOffset(trainVisual);
    }
}
