/*
 * Turns a renderer's object into a scalable video surface. On Awake it looks up the RectTransform
 * and, if the renderer is a SpriteRenderer, gives it a generated one-pixel sprite, then collapses
 * the scale to zero so nothing shows. The base Resize later reads the rect size through
 * GetTargetSize and writes the scaled result back into localScale, which is what makes the surface
 * visible.
 */
using UnityEngine;

namespace TelraTia.Videos.Output.Video
{
    public class SpriteRendererVideoTarget : RendererVideoTarget
    {
        [Header("Sprite Renderer Video Target")]
        private RectTransform m_RectTransform = null;
        private SpriteRenderer m_SpriteRenderer = null;

        // End inspector variables.


        //----------------------------------------------------------
        private void Awake()
        {
            Initialize();
        }


        /// <summary>
        /// Returns the size of the render target. (0,0 when no RectTransform is found.)
        /// </summary>
        /// <returns></returns>
        protected override Vector2 GetTargetSize()
        {
            Vector2 size = Vector2.zero;

            if (m_RectTransform != null)
            {
                size = m_RectTransform.rect.size;
            }

            return size;
        }

        /// <summary>
        /// Called by Resize when a scaling method is found.
        /// </summary>
        /// <param name="size">Dictates what the size of the object should be.</param>
        protected override void SetScaledSize(Vector2 size)
        {
            if (m_RectTransform != null)
            {
                // The Vector2 converts to a Vector3 with z set to 0.
                m_RectTransform.localScale = size;
            }
        }


        //----------------------------------------------------------
        private static Sprite CreateSprite()
        {
            // One pixel at one pixel per unit makes a sprite one unit square with a centred pivot,
            // so a localScale of (1920, 1080) draws it 1920 by 1080 units.
            Texture2D texture = new Texture2D(1, 1);
            Rect rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
            Vector2 pivot = Vector2.one * 0.5f;

            return Sprite.Create(texture, rect, pivot, 1.0f, 0, SpriteMeshType.FullRect);
        }


        //----------------------------------------------------------
        private void Initialize()
        {
            if (m_Renderer != null)
            {
                m_RectTransform = m_Renderer.GetComponent<RectTransform>();
                // The cast gives null for any other renderer type, which skips the sprite step
                // below.
                m_SpriteRenderer = m_Renderer as SpriteRenderer;
            }

            if (m_RectTransform != null)
            {
                m_RectTransform.localScale = Vector3.zero;
            }

            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.sprite = CreateSprite();
            }
        }
    }
}
