using System;
using TelraTia.Settings.Configurations;
using UnityEngine;

namespace TelraTia.Settings.Initialization
{
    /// <summary>
    /// Loads the settings configuration the game ships as the application starts, and tells the settings view when it
    /// has one.
    /// </summary>
    public static class SettingsInitializer
    {
        private const string CONFIGURATION_PATH = "SettingsConfiguration";

        public static event Action<SettingsConfiguration> ConfigurationUpdated;

        public static SettingsConfiguration Configuration { get; private set; }

        // ----- Initialization ----- //

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            Configuration = Resources.Load<SettingsConfiguration>(CONFIGURATION_PATH);

            if (ConfigurationUpdated != null)
            {
                ConfigurationUpdated(Configuration);
            }
        }
    }
}
