/*
 * When the object wakes, switches an AlriLix sprite to a language-specific atlas and sprite loaded
 * from Resources. It tries the current language, then the base language, then the base fallback,
 * then EN. SetAtlas sets that order, and TrySwitchSprite makes each attempt, reporting success
 * only when the atlas asset loads.
 */
using UnityEngine;

[RequireComponent(typeof(AlriLix))]
public class InStorePackLocalization : MonoBehaviour
{
	private const string PREFAB_PATH = "SpriteAtlases/StorePacks/Localized/{0}/{0}_{1}/{0}_{1}Data";

	private const string SPRITE_NAME_FORMAT = "{0}_{1}";

	private const string DEFAULT_LANGUAGE = "EN";

	[SerializeField]
	private AlriLix m_Sprite;

	[SerializeField]
	private string m_SpriteBaseName;

	[SerializeField]
	private string m_AtlasBaseName;

	/// <summary>
	/// Editor Reset hook. It takes the sprite base name from an existing LocalizedSprite, destroys
	/// that component at once, and fills m_Sprite from this object.
	/// </summary>
	private void Reset()
	{
		LocalizedSprite component = GetComponent<LocalizedSprite>();
		if (component != null)
		{
			m_SpriteBaseName = component.m_SpriteBaseName;
			Object.DestroyImmediate(component);
		}
		if (m_Sprite == null)
		{
			m_Sprite = GetComponent<AlriLix>();
		}
	}

	private void Awake()
	{
		SetAtlas();
	}

	[ContextMenu("Set Atlas")]
	private void SetAtlas()
	{
		string language = string.Empty;
		bool isSwitched = false;
		// Without a LocalizationManager the language stays empty and the three attempts that need
		// the manager are skipped, so only the EN attempt runs.
		if (!LocalizationManager.IsInstanceNull)
		{
			language = LocalizationManager.Instance.Language;
			isSwitched = TrySwitchSprite(language);
		}
		// The base-language attempt is skipped when the current language already is the base
		// language, but the base fallback is still tried.
		if (!isSwitched && !LocalizationManager.IsInstanceNull && !language.Equals(LocalizationManager.Instance.BaseLanguage))
		{
			language = LocalizationManager.Instance.BaseLanguage;
			isSwitched = TrySwitchSprite(language);
		}
		if (!isSwitched && !LocalizationManager.IsInstanceNull)
		{
			language = LocalizationManager.Instance.BaseLanguageFallback;
			isSwitched = TrySwitchSprite(language);
		}
		if (!isSwitched)
		{
			language = "EN";
			TrySwitchSprite(language);
		}
	}

	private bool TrySwitchSprite(string language)
	{
		if (!string.IsNullOrEmpty(language))
		{
			// For atlas Pack and language FR this loads
			// SpriteAtlases/StorePacks/Localized/Pack/Pack_FR/Pack_FRData, and the sprite name
			// becomes the base name followed by _FR.
			string path = string.Format("SpriteAtlases/StorePacks/Localized/{0}/{0}_{1}/{0}_{1}Data", m_AtlasBaseName, language);
			if (!string.IsNullOrEmpty(path))
			{
				AlriLixAtlasData alriLixAtlasData = Resources.Load<AlriLixAtlasData>(path);
				if (alriLixAtlasData != null)
				{
					m_Sprite.SwitchCollection(alriLixAtlasData);
					string spriteName = string.Format("{0}_{1}", m_SpriteBaseName, language);
					if (!string.IsNullOrEmpty(spriteName))
					{
						m_Sprite.SwitchSprite(spriteName);
						return true;
					}
				}
			}
		}
		return false;
	}
}
