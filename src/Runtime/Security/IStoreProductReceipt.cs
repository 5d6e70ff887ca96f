namespace TelraTia.UnityIAP.Security
{
    /// <summary>
    /// The store's proof of a product's purchase.
    /// </summary>
    public interface IStoreProductReceipt
    {
        /// <summary>
        /// Whether the receipt proves a purchase of its product.
        /// </summary>
        bool IsValid { get; }
    }
}
