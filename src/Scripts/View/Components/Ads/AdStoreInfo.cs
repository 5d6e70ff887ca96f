namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// Class that acts as a bridge between the outside programmers and
    /// what's happening in the plugin.  This is to explicitly compartmentalize
    /// what we want them to see versus what we want them to have accesss to
    /// </summary>
    public static class AdStoreInfo
    {
        /// <summary>
        /// Function that determines if a user is already a paid user
        /// </summary>
        /// <returns>If the user has purchased remove ads</returns>
        public static bool IsPaidUser()
        {
            // Any purchased product counts as a paid user, not only a specific remove-ads product.
            return TelraTia.UnityIAP.StoreUtility.IsAnyProductPurchased();
        }
    }
}
