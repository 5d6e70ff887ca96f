using TelraTia.Configurations;
using TelraTia.UnityIAP.Services;

namespace TelraTia.UnityIAP.Configurations
{
    /// <summary>
    /// The configuration of the in-app purchasing module: it gives each store service its configuration.
    /// </summary>
    public class IAPConfiguration
    {
        public T GetStoreServiceConfiguration<T>() where T : StoreServiceConfiguration
        {
            return DynamicConfiguration.Create<T>();
        }
    }
}
