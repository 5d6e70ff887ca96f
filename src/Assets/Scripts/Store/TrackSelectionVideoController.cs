/*
 * Plays a track-selection video through Unity's VideoPlayer onto a render texture, keeping the
 * video renderer hidden while idle. Init assigns the resource's clip and a material copy, then
 * enters READY_TO_PLAY. Play starts a 0.15 s pause-aware timer, ticked in Update, whose completion
 * plays the clip and shows the renderer. Stop cancels the timer, stops the player and hides the
 * renderer again.
 */
using UnityEngine;
using UnityEngine.Video;
using TelraTia.Videos.VideoResources;
using TelraTia.Voiceovers.VoiceoverResources;

public class TrackSelectionVideoController : MonoBehaviour 
{
    public enum eVideoState
    {
        NONE = 0,
        READY_TO_PLAY,
        WAITING_FOR_VIDEO_PLAYBACK,
        PLAY
    }

    // Inspector variables
    [SerializeField] protected RenderTexture m_RenderTexture = null;
    [SerializeField] protected Renderer m_VideoRenderer = null;
    [SerializeField] protected GameObject m_VideoRendererGameObject = null;
    [SerializeField] protected GameObject m_StillFrame = null;
    [SerializeField] protected VideoPlayer m_VideoPlayer = null;

    // Protected variables
    protected VideoResource m_Resource = null;
    protected eVideoState m_VideoPresentationState = eVideoState.NONE;
    /// <summary>
    /// Advances only when Update ticks it. Its callback and pause handling are set in Init, so Init
    /// must run before Play.
    /// </summary>
    protected Timer m_VideoStartDelayTimer = new Timer(0.15f);
    protected Material m_VideoMaterialCopy = null;

    // Externally Referenced Variables
    public Renderer VideoRenderer { get { return m_VideoRenderer; } }
    /// <summary>
    /// Exposes the per-instance material copy made in Init, which OnDestroy destroys.
    /// </summary>
    public Material VideoMaterialCopy { get { return m_VideoMaterialCopy; } }

    protected virtual void OnDestroy()
    {
        if (m_VideoStartDelayTimer != null)
        {
            m_VideoStartDelayTimer.Stop();
        }

        m_RenderTexture = null;

        if (m_VideoMaterialCopy != null)
        {
            Destroy(m_VideoMaterialCopy);
            m_VideoMaterialCopy = null;
        }
    }

    protected void Update()
    {
        if(m_VideoStartDelayTimer != null)
        {
            m_VideoStartDelayTimer.Update();
        }
    }

    public virtual void Init(VideoResource videoResource)
    {
        if (m_VideoRendererGameObject != null)
        {
            m_VideoRendererGameObject.SetActive(false);

            // The copy is made only when m_VideoRendererGameObject is assigned; otherwise
            // VideoMaterialCopy stays null.
            m_VideoMaterialCopy = new Material(m_VideoRenderer.material);
            m_VideoRenderer.material = m_VideoMaterialCopy;
        }

        m_Resource = videoResource;

        if(m_VideoPlayer != null)
        {
            m_VideoPlayer.clip = m_Resource.Clip;
        }

        m_VideoStartDelayTimer.IsHandlingPauseManager = true;
        m_VideoStartDelayTimer.m_OnDone = OnVideoStartDelayDone;

        m_VideoPresentationState = eVideoState.READY_TO_PLAY;

        ShowStillFrame();
    }

    public virtual void Play()
    {
        // There is no state check, so every call sets WAITING_FOR_VIDEO_PLAYBACK and starts the
        // timer, whatever the current state.
        m_VideoPresentationState = eVideoState.WAITING_FOR_VIDEO_PLAYBACK;
        m_VideoStartDelayTimer.Start();
    }

    protected void OnVideoStartDelayDone()
    {
        TryPlayVideo();
    }

    public virtual void Stop()
    {
        // Without a player, the timer and state are left as they are and only the renderer is
        // hidden.
        if (m_VideoPlayer != null)
        {
            m_VideoStartDelayTimer.Stop();

            m_VideoPresentationState = eVideoState.READY_TO_PLAY;

            StopVideo();
        }

        ShowStillFrame();
    }

    protected virtual void TryPlayVideo()
    {
        // Without a player or a clip, nothing plays and the state stays
        // WAITING_FOR_VIDEO_PLAYBACK.
        if (m_VideoPlayer != null && m_VideoPlayer.clip != null)
        {
            m_VideoPresentationState = TrackSelectionVideoController.eVideoState.PLAY;

            m_VideoRendererGameObject.SetActive(true);
            GenericFunctions.ClearRenderTexture(m_RenderTexture);

            m_VideoPlayer.Play();
        }
    }

    protected virtual void StopVideo()
    {
        if (m_VideoPlayer != null)
        {
            m_VideoPlayer.Stop();
        }
    }

    /// <summary>
    /// Here, showing the still frame means deactivating the video renderer object.
    /// </summary>
    protected virtual void ShowStillFrame()
    {
        if (m_VideoRendererGameObject != null)
        {
            m_VideoRendererGameObject.SetActive(false);
        }
    }

    protected virtual void OnVideoPresentationDone()
    {
        m_VideoPresentationState = eVideoState.READY_TO_PLAY;
    }
}
