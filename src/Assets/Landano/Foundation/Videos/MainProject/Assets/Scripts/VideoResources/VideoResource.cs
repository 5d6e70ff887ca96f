/*
 * ScriptableObject asset describing how one video is played: its source (a VideoClip or a URL),
 * audio, timing, aspect ratio, and which UI controls appear and with which sprites. Assigning Clip
 * through its property also rebuilds the cached per-track audio data and the controlled track
 * count from that clip. A view count is stored in PlayerPrefs under a key built from Name, which
 * is the clip's name when a clip is set and the asset's name otherwise. IsSkippable compares that
 * stored count with ViewsBeforeSkipEnabled. Because the key follows the name, renaming through
 * Name makes later reads and writes use a different PlayerPrefs entry.
 */
using System;
using System.Collections.Generic;
using TelraTia.Utilities.Attributes;
using TelraTia.Videos.VideoResources.Attributes.ConditionalHide;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.VideoResources {
    /// <summary>
    /// Base type for video types.
    /// </summary>
    [CreateAssetMenu(fileName = "VideoResource", menuName = "ScriptableObjects/Videos/VideoResource", order = 0)]
    public class VideoResource : ScriptableObject {

        /// <summary>
        /// INDEX_NOT_FOUND is ushort.MaxValue, the value GetAudioLanguageIndex returns when nothing
        /// matches. A real index is always below the clip's track count, so it cannot equal this
        /// value.
        /// </summary>
        public static class ErrorCodes {
            public const ushort INDEX_NOT_FOUND = 0xFFFF;
        } // ErrorCodes

        private static class Headers {
            public const string AUDIO = "Audio";
            public const string PLAYBACK_OPTIONS = "Playback Options";
            public const string SOURCE = "Source";
            public const string TIME = "Time";
            public const string UI = "UI";
        } // Headers

        /// <summary>
        /// SOURCE holds the field name of m_Source as a string, so renaming that field also means
        /// updating this constant and the "m_Source" strings in the ConditionalHide attributes.
        /// </summary>
        private static class SerializedPropertyNames {
            public const string SOURCE = "m_Source";
        } // SerializedPropertyNames

        /// <summary>
        /// Each control occupies one bit, so masks combine with OR. For example, FullscreenButton |
        /// SkipButton is 1 | 2 = 3, which is the default for m_UIControlsMask.
        /// </summary>
        [Flags]
        public enum eUIControlFlags {
            None = 0,
            FullscreenButton = (1 << 0),
            SkipButton = (1 << 1),
            PauseButton = (1 << 2),
            Slider = (1 << 3)
        }

        /// <summary>
        /// Expands with Name, so a video named "Intro" stores its count under "Intro_ViewCount".
        /// </summary>
        private const string VIEW_COUNT_KEY_FORMAT = "{0}_ViewCount";

        [SerializeField, Header(VideoResource.Headers.AUDIO),
         Tooltip("Information pertaining to VideoClip audio tracks.")]
        VideoAudioTrackData[] m_AudioTracks;

        [SerializeField,
         Tooltip("AudioClip to play during video playback. This should not be used with audio tracks.")]
        AudioClip m_AudioClip;

        /// <summary>
        /// Hidden because UpdateAudioTracksData overwrites it with the clip's audioTrackCount, or 0
        /// when there is no clip. The default of 1 only lasts until a clip is assigned through the
        /// Clip property.
        /// </summary>
        [SerializeField,
         Tooltip("Number of audio tracks that the VideoPlayer will take control of."),
         LandanoHideInInspector]
        ushort m_ControlledAudioTrackCount = 1;

        [SerializeField,
        Tooltip("Enables the frameReady events.")]
        bool m_SendFrameReadyEvents;

        [SerializeField,
         Tooltip("Deterimes whether the player restarts from the beginning without when it reaches the end of the clip.")]
        bool m_IsLooping;

        [SerializeField, Header(VideoResource.Headers.PLAYBACK_OPTIONS),
         Tooltip("Defines how the video content will be stretched to fill the target area.")]
        VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitInside;

        [SerializeField,
         Tooltip("Determines whether the player will wait for the first frame to be loaded into the texture before starting playback when VideoPlayer.playOnAwake is on.")]
        bool m_WaitForFirstFrame = true;

        [SerializeField,
        Tooltip("Whether the player is allowed to skip frames to catch up with current time.")]
        bool m_SkipOnDrop;

        [SerializeField, Header(VideoResource.Headers.SOURCE)]
        [Tooltip("The source that the player uses for playback.")]
        VideoSource m_Source;

        /// <summary>
        /// Shown only when m_Source holds 0, which is VideoSource.VideoClip in Unity's enum.
        /// </summary>
        [SerializeField,
        ConditionalHide("m_Source", 0),
         Tooltip("The VideoClip to be played by the VideoPlayer.")]
        VideoClip m_Clip;

        /// <summary>
        /// Shown only when m_Source holds 1, which is VideoSource.Url in Unity's enum.
        /// </summary>
        [SerializeField,
        Tooltip("The file or HTTP URL that the player will read content from."),
        ConditionalHide("m_Source", 1)]
        string m_Url = "file:///Users/developer/Projects/Framework/Modules/Videos/MainProject/Assets/OtherResources/VideoClips/LandanoSplashScreen.mp4";

        [SerializeField,
         Tooltip("The video start time in seconds.")]
        double m_StartTime;

        /// <summary>
        /// Range(0, 2) only limits the inspector slider; PlaybackSpeed returns the stored value as
        /// it is.
        /// </summary>
        [SerializeField, Header(VideoResource.Headers.TIME), Range(0, 2),
         Tooltip("Factor by which the basic playback rate will be multiplied.")]
        float m_PlaybackSpeed = 1;

        [SerializeField,
        Tooltip("The clock that the player follows to derive its current time.")]
        VideoTimeSource m_TimeSource;

        [SerializeField, Bitmask(typeof(eUIControlFlags)),
         Tooltip("Determines if/how controls should be presented.")]
        eUIControlFlags m_UIControlsMask = eUIControlFlags.FullscreenButton | eUIControlFlags.SkipButton;

        [SerializeField, Header(VideoResource.Headers.UI),
        Tooltip("The background color visible when the screen is not completely filled.")]
        Color m_BackgroundColor;

        [SerializeField, Range(0, 10),
         Tooltip("The duration (in seconds) of inactivity before UI controls are automatically hidden (0: disabled).")]
        float m_UIControlsHideDelay = 3;

        [SerializeField, Range(0, 10),
         Tooltip("The delay (in seconds) before UI controls are presented to the user.")]
        float m_UIControlsShowDelay = 3;

        [SerializeField,
         Tooltip("Should UI controls appear right away or only after the user press somewhere on screen?")]
        bool m_IsUIVisibleOnPlaybackStart = false;

        [SerializeField,
         Tooltip("Sprite to use for the skip button.")]
        Sprite m_SkipButtonSprite = null;

        [SerializeField,
         Tooltip("Sprite to use for the skip button (when pressed).")]
        Sprite m_SkipButtonSpriteOnPress = null;

        [SerializeField,
         Tooltip("Sprite to use for the pause button.")]
        Sprite m_PauseButtonSprite = null;

        [SerializeField,
         Tooltip("Sprite to use for the pause button (when pressed).")]
        Sprite m_PauseButtonSpriteOnPress = null;

        [SerializeField,
         Tooltip("Sprite to use for the play button.")]
        Sprite m_PlayButtonSprite = null;

        [SerializeField,
         Tooltip("Sprite to use for the play button (when pressed).")]
        Sprite m_PlayButtonSpriteOnPress = null;

        [SerializeField,
         Tooltip("Sprite to use for the slider handle.")]
        Sprite m_SliderHandleSprite = null;

        [SerializeField,
         Tooltip("Sprite to use for slider background.")]
        Sprite m_SliderBackgroundSprite = null;

        [SerializeField,
         Tooltip("Sprite to use for the slider fill.")]
        Sprite m_SliderFillSprite = null;

        [SerializeField,
         LandanoHideInInspector]
        int m_ClipInstanceId;

        /// <summary>
        /// IsSkippable turns true once ViewCount reaches this number. With the default of 1, the
        /// first viewing cannot be skipped until the count is set to 1. With 0, the video is
        /// skippable from the start, since an absent count reads as 0.
        /// </summary>
        [SerializeField]
        int m_ViewsBeforeSkipEnabled = 1;

        #region Constructors
        public VideoResource() { }
        #endregion // Constructors

        #region Properties

        public VideoAudioTrackData[] AudioTracks { get { return m_AudioTracks; } }
        public AudioClip AudioClip { get { return m_AudioClip; } set { m_AudioClip = value; } }
        public Sprite SkipButtonSprite { get { return m_SkipButtonSprite; } set { m_SkipButtonSprite = value; } }
        public Sprite SkipButtonSpriteOnPress { get { return m_SkipButtonSpriteOnPress; } set { m_SkipButtonSpriteOnPress = value; } }
        public Sprite PauseButtonSprite { get { return m_PauseButtonSprite; } set { m_PauseButtonSprite = value; } }
        public Sprite PauseButtonSpriteOnPress { get { return m_PauseButtonSpriteOnPress; } set { m_PauseButtonSpriteOnPress = value; } }
        public Sprite PlayButtonSprite { get { return m_PlayButtonSprite; } set { m_PlayButtonSprite = value; } }
        public Sprite PlayButtonSpriteOnPress { get { return m_PlayButtonSpriteOnPress; } set { m_PlayButtonSpriteOnPress = value; } }
        public Sprite SliderHandleSprite { get { return m_SliderHandleSprite; } set { m_SliderHandleSprite = value; } }
        public Sprite SliderBackgroundSprite { get { return m_SliderBackgroundSprite; } set { m_SliderBackgroundSprite = value; } }
        public Sprite SliderFillSprite { get { return m_SliderFillSprite; } set { m_SliderFillSprite = value; } }
        public VideoAspectRatio AspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
        /// <summary>
        /// The setter goes through SetClip so the audio track cache stays in step with the clip. A
        /// clip assigned in the inspector writes m_Clip directly and does not refresh that cache.
        /// </summary>
        public VideoClip Clip { get { return m_Clip; } set { SetClip(value); } }
        public VideoSource Source { get { return m_Source; } set { m_Source = value; } }
        public VideoTimeSource TimeSource { get { return m_TimeSource; } }
        public VideoResource.eUIControlFlags UIControlsMask { get { return m_UIControlsMask; } set { m_UIControlsMask = value; } }
        public Color BackgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public bool IsLooping { get { return m_IsLooping; } set { m_IsLooping = value; } }
        public bool IsUIVisibleOnPlaybackStart { get { return m_IsUIVisibleOnPlaybackStart; } set { m_IsUIVisibleOnPlaybackStart = value; } }
        /// <summary>
        /// Example: with ViewsBeforeSkipEnabled = 2 and a stored count of 1, 1 &gt;= 2 is false, so
        /// the video cannot be skipped yet. Each read queries PlayerPrefs.
        /// </summary>
        public bool IsSkippable { get { return (ViewCount >= m_ViewsBeforeSkipEnabled); } }
        public bool SendFrameReadyEvents { get { return m_SendFrameReadyEvents; } }
        public bool SkipOnDrop { get { return m_SkipOnDrop; } set { m_SkipOnDrop = value; } }
        public bool WaitForFirstFrame { get { return m_WaitForFirstFrame; } }
        public double StartTime { get { return m_StartTime; } }
        public float UIControlsShowDelay { get { return m_UIControlsShowDelay; } }
        public float UIControlsHideDelay { get { return m_UIControlsHideDelay; } }
        public float PlaybackSpeed { get { return m_PlaybackSpeed; } }
        public int ViewsBeforeSkipEnabled { get { return m_ViewsBeforeSkipEnabled; } set { m_ViewsBeforeSkipEnabled = value; } }
        /// <summary>
        /// Reading goes to PlayerPrefs every time and returns 0 when no entry exists. Assigning
        /// writes the value and saves PlayerPrefs right away.
        /// </summary>
        public int ViewCount { get { return GetViewCount(); } set { SetViewCount(value); } }
        public string Name { get { return GetName(); } set { SetName(value); } }
        public string Url { get { return m_Url; } set { m_Url = value; } }

        /// <summary>
        /// Built from Name on each access, so it changes whenever a clip is swapped or the resource
        /// is renamed.
        /// </summary>
        private string ViewCountKey {
            get {
                return string.Format(VIEW_COUNT_KEY_FORMAT, Name);
            }
        }

        public ushort ControlledAudioTrackCount { get { return m_ControlledAudioTrackCount; } }
        #endregion // Properties

        /// <summary>
        /// Searches the clip currently assigned to this resource.
        /// </summary>
        public ushort GetAudioLanguageIndex(string language) {
            return GetAudioLanguageIndex(m_Clip, language);
        }

        #region Private
        /// <summary>
        /// Exact, case-sensitive string comparison. The loop never breaks, so with duplicate
        /// languages the last match wins: tracks "eng", "fra", "eng" searched for "eng" return 2. A
        /// null clip, or a null or empty language, returns INDEX_NOT_FOUND without looking at any
        /// track.
        /// </summary>
        private static ushort GetAudioLanguageIndex(VideoClip clip, string language) {
            ushort result = ErrorCodes.INDEX_NOT_FOUND;

            if ((clip != null) && !string.IsNullOrEmpty(language)) {
                ushort count = clip.audioTrackCount;

                for (ushort i = 0; i < count; i++) {
                    string curLanguge = clip.GetAudioLanguage(i);

                    if (curLanguge == language) {
                        result = i;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one entry per clip track and returns an empty array, not null, when there is no
        /// clip. Each entry's Name reads like "Track 0 (2 ch, 48000 Hz) [eng]". New entries start
        /// enabled, unmuted and at volume 1.
        /// </summary>
        private static VideoAudioTrackData[] GetAudioTracksData(VideoClip clip) {
            List<VideoAudioTrackData> tracks = new List<VideoAudioTrackData>();

            if (clip != null) {
                tracks = new List<VideoAudioTrackData>();
                ushort trackCount = clip.audioTrackCount;

                for (ushort i = 0; i < trackCount; i++) {
                    VideoAudioTrackData trackData = new VideoAudioTrackData();
                    trackData.ChannelCount = clip.GetAudioChannelCount(i);
                    trackData.Language = clip.GetAudioLanguage(i);
                    trackData.SampleRate = clip.GetAudioSampleRate(i);
                    trackData.Name = string.Format("Track {0} ({1} ch, {2} Hz) [{3}]",
                                                   i, trackData.ChannelCount,
                                                   trackData.SampleRate, trackData.Language);
                    tracks.Add(trackData);
                }
            }

            return tracks.ToArray();
        }

        /// <summary>
        /// PlayerPrefs returns defaultValue when the key has never been written.
        /// </summary>
        private int GetViewCount(int defaultValue = 0) {
            return PlayerPrefs.GetInt(ViewCountKey, defaultValue);
        }

        /// <summary>
        /// Saving after every set means the count survives a crash, at the cost of a disk write per
        /// update.
        /// </summary>
        private void SetViewCount(int value) {
            PlayerPrefs.SetInt(ViewCountKey, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The clip's name takes priority over the asset's name whenever a clip is assigned.
        /// </summary>
        private string GetName() {
            string result = this.name;
            if (m_Clip != null) {
                result = m_Clip.name;
            }

            return result;
        }

        /// <summary>
        /// Renames both the asset and the assigned clip, so GetName returns the new value whichever
        /// branch it takes.
        /// </summary>
        private void SetName(string value) {
            this.name = value;
            if (m_Clip != null) {
                m_Clip.name = value;
            }
        }

        private void SetClip(VideoClip clip) {
            m_Clip = clip;
            UpdateAudioTracksData();
        }

        // Cache audio track information in a more serializable format (debugging purposes)
        // Does not have editor only compiler directive in order to ease editing and debugging...
        private void UpdateAudioTracksData() {
            // Replaces the whole array, so any IsEnabled, IsMuted or Volume edits on the previous
            // entries are lost when the clip changes.
            m_AudioTracks = GetAudioTracksData(m_Clip);
            m_ControlledAudioTrackCount = (m_Clip != null) ? m_Clip.audioTrackCount : (ushort)0;
        }
        #endregion // Private
    }

}
