using System.Collections;
using TelraTia.Configurations;
using TelraTia.JsonUtilities;

namespace TelraTia.AgeGates.Initialization
{
	/// <summary>
	/// The age gates' configuration.
	/// </summary>
	public class AgeGateConfiguration : SwrveDynamicConfiguration
	{
		private static class Keys
		{
			public const string FULL_SCREEN_CLOSE_BUTTON_ENABLED = "FullScreenCloseButtonEnabled";
		}

		private static class Defaults
		{
			public const bool FULL_SCREEN_CLOSE_BUTTON_ENABLED = false;
		}

		private const string CONFIG_FILENAME = "AgeGate";

		/// <summary>
		/// Whether a tap anywhere outside the gate closes it
		/// </summary>
		private bool m_FullScreenCloseButtonEnabled = Defaults.FULL_SCREEN_CLOSE_BUTTON_ENABLED;

		public bool FullScreenCloseButtonEnabled
		{
			get { return m_FullScreenCloseButtonEnabled; }
		}

		protected override string Key
		{
			get { return CONFIG_FILENAME; }
		}

		protected override void LoadFromJsonFile(JSONFile jsonFile)
		{
			if (jsonFile != null && jsonFile.Values != null)
			{
				Hashtable jsonValues = jsonFile.Values;
				m_FullScreenCloseButtonEnabled = jsonValues.GetValue(Keys.FULL_SCREEN_CLOSE_BUTTON_ENABLED, Defaults.FULL_SCREEN_CLOSE_BUTTON_ENABLED);
			}
		}
	}
}
