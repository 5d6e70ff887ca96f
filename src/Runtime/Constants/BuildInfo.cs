namespace TelraTia.UnityIAP.Constants
{
    /// <summary>
    /// How this build sells its products.
    /// </summary>
    public static class BuildInfo
    {
        /// <summary>
        /// Whether Unity IAP sells the products. This build sells them through the device's store.
        /// </summary>
        public static bool IsUnityPurchasingEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Whether this is an in-house (enterprise) build, whose purchases skip the store. This is a store build.
        /// </summary>
        public static bool IsEnterprise
        {
            get { return false; }
        }
    }
}
