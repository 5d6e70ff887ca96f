using TelraTia.Videos.Utilities;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Video
{
    /// <summary>
    /// Video target that draws into a RenderTexture. Its size is the texture's pixel width and
    /// height.
    /// </summary>
    public class RenderTextureVideoTarget : VideoTarget
    {
        [Header("Render Texture Target")]
        [Tooltip("RenderTexture to draw to when VideoPlayer.renderMode is set to Video.VideoTarget.RenderTexture.")]
        [SerializeField]
        private RenderTexture m_Texture = null;

        // End inspector variables.

        /// <summary>
        /// The RenderTexture being used when VideoPlayer.renderMode is set to VideoTarget.RenderTexture.
        /// </summary>
        public RenderTexture TargetTexture { get { return m_Texture; } set { SetTargetTexture(value); } }


        /// <summary>
        /// Gets the VideoRenderMode corresponding to this VideoTarget type.
        /// </summary>
        public override VideoRenderMode RenderMode { get { return UnityEngine.Video.VideoRenderMode.RenderTexture; } }


        /// <summary>
        /// Returns the size of the render target. (0,0 when no texture is set.)
        /// </summary>
        /// <returns></returns>
        protected override Vector2 GetTargetSize()
        {
            Vector2 size = Vector2.zero;

            // With no texture assigned, the size stays 0,0, and the scaling methods then receive
            // that as the target size.
            if (m_Texture != null)
            {
                size = new Vector2(m_Texture.width, m_Texture.height);
            }

            return size;
        }

        /// <summary>
        /// Called by Resize when a scaling method is found.
        /// </summary>
        /// <param name="size">Dictates what the size of the RenderTexture should be.</param>
        protected override void SetScaledSize(Vector2 size)
        {
            if (m_Texture != null)
            {
                // Swaps in a new texture at the scaled size, keeping the old depth and format. The
                // cast to int truncates, so 1279.9 becomes 1279. Without a texture, nothing is
                // created.
                m_Texture = new RenderTexture((int)size.x, (int)size.y, m_Texture.depth, m_Texture.format);
                // Listeners are told the texture object changed, since they hold the old
                // reference.
                NotifyModified();
            }
        }

        private void SetTargetTexture(RenderTexture texture)
        {
            m_Texture = texture;
            // Raised on every assignment, including null and the same texture again.
            NotifyModified();
        }
    }
}
