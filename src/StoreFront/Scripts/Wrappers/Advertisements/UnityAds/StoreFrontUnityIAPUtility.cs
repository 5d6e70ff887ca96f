/*
 * Implements the StoreFront store queries and purchase entry point on top of the UnityIAP Store
 * singleton. Per-product queries look up the product by ID and fall back to a neutral value
 * (false, 0 or null) when it is unknown. List-wide queries fold over Store.Instance.Products.
 * RegisterDelegates subscribes to the Store's product, purchase, restore and retrieval events and
 * to locale changes. The private handlers turn those events into calls on the inherited handlers,
 * which take product IDs or country codes.
 */
using TelraTia.Telemetry;
using TelraTia.UnityIAP;
using System.Collections.Generic;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// Utility class that serves as the wrapper between <see cref="Store"/> and StoreFront.
    /// </summary>
    public class StoreFrontUnityIAPUtility : StoreFrontStoreUtility<StoreFrontUnityIAPUtility>
    {
        /// <summary>
        /// Fixed fallback price of 0.01. GetPrice returns 0, not this value, for an unknown
        /// product.
        /// </summary>
        public override double DefaultPrice
        {
            get
            {
                return 0.01;
            }
        }

        public override bool AreAllChildProductsPurchased(string productID)
        {
            bool isUnlocked = false;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            // PRE-CONDITION:
            // The product must have child products.
            if (storeProduct != null)
            {
                HashSet<UnityIAP.Products.StoreProduct> children = storeProduct.ChildProducts;

                // A missing product, or one with no children, reports false. Otherwise the result
                // starts true and is ANDed with each non-null child's IsPurchased, so child A
                // purchased and child B not gives false; null children are skipped.
                if (children != null && children.Count > 0)
                {
                    isUnlocked = true;

                    // Process for each child product.
                    foreach (UnityIAP.Products.StoreProduct childProduct in children)
                    {
                        if (childProduct != null)
                        {
                            isUnlocked &= childProduct.IsPurchased;
                        }
                    }
                }
            }

            return isUnlocked;
        }

        public override int NumberOfChildProductsLocked(string productID)
        {
            int numberOfLockedChildren = 0;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            // PRE-CONDITION:
            // The product must have child products.
            if (storeProduct != null)
            {
                HashSet<UnityIAP.Products.StoreProduct> children = storeProduct.ChildProducts;

                if (children != null && children.Count > 0)
                {
                    // Starts from the full child count and subtracts each child for which
                    // AreAllChildProductsPurchased on that child's ID is true, which examines that
                    // child's own children. For example, three children of which one has all its
                    // own children purchased gives 2. A child with no children of its own, or a
                    // null entry, stays counted.
                    numberOfLockedChildren = children.Count;

                    // Process for each child product.
                    foreach (UnityIAP.Products.StoreProduct childProduct in children)
                    {
                        if (childProduct != null && AreAllChildProductsPurchased(childProduct.ID))
                        {
                            --numberOfLockedChildren;
                        }
                    }
                }
            }

            return numberOfLockedChildren;
        }

        public override bool AreAllProductsUnlocked()
        {
            // Starts true, so a null or empty product list reports everything unlocked. Each
            // non-null product is ANDed with LockableItem.IsPackUnlocked(ID, true).
            bool areAllProductsDisplayed = true;
            IList<UnityIAP.Products.StoreProduct> products = Store.Instance.Products;

            if (products != null)
            {
                int length = products.Count;

                for (int i = 0; i < length; ++i)
                {
                    UnityIAP.Products.StoreProduct product = products[i];

                    if (product != null)
                    {
                        areAllProductsDisplayed &= PackDefinitionModule.LockableItem.IsPackUnlocked(product.ID, true);
                    }
                }
            }

            return areAllProductsDisplayed;
        }

        public override int GetDiscountPercentage(string productID)
        {
            int discountPercent = 0;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                // The int cast drops any fractional part, so 33.7 becomes 33; an unknown product
                // gives 0.
                discountPercent = (int)storeProduct.DiscountPercentage;
            }

            return discountPercent;
        }

        public override double GetPrice(string productID)
        {
            double price = 0;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                price = (double)storeProduct.Price;
            }

            return price;
        }

        public override string GetPriceString(string productID)
        {
            // Null when the product is unknown, here and in GetOriginalPriceString, so callers
            // must handle a missing price string.
            string price = null;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                price = storeProduct.PriceString;
            }

            return price;
        }

        public override string GetOriginalPriceString(string productID)
        {
            string price = null;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                price = storeProduct.OriginalPriceString;
            }

            return price;
        }

        public override bool IsAnyProductOnSale()
        {
            // ORs IsOnSale over the non-null products; a null or empty list gives false.
            bool isAnyProductOnSale = false;
            IList<UnityIAP.Products.StoreProduct> products = Store.Instance.Products;

            if (products != null)
            {
                int length = products.Count;

                for (int i = 0; i < length; ++i)
                {
                    UnityIAP.Products.StoreProduct product = products[i];

                    if (product != null)
                    {
                        isAnyProductOnSale |= product.IsOnSale;
                    }
                }
            }

            return isAnyProductOnSale;
        }

        public override bool IsOnSale(string productID)
        {
            bool isOnSale = false;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                isOnSale = storeProduct.IsOnSale;
            }

            return isOnSale;
        }

        public override bool IsPurchasable(string productID)
        {
            bool isPurchasable = false;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                isPurchasable = storeProduct.IsPurchasable;
            }

            return isPurchasable;
        }

        public override bool IsUnlocked(string productID)
        {
            // Returns true for every ID without consulting the store.
            return true;
        }

        public override void Purchase(string productID)
        {
            // Nothing is returned here; the outcome arrives later through the Store events wired
            // in RegisterDelegates.
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);
            Store.Instance.Purchase(storeProduct);
        }

        public override bool ShouldDisplayDiscounts(string productID)
        {
            bool shouldDisplayDiscounts = false;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                shouldDisplayDiscounts = storeProduct.ShouldDisplayDiscounts;
            }

            return shouldDisplayDiscounts;
        }

        public override bool UnlocksMultiplePacks(string productID)
        {
            bool unlocksMultiplePacks = false;
            UnityIAP.Products.StoreProduct storeProduct = Store.Instance.GetProduct(productID);

            if (storeProduct != null)
            {
                // Delegates to UnityIAP.StoreUtility for known products; unknown products report
                // false.
                unlocksMultiplePacks = UnityIAP.StoreUtility.UnlocksMultiplePacks(storeProduct);
            }

            return unlocksMultiplePacks;
        }

        protected override void RegisterDelegates()
        {
            Store.Instance.ProductsUpdated += OnProductsUpdated;
            Store.Instance.PurchaseFailed += OnPurchaseFailed;
            Store.Instance.PurchaseRestoreFailed += OnPurchaseRestoreFailed;
            Store.Instance.PurchaseRestoreSucceeded += OnPurchaseRestoreSucceeded;
            Store.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            // Locale changes come from the static StoreLocalization event rather than from the
            // Store instance.
            UnityIAP.Localization.StoreLocalization.LocaleChanged += OnStoreLocaleChanged;
            Store.Instance.ProductRetrievalSuccess += OnProductRetrievalSuccess;
        }

        protected override void UnregisterDelegates()
        {
            // The Store-instance subscriptions are detached only while IsInstanceNull reports an
            // instance; the static locale event is detached regardless.
            if (!Store.IsInstanceNull)
            {
                Store.Instance.ProductsUpdated -= OnProductsUpdated;
                Store.Instance.PurchaseFailed -= OnPurchaseFailed;
                Store.Instance.PurchaseRestoreFailed -= OnPurchaseRestoreFailed;
                Store.Instance.PurchaseRestoreSucceeded -= OnPurchaseRestoreSucceeded;
                Store.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
            }

            UnityIAP.Localization.StoreLocalization.LocaleChanged -= OnStoreLocaleChanged;
            Store.Instance.ProductRetrievalSuccess -= OnProductRetrievalSuccess;
        }

        private void OnPurchaseFailed(UnityIAP.Products.StoreProduct product, UnityIAP.ePurchaseFailureReason reason)
        {
            string productID = product.ID;

            // PurchasingUnavailable also reports a restriction, and UserCancelled also reports a
            // cancellation. Every reason, these two included, then reports a failure, so a
            // cancelled purchase produces both a cancellation and a failure callback.
            switch (reason)
            {
                case UnityIAP.ePurchaseFailureReason.PurchasingUnavailable:
                    {
                        OnPurchaseRestricted();
                    }
                    break;
                case UnityIAP.ePurchaseFailureReason.UserCancelled:
                    {
                        OnPurchaseCancelled(productID);
                    }
                    break;
            }

            OnPurchaseFailed(productID);
        }

        private void OnPurchaseRestoreSucceeded()
        {
            // The Store's restore-success event carries no product list, so this handler always
            // passes an empty list.
            List<string> productIDs = new List<string>();

            OnPurchaseRestoreSucceeded(productIDs);
        }

        private void OnPurchaseSucceeded(UnityIAP.Products.StoreProduct product)
        {
            // Unwraps the product to its ID for the ID-based inherited handler.
            OnPurchaseSucceeded(product.ID);
        }

        private void OnStoreLocaleChanged(UnityIAP.Localization.StoreLocale locale)
        {
            // Only the locale's country code is forwarded.
            OnCountryCodeChanged(locale.CountryCode);
        }
    }
}
