/*
 * Base for components that receive video output. Resize records the source size and aspect mode,
 * looks up the matching scaling function, asks the subclass for its current size, and passes the
 * scaled size back to the subclass to apply. Subclasses call NotifyModified when their output
 * changes, which raises Modified with the target itself.
 */
using System;
using TelraTia.Videos.Utilities;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Video
{
    [DisallowMultipleComponent]
    public abstract class VideoTarget : MonoBehaviour
    {
        [SerializeField]
        [Header("Video Target")]
        [Tooltip("Defines how the video content will be stretched to fill the target area.")]
        protected VideoAspectRatio m_AspectRatio = VideoAspectRatio.NoScaling;

        [Tooltip("The dimensions of the VideoTarget.")]
        [SerializeField]
        protected Vector2 m_Size = Vector2.zero;

        // End inspector variables.

        public abstract VideoRenderMode RenderMode { get; }

        protected event Action<VideoTarget> m_Modified = null;
        public event Action<VideoTarget> Modified { add { m_Modified += value; } remove { m_Modified -= value; } }


        //----------------------------------------------------------
        /// <summary>
        /// Resizes the target to a new size, based on a video's resolution, and the desired resizing technique.
        /// </summary>
        /// <param name="sourceSize"></param>
        /// <param name="aspectRatio"></param>
        public virtual void Resize(Vector2 sourceSize, VideoAspectRatio aspectRatio = VideoAspectRatio.NoScaling)
        {
            // Both values are stored before the lookup, so they change even when no scaling
            // function is found and nothing is resized.
            m_AspectRatio = aspectRatio;
            m_Size = sourceSize;

            ScalingMethods.ScalingMethod scalingMethod = ScalingMethods.GetMethod(aspectRatio);

            if (scalingMethod != null)
            {
                Vector2 size = GetTargetSize();
                // For example a 1920x1080 source with FitInside on an 800x600 target gives
                // 800x450.
                Vector2 scaledSize = scalingMethod(sourceSize, size);
                SetScaledSize(scaledSize);
            }
        }

        protected void NotifyModified()
        {
            if (m_Modified != null)
            {
                m_Modified(this);
            }
        }


        protected abstract Vector2 GetTargetSize();
        protected abstract void SetScaledSize(Vector2 size);
    }
}
