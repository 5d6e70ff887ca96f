namespace TelraTia.UnityIAP.Localization
{
    /// <summary>
    /// The country of the store account the products are priced for.
    /// </summary>
    public class StoreLocale
    {
        public string CountryCode { get; private set; }
    }
}
