namespace TelraTia.UnityIAP
{
    /// <summary>
    /// Why the store could not be initialized. The first values are Unity IAP's
    /// <see cref="UnityEngine.Purchasing.InitializationFailureReason"/>, in its order, as the store service casts them.
    /// </summary>
    public enum eInitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,

        PurchasingServiceNotEnabled
    }
}
