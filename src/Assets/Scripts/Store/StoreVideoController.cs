/*
 * Plays a store pack's video inside a container panel, with a still frame covering it before and
 * after playback and a voice-over and sound effect alongside. Init wires the player and panel
 * callbacks and enters READY_TO_PLAY. Play starts a one-second pause-aware timer, ticked in
 * Update, after which the video player is asked to play. The video counts as playing once both the
 * prepare-completed and playback-started events have arrived; the still frame then collapses and
 * audio starts. The presentation ends, firing m_OnVideoCompleted, once both video and voice-over
 * have completed in either order.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.Videos;
using TelraTia.Videos.VideoResources;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.StoreFront;
using DG.Tweening;
using System;

public class StoreVideoController : MonoBehaviour
{
    public Action m_OnVideoCompleted;
    /// <summary>
    /// NONE until Init, READY_TO_PLAY when idle, WAITING_FOR_VIDEO_PLAYBACK from Play until
    /// TryPlayVideo's conditions hold, PLAY while the video runs.
    /// </summary>
    public enum eVideoStoreState
    {
        NONE = 0,
        READY_TO_PLAY,
        WAITING_FOR_VIDEO_PLAYBACK,
        PLAY
    }

    // Inspector variables
    [SerializeField] protected EliteUIPanel m_ContainerPanel = null;

    [SerializeField] protected RenderTexture m_RenderTexture = null;
    [SerializeField] protected GameObject m_VideoRendererGameObject = null;
    [SerializeField] protected GameObject m_StillFrame = null;
    [SerializeField] protected VideoPlayer m_VideoPlayer = null;
    [SerializeField] protected LandanoVideoPlayer m_LandanoVideoPlayer = null;
    [SerializeField] protected Renderer m_BorderRenderer = null;
    [SerializeField] protected Renderer m_StillFrameRenderer = null;

    // Externally Referenced Variables
    public bool m_IsPlaying = false;

    // Protected variables
    protected string m_ItemId = string.Empty;
    protected VideoResource m_Resource = null;
    protected eVideoStoreState m_VideoPresentationState = eVideoStoreState.NONE;
    /// <summary>
    /// Its m_OnDone and pause handling are set in Init, and it only advances when Update ticks it.
    /// </summary>
    protected Timer m_VideoStartDelayTimer = new Timer(1.0f);

    protected Tweener m_StillFrameAnimationTweener = null;

    protected bool m_IsVideoPrepared = false;
    protected bool m_IsVideoPlaybackStarted = false;
    protected bool m_IsVideoCompleted = false;
    protected bool m_IsVOCompleted = false;

    /// <summary>
    /// Per-instance material copies made in SetupBorder and SetupStillFrame; this object destroys
    /// them in OnDestroy.
    /// </summary>
    protected Material m_BorderMaterialCopy = null;
    protected Material m_StillFrameMaterialCopy = null;

    protected StoppableCoroutine m_StillFrameCoroutine = null;

    /// <summary>
    /// Undoes what Init and playback set up: tweens, player and panel callbacks, audio, material
    /// copies, the timer and the hide coroutine.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(m_StillFrameAnimationTweener != null)
        {
            m_StillFrameAnimationTweener.Kill();
            m_StillFrameAnimationTweener = null;
        }

        if(m_LandanoVideoPlayer != null)
        {
            m_LandanoVideoPlayer.PrepareCompleted -= OnPrepareCompleted;
            m_LandanoVideoPlayer.PlaybackStarted -= OnPlaybackStarted;
            m_LandanoVideoPlayer.PlaybackCompleted -= OnVideoCompleted;
        }

        if(m_ContainerPanel != null)
        {
            m_ContainerPanel.OnCompleteCallback = null;
        }

        // StopAudio checks for missing managers and an empty item id, so it has no effect if Init
        // never ran.
        StopAudio();

        if(m_BorderMaterialCopy != null)
        {
            Destroy(m_BorderMaterialCopy);
            m_BorderMaterialCopy = null;
        }

        if(m_StillFrameMaterialCopy != null)
        {
            Destroy(m_StillFrameMaterialCopy);
            m_StillFrameMaterialCopy = null;
        }

        if(m_VideoStartDelayTimer != null)
        {
            m_VideoStartDelayTimer.Stop();
        }

        m_RenderTexture = null;

        if (m_StillFrameCoroutine != null)
        {
            m_StillFrameCoroutine.Stop();
            m_StillFrameCoroutine = null;
        }
    }

    protected void Update()
    {
        if(m_VideoStartDelayTimer != null)
        {
            m_VideoStartDelayTimer.Update();
        }
    }

    /// <summary>
    /// Must run before Play or Show, since it subscribes the player events, sets the panel callback
    /// and hooks the timer. m_StillFrameRenderer is used without a null check in SetupStillFrame,
    /// so it must be assigned.
    /// </summary>
    public virtual void Init(string itemId, StorePackScriptableObject.StorePackData storeVideoPackData)
    {
        m_ItemId = itemId;
        m_VideoRendererGameObject.SetActive (false);
        m_Resource = storeVideoPackData.VideoResource;

        SetupBorder(storeVideoPackData.VideoBorderColorRamp);
        SetupStillFrame(storeVideoPackData.StillFrame);

        if (m_LandanoVideoPlayer != null)
        {
            m_LandanoVideoPlayer.PrepareCompleted += OnPrepareCompleted;
            m_LandanoVideoPlayer.PlaybackStarted += OnPlaybackStarted;
            m_LandanoVideoPlayer.PlaybackCompleted += OnVideoCompleted;
        }

        m_ContainerPanel.Initialize();
        m_ContainerPanel.OnCompleteCallback = OnPanelMovementDone;

        m_VideoStartDelayTimer.IsHandlingPauseManager = true;
        m_VideoStartDelayTimer.m_OnDone = OnVideoStartDelayDone;

        m_VideoPresentationState = eVideoStoreState.READY_TO_PLAY;

        ShowStillFrame ();
    }

    public virtual void Play()
    {
        m_IsPlaying = true;

        // Only an idle controller starts; a call while waiting or playing just sets m_IsPlaying.
        // Both completion flags are cleared so the new presentation waits for fresh video and
        // voice-over completions.
        if(m_VideoPresentationState == eVideoStoreState.READY_TO_PLAY)
        {
            m_IsVideoCompleted = false;
            m_IsVOCompleted = false;
            m_VideoPresentationState = eVideoStoreState.WAITING_FOR_VIDEO_PLAYBACK;
            m_VideoStartDelayTimer.Start();
        }
    }

    protected void OnVideoStartDelayDone()
    {
        if(m_VideoPresentationState == eVideoStoreState.WAITING_FOR_VIDEO_PLAYBACK)
        {
            m_LandanoVideoPlayer.Play(m_Resource);
        }
    }

    public virtual void Stop()
    {
        m_IsPlaying = false;

        // The state returns to READY_TO_PLAY here, so a late timer or player event no longer
        // passes the WAITING_FOR_VIDEO_PLAYBACK checks.
        m_VideoStartDelayTimer.Stop();

        m_VideoPresentationState = eVideoStoreState.READY_TO_PLAY;

        StopAudio();
        StopVideo();

        ShowStillFrame();
    }

    public virtual void Show(bool snap)
    {
        m_ContainerPanel.gameObject.SetActive(true);

        // An already shown panel gets no Show call, so the movement callback is invoked directly
        // instead.
        if(m_ContainerPanel.CurrentStatus != EliteUIPanel.ePanelStatus.SHOWN)
        {
            if(snap)
            {
                m_ContainerPanel.Show(0, false, true);
            }
            else
            {
                m_ContainerPanel.Show(false, true);
            }
        }
        else
        {
            OnPanelMovementDone(false, m_ContainerPanel);
        }
    }

    public virtual void Hide(bool snap)
    {
        if(snap)
        {
            m_ContainerPanel.Hide(0, false, true);
        }
        else
        {
            m_ContainerPanel.Hide(false, true);
        }
    }

    protected virtual void SetupBorder(Texture rampTexture)
    {
        if (m_BorderRenderer != null)
        {
            m_BorderMaterialCopy = new Material(m_BorderRenderer.material);
            m_BorderMaterialCopy.SetTexture("_RampTex", rampTexture);
            m_BorderRenderer.material = m_BorderMaterialCopy;
        }
    }

    protected virtual void SetupStillFrame(Texture stillFrameTexture)
    {
        m_StillFrameMaterialCopy = new Material(m_StillFrameRenderer.material);
        m_StillFrameMaterialCopy.SetTexture("_MainTex", stillFrameTexture);
        m_StillFrameRenderer.material = m_StillFrameMaterialCopy;
    }

    protected virtual void OnPrepareCompleted(VideoResource videoResource)
    {
        // Nothing in this class clears m_IsVideoPrepared, so after the first prepare, later plays
        // wait only for the playback-started event.
        if (!m_IsVideoPrepared)
        {
            m_IsVideoPrepared = true;
            TryPlayVideo ();
        }
    }

    protected virtual void OnPlaybackStarted(VideoResource videoResource)
    {
        // StopVideo clears this flag, so each play needs a new playback-started event.
        if (!m_IsVideoPlaybackStarted)
        {
            m_IsVideoPlaybackStarted = true;
            TryPlayVideo ();
        }
    }

    protected virtual void TryPlayVideo()
    {
        // The two events may arrive in either order; whichever comes second gets through here, and
        // only while waiting for playback.
        if (m_VideoPresentationState == eVideoStoreState.WAITING_FOR_VIDEO_PLAYBACK && m_IsVideoPrepared && m_IsVideoPlaybackStarted)
        {
            m_VideoPresentationState = eVideoStoreState.PLAY;

            m_VideoRendererGameObject.SetActive(true);
            GenericFunctions.ClearRenderTexture(m_RenderTexture);

            if (m_StillFrameCoroutine != null)
            {
                m_StillFrameCoroutine.Stop();
                m_StillFrameCoroutine = null;
            }
            m_StillFrameCoroutine = this.StartStoppableCoroutine(HideStillFrame(), true);

            PlayAudio();
        }
    }

    protected virtual void StopVideo()
    {
        m_IsVideoPlaybackStarted = false;
        m_LandanoVideoPlayer.Stop();
        m_VideoPlayer.Stop();
    }

    protected virtual void PlayAudio()
    {
        // Both tables are looked up by the pack id given to Init. OnVODone is called when the
        // voice-over finishes.
        VOController.PlayVoiceOver(GameConstants.PACK_IDS_TO_STORE_VO[m_ItemId], OnVODone);
        AudioManager.Instance.PlaySFX(GameConstants.PACK_IDS_TO_STORE_SFX[m_ItemId], false);
    }

    protected virtual void StopAudio()
    {
        if(!SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.IsInstanceNull && !string.IsNullOrEmpty(m_ItemId))
        {
            VOController.CancelVO(GameConstants.PACK_IDS_TO_STORE_VO[m_ItemId]);
        }

        if(!AudioManager.IsInstanceNull && !string.IsNullOrEmpty(m_ItemId))
        {
            AudioManager.Instance.StopSFX(GameConstants.PACK_IDS_TO_STORE_SFX[m_ItemId]);
        }
    }

    protected virtual void OnVideoCompleted(VideoResource videoResource)
    {
        // Example: if the video ends first, this records it and shows the still frame. OnVODone
        // later sees m_IsVideoCompleted set and finishes the presentation.
        m_IsVideoCompleted = true;
        StopVideo ();
        ShowStillFrame ();
        if (m_IsVOCompleted)
        {
            OnVideoPresentationDone ();
        }
    }

    protected virtual void OnVODone(VoiceoverResource voiceoverResource)
    {
        m_IsVOCompleted = true;
        if (m_IsVideoCompleted)
        {
            OnVideoPresentationDone ();
        }        
    }

    /// <summary>
    /// Reveals the still frame in two 0.1 s steps, width then height, and only then deactivates the
    /// video renderer. The video therefore stays visible until the frame covers it. Stopping the
    /// hide coroutine first keeps a pending hide from starting after this show.
    /// </summary>
    protected virtual void ShowStillFrame ()
    {
        if(m_StillFrame != null)
        {
            if(m_StillFrameCoroutine != null)
            {
                m_StillFrameCoroutine.Stop();
                m_StillFrameCoroutine = null;
            }

            m_StillFrame.SetActive(true);

            if(m_StillFrameAnimationTweener != null)
            {
                m_StillFrameAnimationTweener.Kill();
            }

            // Each step kills the tweener it replaces, so a show animation and a hide animation do
            // not run together on the frame.
            m_StillFrameAnimationTweener = m_StillFrame.transform.DOScaleX(1.0f, 0.1f).SetEase(Ease.InOutQuad).OnComplete(OnStillFrameXScaledUp);
        }
    }

    protected virtual void OnStillFrameXScaledUp()
    {
        if(m_StillFrameAnimationTweener != null)
        {
            m_StillFrameAnimationTweener.Kill();
        }

        m_StillFrameAnimationTweener = m_StillFrame.transform.DOScaleY(1.0f, 0.1f).SetEase(Ease.InOutQuad).OnComplete(OnStillFrameShown);
    }

    protected virtual void OnStillFrameShown()
    {
        m_VideoRendererGameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the end of the frame, then collapses height to 0.03 and width to 0, each over 0.1
    /// s. After that the frame object is deactivated.
    /// </summary>
    protected virtual IEnumerator HideStillFrame ()
    {
        if(m_StillFrame != null)
        {
            yield return new WaitForEndOfFrame();

            if(m_StillFrameAnimationTweener != null)
            {
                m_StillFrameAnimationTweener.Kill();
            }

            m_StillFrameAnimationTweener = m_StillFrame.transform.DOScaleY(0.03f, 0.1f).SetEase(Ease.InOutQuad).OnComplete(OnStillFrameYReduced);
        }
    }

    protected virtual void OnStillFrameYReduced()
    {
        if(m_StillFrameAnimationTweener != null)
        {
            m_StillFrameAnimationTweener.Kill();
        }

        m_StillFrameAnimationTweener = m_StillFrame.transform.DOScaleX(0, 0.1f).SetEase(Ease.InOutQuad).OnComplete(OnStillFrameHidden);
    }

    protected virtual void OnStillFrameHidden()
    {
        m_StillFrame.SetActive(false);
    }

    protected virtual void OnPanelMovementDone (bool isHidden, EliteUIPanel panel)
    {
        // Only a finished hide deactivates the container; a finished show leaves it active.
        if(isHidden)
        {
            m_ContainerPanel.gameObject.SetActive(false);
        }
    }

    protected virtual void OnVideoPresentationDone()
    {
        m_VideoPresentationState = eVideoStoreState.READY_TO_PLAY;

        if(m_OnVideoCompleted != null)
        {
            m_OnVideoCompleted();
        }
    }
}
