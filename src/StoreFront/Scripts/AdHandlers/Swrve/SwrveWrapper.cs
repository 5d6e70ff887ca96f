/*
 * Wires Swrve into the ad system. Load builds a wrapper, tags it with the "SwrveAdvertisements"
 * module key and initializes it. Each ad request then runs the base handling and is passed to a
 * SwrveAdHandler, together with the test-mode flag read from the Swrve configuration.
 */
namespace Landano.Advertisements.Swrve
{
    /// <summary>
    /// Abstraction layer for Swrve ads.
    /// </summary>
    public class SwrveWrapper : AdWrapper
    {
        private const string SWRVE_ADVERTISEMENTS_CONFIG_KEY = "SwrveAdvertisements";

        public static void Load()
        {
            SwrveWrapper adWrapper = new SwrveWrapper();
            adWrapper.m_ModuleKey = SWRVE_ADVERTISEMENTS_CONFIG_KEY;
            adWrapper.Initialize();
        }

        protected override void CreateConfiguration()
        {
            // The Swrve-specific configuration is assigned before base.CreateConfiguration runs,
            // so m_Configuration is already set during the base step.
            m_Configuration = TelraTia.Configurations.DynamicConfiguration.Create<SwrveAdConfiguration>();

            base.CreateConfiguration();
        }

        protected override void HandleAd(System.Linq.IOrderedEnumerable<AdConfig.AdEntry> sortedAds, System.Action<bool> callback)
        {
            base.HandleAd(sortedAds, callback);
            GetHandlerInstance<SwrveAdHandler>().ManageAd(sortedAds, callback, m_Configuration.TestModeEnabled);
        }
    }
}
