/*
 * Wraps a Unity VideoPlayer so a caller can play one VideoResource at a time. Play copies the
 * resource's playback settings onto the player. It then routes audio to the serialized AudioTarget
 * using the track for the active language, routes video to the serialized VideoTarget, starts the
 * player and hands the resource's AudioClip to AudioManager's video source. While the component is
 * enabled, player and target events are forwarded as this class's events, each carrying the
 * resource last passed to Play. FixedUpdate detects the end of a clip itself and drives the
 * loop-or-complete logic, and seeking moves both the video and the AudioManager audio.
 */
using System;
using System.Collections.Generic;
using TelraTia.Videos.Localization;
using TelraTia.Videos.Output.Audio;
using TelraTia.Videos.Output.Video;
using TelraTia.Videos.VideoResources;
using TelraTia.Videos.Views;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos
{
    public class LandanoVideoPlayer : MonoBehaviour
    {
        /// <summary>
        /// Action key used by TriggerVideoView to ask VideoPlayerViewFlow to open the video view.
        /// </summary>
        private const string GO_TO_VIDEO_VIEW_FLOW_ACTION_KEY = "PLAY_VIDEO";

        [SerializeField]
        [Tooltip("The AudioTarget to which audio will be output.")]
        private AudioTarget m_AudioTarget = null;

        [SerializeField]
        [Tooltip("The VideoTarget to which video will be output.")]
        private VideoTarget m_VideoTarget = null;

        [SerializeField]
        [Tooltip("The Unity VideoPlayer used to handle playback.")]
        private VideoPlayer m_Player = null;

        /// <summary>
        /// Starts as the serialized value but is overwritten in OnPrepareCompleted with frameCount
        /// / frameRate, so SeekTo and GetNormalizedTime scale by the serialized length until
        /// preparation finishes.
        /// </summary>
        [SerializeField]
        [Tooltip("The length of the video to be played.")]
        private float m_VideoLength = 0.0f;

        /// <summary>
        /// Set by Play even when the argument is null. Every forwarded event and Skip pass this
        /// value, so it can be null in handlers.
        /// </summary>
        private VideoResource m_Resource = null;

        /// <summary>
        /// Backing delegates for the public events below. Only the handler methods in this class
        /// raise them, always with m_Resource as the first argument.
        /// </summary>
        private event Action<VideoResource, eErrorType> m_ErrorReceived;
        private event Action<VideoResource, long> m_FrameReady;
        private event Action<VideoResource> m_FrameDropped;
        private event Action<VideoResource> m_PlaybackCompleted;
        private event Action<VideoResource> m_PlaybackLooped;
        private event Action<VideoResource> m_PlaybackSkipped;
        private event Action<VideoResource> m_PlaybackStarted;
        private event Action<VideoResource> m_PrepareCompleted;
        private event Action<VideoResource> m_SeekCompleted;

        //
        // Properties
        //
        public event Action<VideoResource, eErrorType> ErrorReceived
        {
            add { m_ErrorReceived += value; }
            remove { m_ErrorReceived -= value; }
        }

        public event Action<VideoResource, long> FrameReady
        {
            add { m_FrameReady += value; }
            remove { m_FrameReady -= value; }
        }

        public event Action<VideoResource> FrameDropped
        {
            add { m_FrameDropped += value; }
            remove { m_FrameDropped -= value; }
        }

        public event Action<VideoResource> PlaybackCompleted
        {
            add { m_PlaybackCompleted += value; }
            remove { m_PlaybackCompleted -= value; }
        }

        public event Action<VideoResource> PlaybackLooped
        {
            add { m_PlaybackLooped += value; }
            remove { m_PlaybackLooped -= value; }
        }

        public event Action<VideoResource> PlaybackSkipped
        {
            add { m_PlaybackSkipped += value; }
            remove { m_PlaybackSkipped -= value; }
        }

        public event Action<VideoResource> PlaybackStarted
        {
            add { m_PlaybackStarted += value; }
            remove { m_PlaybackStarted -= value; }
        }

        public event Action<VideoResource> PrepareCompleted
        {
            add { m_PrepareCompleted += value; }
            remove { m_PrepareCompleted -= value; }
        }

        public event Action<VideoResource> SeekCompleted
        {
            add { m_SeekCompleted += value; }
            remove { m_SeekCompleted -= value; }
        }

        public float VideoLength
        {
            get { return m_VideoLength; }
        }

        public bool VideoPlaying
        {
            get { return m_Player.isPlaying; }
        }

        //
        // MonoBehaviour functions
        //
        private void FixedUpdate()
        {
            // Detects the end of the clip by comparing the current frame with the clip's frame
            // count rather than relying on loopPointReached.
            var player = m_Player;
            if (player != null && m_Resource != null)
            {
                // This is a hack used to determine whether a video clip has ended (looped playback is disabled).
                // This was used because the 'loopPointReached' event failed to fire in the 'VideoPreview' scene -- though the on-device
                // behavior is expected to be the same.
                //
                // See: https://forum.unity.com/threads/videoplayer-loop-fails-to-fire-loop-event-and-restart-video.578060/
                if (player.frame > 0L && player.frame >= (long)player.frameCount)
                {
                    // The player is stopped before the loop handler runs, so the end-of-clip test
                    // does not fire again on the next FixedUpdate unless the handler restarts
                    // playback. This calls player.Stop directly, not this class's Stop, so
                    // AudioManager's video source is left untouched here.
                    player.Stop();
                    OnLoopPointReached(player);
                }
            }
        }

        private void OnDisable()
        {
            // Player and target handlers are attached only while the component is enabled, so
            // events raised while it is disabled are not forwarded.
            UnregisterDelegates(m_Player, m_AudioTarget, m_VideoTarget);
        }

        private void OnEnable()
        {
            RegisterDelegates(m_Player, m_AudioTarget, m_VideoTarget);
        }

        //
        // Public functions
        //
        public static void TriggerVideoView(VideoResource resource, VideoPlayerCallbacks callbacks = null)
        {
            // The view flow receives the resource and callbacks under these two keys; callbacks is
            // stored even when it is null.
            var parameters = new Dictionary<string, object>()
            {
                { "CALLBACKS", callbacks },
                { "RESOURCE", resource }
            };

            VideoPlayerViewFlow.TriggerAction(GO_TO_VIDEO_VIEW_FLOW_ACTION_KEY, parameters);
        }

        /// <summary>
        /// Acts only while the player is playing. The audio pause mirrors Play, which hands the
        /// resource's AudioClip to AudioManager, so it is skipped when the resource has no clip.
        /// </summary>
        public void Pause()
        {
            var player = m_Player;
            if (player != null && player.isPlaying)
            {
                player.Pause();

                if (m_Resource != null && m_Resource.AudioClip != null && !AudioManager.IsInstanceNull)
                    AudioManager.Instance.PauseVideoSource();
            }
        }

        /// <summary>
        /// The check is on isPlaying alone, so this also starts a player that was stopped or never
        /// started, not only a paused one.
        /// </summary>
        public void Resume()
        {
            var player = m_Player;
            if (player != null && !player.isPlaying)
            {
                player.Play();

                if (m_Resource != null && m_Resource.AudioClip != null && !AudioManager.IsInstanceNull)
                    AudioManager.Instance.ResumeVideoSource();
            }
        }

        /// <summary>
        /// m_Resource is assigned before the null checks so later events refer to the newest
        /// request. The player settings come first because ConfigurePlayer sets the source and
        /// isLooping, which the output setup and the AudioManager call then use. Outputs are
        /// configured before player.Play so playback starts with them.
        /// </summary>
        public void Play(VideoResource resource)
        {
            m_Resource = resource;

            var player = m_Player;
            if (player != null && resource != null)
            {
                ConfigurePlayer(player, resource);
                ConfigureAudioOutput(player, m_AudioTarget, resource);
                ConfigureVideoOutput(player, m_VideoTarget, resource);

                player.Play();

                // Unlike Pause and Resume, this call is made even when the resource has no
                // AudioClip; the looping flag comes from the resource through ConfigurePlayer.
                if (!AudioManager.IsInstanceNull)
                    AudioManager.Instance.PlayVideoSource(m_Resource.AudioClip, player.isLooping);
            }
        }

        /// <summary>
        /// PlaybackSkipped is raised whether or not anything was playing. PlaybackCompleted is not
        /// raised for a skip.
        /// </summary>
        public void Skip()
        {
            Stop();
            SafeInvoke(m_PlaybackSkipped, m_Resource);
        }

        /// <summary>
        /// Both the AudioManager source and the player are stopped only when the player reports
        /// isPlaying, so a paused player is left as it is. m_Resource is kept.
        /// </summary>
        public void Stop()
        {
            var player = m_Player;
            if (player != null)
            {
                if (player.isPlaying)
                {
                    if (!AudioManager.IsInstanceNull)
                        AudioManager.Instance.StopVideoSource();

                    player.Stop();
                }
            }
        }

        /// <summary>
        /// value is a normalized position. For example, with a 10 s video, 0.5 seeks to 5 s, and
        /// 1.0 is clamped to 9.9 s. The audio is seeked even when no player is assigned.
        /// </summary>
        public void SeekTo(float value)
        {
            var player = m_Player;
            if (player != null)
            {
                // [Unity][Video] Setting 'VideoPlayer.time' to the exact end of the clip can cause playback to fail
                // -- skip over a very small portion to avoid the issue.
                player.time = Mathf.Clamp(value * m_VideoLength, 0.0f, m_VideoLength - 0.1f);
            }

            SeekToAudio(value);
        }

        /// <summary>
        /// Returns player.time as a fraction of m_VideoLength, clamped to 0..1; for example 2.5 s
        /// of a 10 s video gives 0.25. It returns 0 while the length is not positive.
        /// </summary>
        public float GetNormalizedTime()
        {
            var value = 0.0f;
            var player = m_Player;

            if (player != null && m_VideoLength > 0.0f)
                value = Mathf.Clamp((float)player.time / m_VideoLength, 0.0f, 1.0f);

            return value;
        }

        //
        // Private/protected functions
        //
        private static void ConfigurePlayer(VideoPlayer player, VideoResource resource)
        {
            if (player != null && resource != null)
            {
                player.source = resource.Source;
                switch (resource.Source)
                {
                    case VideoSource.VideoClip: player.clip = resource.Clip; break;
                    case VideoSource.Url: player.url = resource.Url; break;
                }

                player.aspectRatio = resource.AspectRatio;
                player.controlledAudioTrackCount = resource.ControlledAudioTrackCount;
                player.isLooping = resource.IsLooping;
                player.playbackSpeed = resource.PlaybackSpeed;
                player.sendFrameReadyEvents = true;
                player.skipOnDrop = resource.SkipOnDrop;
                player.timeSource = resource.TimeSource;
                player.waitForFirstFrame = resource.WaitForFirstFrame;
            }
        }

        /// <summary>
        /// The track index comes from the active language, or 0 when there is no match. The track's
        /// own volume defaults to 1 when it has no entry in AudioTracks, and is then multiplied by
        /// the target volume. For example, a track volume of 0.8 and a target volume of 0.5 give
        /// 0.4. Device targets get a direct volume for that track. AudioSource targets get the
        /// volume on the source, and the track is routed to it.
        /// </summary>
        private static void ConfigureAudioOutput(VideoPlayer player, AudioTarget audioTarget, VideoResource resource)
        {
            if (player != null && audioTarget != null)
            {
                player.audioOutputMode = audioTarget.OutputMode;

                var index = GetLocalizedAudioTrackIndex(resource, 0);
                float trackVolume = 1.0f;

                if (resource != null)
                {
                    var audioTracks = resource.AudioTracks;
                    if (audioTracks != null && index >= 0 && index < audioTracks.Length)
                    {
                        var audioTrackData = audioTracks[index];
                        if (audioTrackData != null)
                            trackVolume = audioTrackData.Volume;
                    }
                }

                if (index >= 0)
                {
                    var volume = trackVolume * audioTarget.Volume;
                    if (audioTarget is AudioDeviceTarget)
                    {
                        player.SetDirectAudioVolume(index, volume);
                    }
                    else if (audioTarget is AudioSourceTarget)
                    {
                        var sourceTarget = audioTarget as AudioSourceTarget;
                        var source = sourceTarget.AudioSource;

                        if (source != null && index >= 0)
                        {
                            source.volume = volume;
                            player.SetTargetAudioSource(index, source);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// renderMode is always copied from the target. The type checks are independent ifs, so
        /// each matching target subtype contributes its own fields.
        /// </summary>
        private static void ConfigureVideoOutput(VideoPlayer player, VideoTarget videoTarget, VideoResource resource)
        {
            if (player != null && videoTarget != null)
            {
                player.renderMode = videoTarget.RenderMode;

                if (videoTarget is CameraVideoTarget)
                {
                    var cameraTarget = videoTarget as CameraVideoTarget;

                    player.targetCamera = cameraTarget.TargetCamera;
                    player.targetCameraAlpha = cameraTarget.TargetCameraAlpha;
                }

                if (videoTarget is RenderTextureVideoTarget)
                {
                    var textureTarget = videoTarget as RenderTextureVideoTarget;
                    player.targetTexture = textureTarget.TargetTexture;
                }

                if (videoTarget is RendererVideoTarget)
                {
                    var rendererTarget = videoTarget as RendererVideoTarget;

                    player.targetMaterialRenderer = rendererTarget.TargetMaterialRenderer;
                    player.targetMaterialProperty = rendererTarget.TargetMaterialProperty;
                }
            }
        }

        /// <summary>
        /// Any non-empty error message maps to UNKNOWN; a null or empty one maps to NONE.
        /// </summary>
        private static eErrorType ErrorMessageToType(string message)
        {
            var result = eErrorType.NONE;
            if (!string.IsNullOrEmpty(message))
            {
                result = eErrorType.UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// GetAudioLanguageIndex returns ushort.MaxValue when it finds no track for the locale, and
        /// in that case defaultValue is kept.
        /// </summary>
        private static ushort GetLocalizedAudioTrackIndex(VideoResource resource, ushort defaultValue = 0)
        {
            var index = defaultValue;
            if (resource != null)
            {
                var localeID = Languages.GetActiveLanguageCode();

                var resolvedIndex = resource.GetAudioLanguageIndex(localeID);
                if (resolvedIndex != ushort.MaxValue)
                    index = resolvedIndex;
            }

            return index;
        }

        /// <summary>
        /// Passes the decoded texture's pixel size and the resource's aspect ratio to the target;
        /// does nothing until the player has a texture.
        /// </summary>
        private void ResizeVideoTarget(VideoPlayer player, VideoTarget target)
        {
            if (player != null)
            {
                var texture = player.texture;
                if (m_Resource != null && target != null && texture != null)
                {
                    var size = new Vector2(texture.width, texture.height);
                    target.Resize(size, m_Resource.AspectRatio);
                }
            }
        }

        //
        // Private functions
        //
        private static void SafeInvoke<T>(Action<T> action, T parameter)
        {
            if (action != null)
                action(parameter);
        }

        //
        // Event handler functions
        //
        private void OnErrorReceived(VideoPlayer source, string message)
        {
            var type = ErrorMessageToType(message);
            if (m_ErrorReceived != null)
                m_ErrorReceived(m_Resource, type);
        }

        private void OnFrameDropped(VideoPlayer source)
        {
            if (m_FrameDropped != null)
                SafeInvoke(m_FrameDropped, m_Resource);
        }

        /// <summary>
        /// Once a frame with a texture arrives, the target is resized. Frame events then stay
        /// enabled only if the resource asks for them, so without that flag later frames stop
        /// reaching this handler. The current frame is still forwarded either way.
        /// </summary>
        private void OnFrameReady(VideoPlayer source, long frameIndex)
        {
            if (source != null && source.texture != null)
            {
                source.sendFrameReadyEvents = m_Resource != null && m_Resource.SendFrameReadyEvents;
                ResizeVideoTarget(source, m_VideoTarget);
            }

            if (m_FrameReady != null)
                m_FrameReady(m_Resource, frameIndex);
        }

        /// <summary>
        /// Reached both from Unity's loopPointReached and from the FixedUpdate end check. ViewCount
        /// grows by one on each pass. Because FixedUpdate has already stopped the player, a looping
        /// resource is restarted explicitly, and PlaybackLooped is raised instead of
        /// PlaybackCompleted.
        /// </summary>
        private void OnLoopPointReached(VideoPlayer source)
        {
            if (m_Resource != null)
                m_Resource.ViewCount++;

            if (source != null && source.isLooping)
            {
                if (m_Resource != null)
                {
                    // [Unity][Video] Calling 'VideoPlayer.Play' explicitly seems to be required since there isn't an API option to simply
                    // ask for playback looping.
                    m_Player.Play();
                }

                SafeInvoke(m_PlaybackLooped, m_Resource);
            }
            else
            {
                SafeInvoke(m_PlaybackCompleted, m_Resource);
            }
        }

        /// <summary>
        /// Replaces the serialized length with the real duration; for example, 900 frames at 30 fps
        /// give 30 s. A frame rate of 0 keeps the previous length to avoid dividing by zero.
        /// </summary>
        private void OnPrepareCompleted(VideoPlayer source)
        {
            var frameRate = m_Player.frameRate;
            if (frameRate != 0.0f)
                m_VideoLength = (float)m_Player.frameCount / frameRate;

            SafeInvoke(m_PrepareCompleted, m_Resource);
        }

        private void OnSeekCompleted(VideoPlayer source)
        {
            SafeInvoke(m_SeekCompleted, m_Resource);
        }

        private void OnStarted(VideoPlayer source)
        {
            SafeInvoke(m_PlaybackStarted, m_Resource);
        }

        /// <summary>
        /// Reapplies the audio routing with the current resource when the target reports a change,
        /// for example a change of volume or output mode.
        /// </summary>
        private void OnAudioTargetModified(AudioTarget target)
        {
            if (target != null)
                ConfigureAudioOutput(m_Player, target, m_Resource);
        }

        /// <summary>
        /// Reapplies the video routing when the target reports a change, so a new camera, texture
        /// or renderer takes effect without calling Play again.
        /// </summary>
        private void OnVideoTargetModified(VideoTarget target)
        {
            if (target != null)
                ConfigureVideoOutput(m_Player, target, m_Resource);
        }

        //
        // Private functions
        //
        private void RegisterDelegates(VideoPlayer player, AudioTarget audioTarget, VideoTarget videoTarget)
        {
            if (player != null)
            {
                player.errorReceived += OnErrorReceived;
                player.frameDropped += OnFrameDropped;
                player.frameReady += OnFrameReady;
                player.loopPointReached += OnLoopPointReached;
                player.prepareCompleted += OnPrepareCompleted;
                player.seekCompleted += OnSeekCompleted;
                player.started += OnStarted;
            }

            if (audioTarget != null)
                audioTarget.Modified += OnAudioTargetModified;

            if (videoTarget != null)
                videoTarget.Modified += OnVideoTargetModified;
        }

        private void UnregisterDelegates(VideoPlayer player, AudioTarget audioTarget, VideoTarget videoTarget)
        {
            if (player != null)
            {
                player.errorReceived -= OnErrorReceived;
                player.frameDropped -= OnFrameDropped;
                player.frameReady -= OnFrameReady;
                player.loopPointReached -= OnLoopPointReached;
                player.prepareCompleted -= OnPrepareCompleted;
                player.seekCompleted -= OnSeekCompleted;
                player.started -= OnStarted;
            }

            if (audioTarget != null)
                audioTarget.Modified -= OnAudioTargetModified;

            if (videoTarget != null)
                videoTarget.Modified -= OnVideoTargetModified;
        }

        /// <summary>
        /// Applies the same normalized position to AudioManager's video audio source, using that
        /// clip's own length. For example, 0.5 on an 8 s clip gives 4 s, kept at least 0.1 s before
        /// the end.
        /// </summary>
        private static void SeekToAudio(float value)
        {
            if (!AudioManager.IsInstanceNull)
            {
                var source = AudioManager.Instance.VideoAudioSource;
                if (source != null && source.clip != null)
                {
                    var length = source.clip.length;
                    source.time = Mathf.Clamp(value * length, 0.0f, length - 0.1f);
                }
            }
        }

        //
        // Nested classes/data structures
        //
        public enum eErrorType
        {
            NONE,
            UNKNOWN
        }
    }
}
