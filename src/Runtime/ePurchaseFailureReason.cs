namespace TelraTia.UnityIAP
{
    /// <summary>
    /// Why a purchase failed. The first values are Unity IAP's <see cref="UnityEngine.Purchasing.PurchaseFailureReason"/>,
    /// in its order, as the store service casts them; the store's own reasons follow.
    /// </summary>
    public enum ePurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,

        InternetUnreachable,
        PurchasingRestricted,
        MissingStoreProduct
    }
}
