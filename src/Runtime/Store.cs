using System;
using System.Collections.Generic;
using TelraTia.UnityIAP.Configurations;
using TelraTia.UnityIAP.Products;
using TelraTia.UnityIAP.Services;

namespace TelraTia.UnityIAP
{
    /// <summary>
    /// The game's store: it sells the products through the store service of the device's store, made when the
    /// store is first needed, and tells its listeners what became of purchases, restores and products.
    /// </summary>
    public class Store : SingletonComponent<Store>
    {
        private IStoreService m_StoreService;

        #region Events

        public event Action<StoreProduct> PurchaseSucceeded;
        public event Action<StoreProduct, ePurchaseFailureReason> PurchaseFailed;
        public event Action PurchaseRestoreSucceeded;
        public event Action PurchaseRestoreFailed;
        public event Action ProductsUpdated;
        public event Action ProductRetrievalSuccess;

        #endregion

        #region Properties

        public IList<StoreProduct> Products => m_StoreService.Products;

        #endregion

        #region Unity Interface

        protected override void Initialize()
        {
            base.Initialize();

            // The game is built for Android phones, whose store is Google Play.
            m_StoreService = new GooglePlayStoreService(new IAPConfiguration());

            m_StoreService.PurchaseSucceeded += OnPurchaseSucceeded;
            m_StoreService.PurchaseFailed += OnPurchaseFailed;
            m_StoreService.PurchaseRestoreSucceeded += OnPurchaseRestoreSucceeded;
            m_StoreService.PurchaseRestoreFailed += OnPurchaseRestoreFailed;
            m_StoreService.ProductsUpdated += OnProductsUpdated;
            m_StoreService.ProductRetrievalSucceeded += OnProductRetrievalSucceeded;

            m_StoreService.Initialize();
        }

        public override void Clear()
        {
            base.Clear();

            if (m_StoreService != null)
            {
                m_StoreService.PurchaseSucceeded -= OnPurchaseSucceeded;
                m_StoreService.PurchaseFailed -= OnPurchaseFailed;
                m_StoreService.PurchaseRestoreSucceeded -= OnPurchaseRestoreSucceeded;
                m_StoreService.PurchaseRestoreFailed -= OnPurchaseRestoreFailed;
                m_StoreService.ProductsUpdated -= OnProductsUpdated;
                m_StoreService.ProductRetrievalSucceeded -= OnProductRetrievalSucceeded;

                m_StoreService.Dispose();
                m_StoreService = null;
            }
        }

        #endregion

        #region Methods

        public StoreProduct GetProduct(string productID)
        {
            return m_StoreService.GetStoreProduct(productID);
        }

        public void Purchase(StoreProduct product)
        {
            m_StoreService.Purchase(product);
        }

        public void RestorePurchases()
        {
            m_StoreService.RestorePurchases();
        }

        private void OnPurchaseSucceeded(StoreProduct product)
        {
            PurchaseSucceeded?.Invoke(product);
        }

        private void OnPurchaseFailed(StoreProduct product, ePurchaseFailureReason reason)
        {
            PurchaseFailed?.Invoke(product, reason);
        }

        private void OnPurchaseRestoreSucceeded()
        {
            PurchaseRestoreSucceeded?.Invoke();
        }

        private void OnPurchaseRestoreFailed()
        {
            PurchaseRestoreFailed?.Invoke();
        }

        private void OnProductsUpdated()
        {
            ProductsUpdated?.Invoke();
        }

        private void OnProductRetrievalSucceeded()
        {
            ProductRetrievalSuccess?.Invoke();
        }

        #endregion
    }
}
