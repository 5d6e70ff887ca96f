/*
 * Holds one optional delegate per video player event, each receiving the VideoResource involved;
 * ErrorReceived also gets an error type and FrameReady a long value. All start null and nothing
 * here invokes them, so each may be null when read.
 */
using System;
using TelraTia.Videos.VideoResources;

namespace TelraTia.Videos
{
    public class VideoPlayerCallbacks
    {
        public Action<VideoResource, LandanoVideoPlayer.eErrorType> ErrorReceived { get; set; }
        public Action<VideoResource, long> FrameReady { get; set; }
        public Action<VideoResource> FrameDropped { get; set; }
        public Action<VideoResource> PlaybackCompleted { get; set; }
        public Action<VideoResource> PlaybackLooped { get; set; }
        public Action<VideoResource> PlaybackSkipped { get; set; }
        public Action<VideoResource> PlaybackStarted { get; set; }
        public Action<VideoResource> PrepareCompleted { get; set; }
        public Action<VideoResource> SeekCompleted { get; set; }
    }
}
