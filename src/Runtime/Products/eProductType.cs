namespace TelraTia.UnityIAP.Products
{
    /// <summary>
    /// The kind of a store product. A free product is given, never sold by the store.
    /// </summary>
    public enum eProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
        Free
    }
}
