using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Localization
{
    /// <summary>
    /// Gives, for a font, the font that replaces it in the current language.
    /// </summary>
    public class LocalizedFontController : SingletonComponent<LocalizedFontController>
    {
        #region Unity Fields
        [SerializeField] protected List<LocalizedFontData> m_LocalizedFonts = new List<LocalizedFontData>();
        #endregion

        // The data of a font that is not replaced: no localized font.
        protected readonly LocalizedFontData m_NoLocalizedFontData = new LocalizedFontData();

        /// <summary>
        /// Return the localized font data of the given font in the current language
        /// (data with no LocalizedFont when the font is not replaced in it).
        /// </summary>
        public LocalizedFontData GetLocalizedFontData(Font font)
        {
            string language = LocalizationManager.Instance.Language;
            for (int i = 0; i < m_LocalizedFonts.Count; i++)
            {
                LocalizedFontData data = m_LocalizedFonts[i];
                if (data.Font == font && data.Language == language)
                {
                    return data;
                }
            }
            return m_NoLocalizedFontData;
        }
    }
}
