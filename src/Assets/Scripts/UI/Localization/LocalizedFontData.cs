using System;
using UnityEngine;

namespace TelraTia.Localization
{
    /// <summary>
    /// The font that stands for another one in a language, with the scale and offset that make it fit in its place.
    /// </summary>
    [Serializable]
    public class LocalizedFontData
    {
        [SerializeField] protected string m_Language = null;
        [SerializeField] protected Font m_Font = null;
        [SerializeField] protected Font m_LocalizedFont = null;
        [SerializeField] protected float m_LocalizedFontScale = 1f;
        [SerializeField] protected Vector3 m_LocalizedFontOffset = Vector3.zero;

        /// <summary>
        /// Language this data is for.
        /// </summary>
        public string Language
        {
            get { return m_Language; }
        }

        /// <summary>
        /// The font replaced.
        /// </summary>
        public Font Font
        {
            get { return m_Font; }
        }

        /// <summary>
        /// The font used instead (null when the font is not replaced).
        /// </summary>
        public Font LocalizedFont
        {
            get { return m_LocalizedFont; }
        }

        /// <summary>
        /// Factor applied to the character size of texts using the localized font.
        /// </summary>
        public float LocalizedFontScale
        {
            get { return m_LocalizedFontScale; }
        }

        /// <summary>
        /// Local offset applied to texts using the localized font.
        /// </summary>
        public Vector3 LocalizedFontOffset
        {
            get { return m_LocalizedFontOffset; }
        }
    }
}
