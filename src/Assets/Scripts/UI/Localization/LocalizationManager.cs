using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Localized strings by key, in the language of the device.
/// The strings of a language are read from its table in Resources (Localization/[language], a JSON object of key to string);
/// a key with no string is returned as it is.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
    #region Constants
    protected const string STRING_TABLES_PATH = "Localization/";
    protected const string DEFAULT_LANGUAGE = "EN";
    protected const char REGION_SEPARATOR = '_';

    // The languages the game supports (GameEnums.eSupportedLanguages), by device language.
    protected static readonly Dictionary<SystemLanguage, string> SYSTEM_LANGUAGE_TO_LANGUAGE = new Dictionary<SystemLanguage, string>()
    {
        { SystemLanguage.English, "EN" },
        { SystemLanguage.French, "FR" },
        { SystemLanguage.German, "DE" },
        { SystemLanguage.Spanish, "ES" },
        { SystemLanguage.Portuguese, "PT" },
        { SystemLanguage.Dutch, "NL" },
        { SystemLanguage.Italian, "IT" },
        { SystemLanguage.Russian, "RU" },
        { SystemLanguage.Japanese, "JA" },
        { SystemLanguage.ChineseSimplified, "ZH" },
        { SystemLanguage.ChineseTraditional, "ZH_TW" },
    };
    #endregion

    protected string m_Language = DEFAULT_LANGUAGE;
    protected Dictionary<string, string> m_Strings = new Dictionary<string, string>();

    #region Properties
    /// <summary>
    /// Code of the current language, e.g. "EN".
    /// </summary>
    public string Language
    {
        get { return m_Language; }
    }

    /// <summary>
    /// The current language without its region, e.g. "ZH" for "ZH_TW".
    /// </summary>
    public string BaseLanguage
    {
        get { return m_Language.Split(REGION_SEPARATOR)[0]; }
    }

    /// <summary>
    /// The language used when neither the current language nor its base is available.
    /// </summary>
    public string BaseLanguageFallback
    {
        get { return DEFAULT_LANGUAGE; }
    }
    #endregion

    protected override void Initialize()
    {
        if (!SYSTEM_LANGUAGE_TO_LANGUAGE.TryGetValue(Application.systemLanguage, out m_Language))
        {
            m_Language = DEFAULT_LANGUAGE;
        }

        TextAsset stringTable = Resources.Load<TextAsset>(STRING_TABLES_PATH + m_Language);
        if (stringTable != null)
        {
            m_Strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(stringTable.text);
        }
    }

    /// <summary>
    /// Return the string of the given key in the current language, or the key itself when it has none.
    /// </summary>
    public string GetLocalizedString(string key)
    {
        string localizedString;
        if (key != null && m_Strings.TryGetValue(key, out localizedString))
        {
            return localizedString;
        }
        return key;
    }
}
