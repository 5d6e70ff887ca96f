namespace TelraTia.Settings.Configurations
{
	/// <summary>
	/// The player's preferences, kept with the game's saved data.
	/// </summary>
	public static class UserPreferences
	{
		// Constants =====================================================================================
		private static class Keys
		{
			public const string SOUND_EFFECTS_ENABLED = "SoundEffectsEnabled";
			public const string VOICEOVERS_ENABLED = "VoiceoversEnabled";
			public const string ADVERTISEMENTS_ENABLED = "AdvertisementsEnabled";
		}

		private static class Defaults
		{
			public const bool SOUND_EFFECTS_ENABLED = true;
			public const bool VOICEOVERS_ENABLED = true;
			public const bool ADVERTISEMENTS_ENABLED = true;
		}

		// Public Properties -----------------------------------------------------------------------------
		public static bool SoundEffectsEnabled
		{
			get { return Load(Keys.SOUND_EFFECTS_ENABLED, Defaults.SOUND_EFFECTS_ENABLED); }
			set { Save(Keys.SOUND_EFFECTS_ENABLED, value); }
		}

		public static bool VoiceoversEnabled
		{
			get { return Load(Keys.VOICEOVERS_ENABLED, Defaults.VOICEOVERS_ENABLED); }
			set { Save(Keys.VOICEOVERS_ENABLED, value); }
		}

		public static bool AdvertisementsEnabled
		{
			get { return Load(Keys.ADVERTISEMENTS_ENABLED, Defaults.ADVERTISEMENTS_ENABLED); }
			set { Save(Keys.ADVERTISEMENTS_ENABLED, value); }
		}

		// Public Methods --------------------------------------------------------------------------------
		public static T Load<T>(string key, T defaultValue)
		{
			return SaveManager.Instance.Load(key, defaultValue);
		}

		public static void Save<T>(string key, T value)
		{
			SaveManager.Instance.Save(key, value);
		}
	}
}
