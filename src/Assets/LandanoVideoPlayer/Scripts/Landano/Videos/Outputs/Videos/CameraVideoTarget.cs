using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Video
{
    public class CameraVideoTarget : VideoTarget
    {
        [Header("Camera Video Target")]
        [Tooltip("The Camera on whose far plane the video is drawn when VideoPlayer.renderMode is set to CameraFarPlane.")]
        [SerializeField]
        private Camera m_Camera = null;

        [Range(0.0f, 1.0f)]
        [Tooltip("Overall transparency level of the video drawn on the camera.")]
        [SerializeField]
        private float m_Alpha = 1.0f;

        // End inspector variables.

        /// <summary>
        /// The Camera used when VideoPlayer.renderMode is set to CameraFarPlane.
        /// </summary>
        public Camera TargetCamera { get { return m_Camera; } }

        /// <summary>
        /// Overall transparency level of the video drawn on the target camera.
        /// </summary>
        public float TargetCameraAlpha { get { return m_Alpha; } }


        /// <summary>
        /// Gets the VideoRenderMode corresponding to this VideoTarget type.
        /// </summary>
        public override VideoRenderMode RenderMode { get { return UnityEngine.Video.VideoRenderMode.CameraFarPlane; } }


        /// <summary>
        /// Returns the size (in pixels) of the camera's view. (0,0 when no camera is set.)
        /// </summary>
        /// <returns></returns>
        protected override Vector2 GetTargetSize()
        {
            Vector2 size = Vector2.zero;

            if (m_Camera != null)
            {
                size = new Vector2(m_Camera.pixelWidth, m_Camera.pixelHeight);
            }

            return size;
        }

        /// <summary>
        /// Called by Resize when a scaling method is found.
        /// </summary>
        /// <param name="size">The size of the video on the camera's view.</param>
        protected override void SetScaledSize(Vector2 size)
        {
            // The VideoPlayer fits the video to the camera's view itself (VideoPlayer.aspectRatio): the camera keeps its size.
        }
    }
}
