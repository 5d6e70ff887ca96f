using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TelraTia.Telemetry
{
	/// <summary>
	/// Sends telemetry events. There is no analytics service in this build: each event is written
	/// to the log, with its parameters.
	/// </summary>
	public static class LandanoTelemetry
	{
		#region Constants

		private const string DEBUG_TAG = "Telemetry";

		#endregion

		#region Methods

		/// <param name="sendImmediately">Whether the event skips the batch of events waiting to be sent.</param>
		public static void LogEvent(TelemetryEvent telemetryEvent, bool sendImmediately = false)
		{
			LogEvent(telemetryEvent.EventName, telemetryEvent.GetParameters, sendImmediately);
		}

		/// <param name="sendImmediately">Whether the event skips the batch of events waiting to be sent.</param>
		public static void LogEvent(string eventName, IDictionary<string, string> parameters, bool sendImmediately)
		{
			StringBuilder line = new StringBuilder();
			line.Append('[').Append(DEBUG_TAG).Append("] ").Append(eventName);

			if (parameters != null && parameters.Count > 0)
			{
				line.Append(" {");
				bool isFirst = true;
				foreach (KeyValuePair<string, string> parameter in parameters)
				{
					line.Append(isFirst ? " " : ", ").Append(parameter.Key).Append('=').Append(parameter.Value);
					isFirst = false;
				}
				line.Append(" }");
			}

			Debug.Log(line.ToString());
		}

		#endregion
	}
}
