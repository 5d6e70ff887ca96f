using System.Collections.Generic;

namespace TelraTia.Telemetry
{
	/// <summary>
	/// A named telemetry event with its parameters, sent through LandanoTelemetry.LogEvent.
	/// </summary>
	public class TelemetryEvent
	{
		#region Members

		private readonly string m_EventName;
		private readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();

		#endregion

		#region Constructors

		public TelemetryEvent(string eventName)
		{
			m_EventName = eventName;
		}

		#endregion

		#region Properties

		public string EventName
		{
			get { return m_EventName; }
		}

		public IDictionary<string, string> GetParameters
		{
			get { return m_Parameters; }
		}

		#endregion

		#region Methods

		public void AddParameter(string key, string value)
		{
			m_Parameters[key] = value;
		}

		public void ClearParameters()
		{
			m_Parameters.Clear();
		}

		#endregion
	}
}
