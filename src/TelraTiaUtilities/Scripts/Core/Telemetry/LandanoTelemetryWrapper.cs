using System.Collections.Generic;
using TelraTia.Telemetry;

/// <summary>
/// The game's door to telemetry: events, and user properties that are gathered with
/// SetUserProperty and sent together by UpdateUserProperties.
/// </summary>
public class LandanoTelemetryWrapper : SingletonComponent<LandanoTelemetryWrapper>
{
	#region Constants

	private const string USER_PROPERTIES_EVENT_NAME = "UserProperties";

	#endregion

	#region Members

	private readonly Dictionary<string, string> m_UserProperties = new Dictionary<string, string>();

	#endregion

	#region Methods

	public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool sendImmediately)
	{
		LandanoTelemetry.LogEvent(eventName, parameters, sendImmediately);
	}

	public void SetUserProperty(string name, string value)
	{
		m_UserProperties[name] = value;
	}

	/// <summary>
	/// Sends the user properties set since the last update.
	/// </summary>
	public void UpdateUserProperties()
	{
		if (m_UserProperties.Count == 0)
		{
			return;
		}

		LandanoTelemetry.LogEvent(USER_PROPERTIES_EVENT_NAME, m_UserProperties, false);
		m_UserProperties.Clear();
	}

	#endregion
}
