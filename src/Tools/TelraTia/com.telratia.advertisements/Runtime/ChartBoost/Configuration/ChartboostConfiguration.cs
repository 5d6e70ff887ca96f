/*
 * Chartboost settings for the ad wrapper, looked up under the key "Chartboost".
 */
using Landano.Advertisements.Configurations;

namespace Landano.Chartboost.Configurations
{
    public class ChartboostConfiguration : AdWrapperConfiguration
    {
        private const string CONFIG_FILENAME = "Chartboost";

        protected override string Key
        {
            get
            {
                return CONFIG_FILENAME;
            }
        }

        /// <summary>
        /// Empty subclasses that add no keys or defaults beyond the base class.
        /// </summary>
        private class Keys : AdWrapperConfiguration.Keys
        {
            public Keys() { }
        }

        private class Defaults : AdWrapperConfiguration.Defaults
        {
            public Defaults() { }
        }
    }
}
