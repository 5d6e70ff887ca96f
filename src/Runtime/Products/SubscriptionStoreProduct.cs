using TelraTia.UnityIAP.Configurations;

namespace TelraTia.UnityIAP.Products
{
    /// <summary>
    /// A store product sold as a subscription, under the store's subscription configuration.
    /// </summary>
    public class SubscriptionStoreProduct : StoreProduct
    {
        public SubscriptionStoreProduct(StoreProductConfiguration configuration) : base(configuration)
        {
        }

        public static SubscriptionsConfiguration Configuration { get; set; }
    }
}
