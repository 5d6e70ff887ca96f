/*
 * On load, reads an optional flow action key from the parameters and hands its resource to
 * LandanoVideoPlayer.TriggerVideoView along with completion and skip callbacks. When the video
 * completes or is skipped, the stored key is triggered through VideoPlayerViewFlow. Subclasses can
 * override the completion and skip hooks to change that behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Videos.VideoResources;

namespace TelraTia.Videos.Views
{
    /// <summary>
    /// Represents a flow-controlled view that, when loaded, plays a specified VideoResource.
    /// </summary>
    public class VideoView : View
    {
        #region Fields

        [Tooltip("The VideoResource to be played when the view is loaded.")]
        [SerializeField] protected VideoResource m_Resource;

        /// <summary>
        /// Null unless supplied on load. While null or empty, closing triggers no flow action.
        /// </summary>
        protected string m_FlowActionOnClosed;

        #endregion

        #region IFlowControllable

        public override void OnViewLoaded(Dictionary<string, System.Object> parameters)
        {
            base.OnViewLoaded(parameters);

            if (parameters != null && parameters.ContainsKey(FlowParameterKeys.FLOW_ACTION_ON_CLOSED))
            {
                // The value is stored in its string form, so any type is accepted.
                m_FlowActionOnClosed = parameters[FlowParameterKeys.FLOW_ACTION_ON_CLOSED].ToString();
            }

            Play(m_Resource);
        }

        #endregion

        #region Virtuals

        protected virtual void OnVideoCompleted(VideoResource resource)
        {
            TriggerFlowActionOnClosed();
        }

        protected virtual void OnVideoSkipped(VideoResource resource)
        {
            TriggerFlowActionOnClosed();
        }

        #endregion
        
        #region LandanoVideoPlayerView

        private void Play(VideoResource resource)
        {
            // Only completed and skipped callbacks are set; every other callback on
            // VideoPlayerCallbacks is left unset.
            var callbacks = new VideoPlayerCallbacks
            {
                PlaybackCompleted = OnVideoCompleted,
                PlaybackSkipped = OnVideoSkipped
            };

            LandanoVideoPlayer.TriggerVideoView(resource, callbacks);
        }
        
        private void TriggerFlowActionOnClosed()
        {
            if (!string.IsNullOrEmpty(m_FlowActionOnClosed))
            {
                VideoPlayerViewFlow.TriggerAction(m_FlowActionOnClosed);
            }
        }
        
        #endregion
        
        private static class FlowParameterKeys
        {
            public const string FLOW_ACTION_ON_CLOSED = "FLOW_ACTION_ON_CLOSED";
        }
    }
}
