using TelraTia.Videos.Utilities;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Video
{
    /// <summary>
    /// Base for targets that draw through a Renderer's material, which matches
    /// VideoRenderMode.MaterialOverride.
    /// </summary>
    public abstract class RendererVideoTarget : VideoTarget
    {
        [Header("Renderer Video Target")]
        [Tooltip("The Renderer which is targeted when VideoPlayer.renderMode is set to MaterialOverride")]
        [SerializeField]
        protected Renderer m_Renderer = null;

        /// <summary>
        /// Must name a texture property on the renderer's material; defaults to "_MainTex".
        /// Changing it through TargetMaterialProperty raises no Modified event.
        /// </summary>
        [Tooltip("Material texture property which is targeted when VideoPlayer.renderMode is set to MaterialOverride.")]
        [SerializeField]
        private string m_PropertyName = "_MainTex";

        // End inspector variables.

        /// <summary>
        /// Returns the component set to render the video.
        /// </summary>
        public Renderer TargetMaterialRenderer { get { return GetRenderer(); } }

        /// <summary>
        /// The name of the material texture property on the Target Material Renderer which will be targeted when VideoPlayer.renderMode is set to VideoRenderMode.MaterialOverride.
        /// </summary>
        public string TargetMaterialProperty { get { return m_PropertyName; } set { m_PropertyName = value; } }


        /// <summary>
        /// Gets the VideoRenderMode corresponding to this VideoTarget type.
        /// </summary>
        public override VideoRenderMode RenderMode { get { return UnityEngine.Video.VideoRenderMode.MaterialOverride; } }


        /// <summary>
        /// Returns the Renderer set to render the output video.
        /// </summary>
        /// <returns></returns>
        protected Renderer GetRenderer()
        {
            return m_Renderer;
        }
    }
}
