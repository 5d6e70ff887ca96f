using System;
using System.Collections.Generic;
using TelraTia.UnityIAP.Products;

namespace TelraTia.UnityIAP.Services
{
    /// <summary>
    /// A service selling the store's products through one store (Google Play, the App Store…).
    /// </summary>
    public interface IStoreService : IDisposable
    {
        event Action<StoreProduct, ePurchaseFailureReason> PurchaseFailed;
        event Action<StoreProduct> PurchaseSucceeded;
        event Action PurchaseRestoreFailed;
        event Action PurchaseRestoreSucceeded;
        event Action ProductRetrievalSucceeded;
        event Action ProductsUpdated;

        IList<StoreProduct> Products { get; }

        StoreProduct GetStoreProduct(string id);

        void Initialize();

        void Purchase(StoreProduct product);

        void RestorePurchases();
    }
}
