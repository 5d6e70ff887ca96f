using System.Collections.Generic;

namespace TelraTia.Videos.Localization
{
    /// <summary>
    /// The language of the game as video files name the language of their audio tracks (ISO 639-2 codes, e.g. "eng").
    /// </summary>
    public static class Languages
    {
        // The game's languages (LocalizationManager, without region) and their ISO 639-2 codes.
        private static readonly Dictionary<string, string> LANGUAGE_TO_ISO_639_2 = new Dictionary<string, string>()
        {
            { "EN", "eng" },
            { "FR", "fra" },
            { "DE", "deu" },
            { "ES", "spa" },
            { "PT", "por" },
            { "NL", "nld" },
            { "IT", "ita" },
            { "RU", "rus" },
            { "JA", "jpn" },
            { "ZH", "zho" }
        };

        //
        // Public functions
        //

        /// <summary>
        /// Returns the ISO 639-2 code of the game's current language (null when it has none).
        /// </summary>
        public static string GetActiveLanguageCode()
        {
            string code = null;
            LANGUAGE_TO_ISO_639_2.TryGetValue(LocalizationManager.Instance.BaseLanguage, out code);

            return code;
        }
    }
}
