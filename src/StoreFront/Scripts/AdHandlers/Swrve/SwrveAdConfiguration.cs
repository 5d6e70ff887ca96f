/*
 * Supplies the Swrve advertising settings to the inherited configuration by returning
 * "SwrveAdvertisements" from Key. The empty Keys and Defaults classes only hide the base ones and
 * add no entries.
 */
namespace Landano.Advertisements.Swrve
{
    /// <summary>
    /// Configuration that contains all Swrve advertising settings.
    /// </summary>
    public class SwrveAdConfiguration : Configurations.AdWrapperConfiguration
    {
        private new class Keys : Configurations.AdWrapperConfiguration.Keys
        {

        }

        private new class Defaults : Configurations.AdWrapperConfiguration.Defaults
        {

        }

        private const string CONFIG_FILENAME = "SwrveAdvertisements";
        protected override string Key
        {
            get { return CONFIG_FILENAME; }
        }
    }
}
