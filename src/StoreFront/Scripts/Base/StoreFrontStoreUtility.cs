using System;
using System.Collections.Generic;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// Base of the utilities that serve as the wrapper between a store and StoreFront: the store's answers about
    /// products, and the events StoreFront listens to, raised by the <c>On*</c> methods as the store reports.
    /// </summary>
    public abstract class StoreFrontStoreUtility<T> : Singleton<T> where T : StoreFrontStoreUtility<T>
    {
        #region Events

        public event Action<string> CountryCodeChanged;
        public event Action<string> PurchaseCancelled;
        public event Action<string> PurchaseFailed;
        public event Action<List<string>> PurchaseRestoreSucceeded;
        public event Action PurchaseRestricted;
        public event Action<string> PurchaseSucceeded;
        public event Action StatusUpdated;
        public event Action ProductRetrievalSuccess;

        #endregion

        #region Properties

        public abstract double DefaultPrice { get; }

        #endregion

        #region Methods

        public abstract bool AreAllChildProductsPurchased(string productID);

        public abstract int NumberOfChildProductsLocked(string productID);

        public abstract bool AreAllProductsUnlocked();

        public abstract int GetDiscountPercentage(string productID);

        public abstract double GetPrice(string productID);

        public abstract string GetPriceString(string productID);

        public abstract string GetOriginalPriceString(string productID);

        public abstract bool IsAnyProductOnSale();

        public abstract bool IsOnSale(string productID);

        public abstract bool IsPurchasable(string productID);

        public abstract bool IsUnlocked(string productID);

        public abstract void Purchase(string productID);

        public abstract bool ShouldDisplayDiscounts(string productID);

        public abstract bool UnlocksMultiplePacks(string productID);

        protected override void Initialize()
        {
            base.Initialize();

            RegisterDelegates();
        }

        protected abstract void RegisterDelegates();

        protected abstract void UnregisterDelegates();

        #endregion

        #region Store Event Handlers

        protected void OnCountryCodeChanged(string countryCode)
        {
            CountryCodeChanged?.Invoke(countryCode);
        }

        protected void OnProductRetrievalSuccess()
        {
            ProductRetrievalSuccess?.Invoke();
        }

        protected void OnProductsUpdated()
        {
            StatusUpdated?.Invoke();
        }

        protected void OnPurchaseCancelled(string productID)
        {
            PurchaseCancelled?.Invoke(productID);
        }

        protected void OnPurchaseFailed(string productID)
        {
            PurchaseFailed?.Invoke(productID);
        }

        protected void OnPurchaseRestoreFailed()
        {
            // A failed restore changes no purchase; the store's status is told again all the same.
            StatusUpdated?.Invoke();
        }

        protected void OnPurchaseRestoreSucceeded(List<string> productIDs)
        {
            PurchaseRestoreSucceeded?.Invoke(productIDs);
        }

        protected void OnPurchaseRestricted()
        {
            PurchaseRestricted?.Invoke();
        }

        protected void OnPurchaseSucceeded(string productID)
        {
            PurchaseSucceeded?.Invoke(productID);
        }

        #endregion
    }
}
