using TelraTia;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// Game-wide settings by key, read from the shipped file Resources/Configurations/ConfigurationManager.
/// A key the file doesn't have answers its caller's default.
/// </summary>
public class ConfigurationManager : Singleton<ConfigurationManager>
{
	#region Constants

	private const string CONFIGURATION_PATH = "Configurations/ConfigurationManager";

	#endregion

	#region Members

	private JSONFile m_Configuration;

	#endregion

	#region Methods

	protected override void Initialize()
	{
		base.Initialize();

		TextAsset file = Resources.Load<TextAsset>(CONFIGURATION_PATH);
		if (file != null)
		{
			m_Configuration = new JSONFile(file.text);
		}
	}

	public bool GetBoolValue(string key, bool defaultValue)
	{
		if (m_Configuration == null)
		{
			return defaultValue;
		}
		return m_Configuration.Values.GetValue(key, defaultValue);
	}

	#endregion
}
