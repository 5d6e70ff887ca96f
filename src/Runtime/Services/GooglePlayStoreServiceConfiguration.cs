using System;

namespace TelraTia.UnityIAP.Services
{
    /// <summary>
    /// The products Google Play sells, read from the InAppPurchasing configuration.
    /// </summary>
    [Serializable]
    public class GooglePlayStoreServiceConfiguration : StoreServiceConfiguration
    {
        public override string DisplayName => "Google Play";
    }
}
