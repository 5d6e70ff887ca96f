using System.Collections.Generic;
using TelraTia.UnityIAP.Products;

namespace TelraTia.UnityIAP
{
    /// <summary>
    /// Questions about the store's products as a whole.
    /// </summary>
    public static class StoreUtility
    {
        public static bool IsAnyProductPurchased()
        {
            bool isAnyProductPurchased = false;
            IList<StoreProduct> products = Store.Instance.Products;

            if (products != null)
            {
                for (int i = 0; i < products.Count; i++)
                {
                    if (products[i] != null)
                    {
                        isAnyProductPurchased |= products[i].IsPurchased;
                    }
                }
            }

            return isAnyProductPurchased;
        }

        /// <summary>
        /// Whether buying the product unlocks other packs than its own: it is a bundle of child products.
        /// </summary>
        public static bool UnlocksMultiplePacks(StoreProduct product)
        {
            return product != null && product.ChildProducts != null && product.ChildProducts.Count > 0;
        }
    }
}
