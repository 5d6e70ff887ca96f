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
		bool flag = false;
		if (!LocalizationManager.IsInstanceNull)
		{
			language = LocalizationManager.Instance.Language;
			flag = TrySwitchSprite(language);
		}
		if (!flag && !LocalizationManager.IsInstanceNull && !language.Equals(LocalizationManager.Instance.BaseLanguage))
		{
			language = LocalizationManager.Instance.BaseLanguage;
			flag = TrySwitchSprite(language);
		}
		if (!flag && !LocalizationManager.IsInstanceNull)
		{
			language = LocalizationManager.Instance.BaseLanguageFallback;
			flag = TrySwitchSprite(language);
		}
		if (!flag)
		{
			language = "EN";
			TrySwitchSprite(language);
		}
	}

	private bool TrySwitchSprite(string language)
	{
		if (!string.IsNullOrEmpty(language))
		{
			string path = string.Format("SpriteAtlases/StorePacks/Localized/{0}/{0}_{1}/{0}_{1}Data", m_AtlasBaseName, language);
			if (!string.IsNullOrEmpty(path))
			{
				AlriLixAtlasData alriLixAtlasData = Resources.Load<AlriLixAtlasData>(path);
				if (alriLixAtlasData != null)
				{
					m_Sprite.SwitchCollection(alriLixAtlasData);
					string text = string.Format("{0}_{1}", m_SpriteBaseName, language);
					if (!string.IsNullOrEmpty(text))
					{
						m_Sprite.SwitchSprite(text);
						return true;
					}
				}
			}
		}
		return false;
	}
}
