/*
 * Serializable inspector data pairing a supported language and flag with a scale adjustment.
 */
using System;

[Serializable]
public class LanguageSpriteAdjustment
{
	public GameEnums.eSupportedLanguages m_Language;

	public bool isUpgrade;

	public float m_ScaleAdjustment;
}
