// Stand-in for Unity IAP's entry point, UnityEngine.Purchasing.UnityPurchasing, and the store behind it (Unity IAP is
// a package not part of this project). The billing stand-in answers UNPAID: initialisation reports the configured
// products, available at Unity's fake-store price and none with a receipt; a purchase fails as purchasing unavailable.
// Only a test's own call, ApproveNextPurchaseForTests, makes the next purchase succeed with a receipt; an engine
// reset withdraws an approval not yet used.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        static bool s_ApproveNextPurchase;

        static UnityPurchasing()
        {
            EngineHost.Resetting += () => s_ApproveNextPurchase = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            BillingStore store = new BillingStore(listener);
            foreach (ProductDefinition definition in builder.products)
            {
                store.AddProduct(definition);
            }

            if (store.products.all.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(store, store);
        }

        // For tests only: the next purchase is paid for.
        public static void ApproveNextPurchaseForTests()
        {
            s_ApproveNextPurchase = true;
        }

        internal static bool TakeApproval()
        {
            bool approved = s_ApproveNextPurchase;
            s_ApproveNextPurchase = false;
            return approved;
        }
    }

    class BillingStore : IStoreController, IExtensionProvider
    {
        // Unity's fake store prices every product at one cent.
        const string PRICE_STRING = "$0.01";
        const decimal PRICE = 0.01m;

        readonly IStoreListener m_Listener;
        readonly ProductCollection m_Products = new ProductCollection();

        internal BillingStore(IStoreListener listener)
        {
            m_Listener = listener;
        }

        public ProductCollection products { get { return m_Products; } }

        internal void AddProduct(ProductDefinition definition)
        {
            if (m_Products.WithID(definition.id) == null)
            {
                m_Products.Add(new Product(definition, new ProductMetadata(PRICE_STRING, PRICE)));
            }
        }

        public void InitiatePurchase(Product product, string payload)
        {
            if (!UnityPurchasing.TakeApproval())
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }

            product.receipt = CreateReceipt(product);
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        // The stand-in delivers each purchase once: a pending one has nothing more to confirm.
        public void ConfirmPendingPurchase(Product product)
        {
        }

        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            foreach (ProductDefinition definition in additionalProducts)
            {
                AddProduct(definition);
            }
            successCallback();
        }

        // A receipt in Unity IAP's form for Google Play: the store, the transaction and the purchase data.
        static string CreateReceipt(Product product)
        {
            string transactionID = "GPA." + Guid.NewGuid().ToString("N");
            var purchase = new Dictionary<string, object>
            {
                { "orderId", transactionID },
                { "productId", product.definition.storeSpecificId },
                { "purchaseState", 0 },
            };
            var payload = new Dictionary<string, object>
            {
                { "json", Newtonsoft.Json.JsonConvert.SerializeObject(purchase) },
                { "signature", string.Empty },
            };
            var receipt = new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", transactionID },
                { "Payload", Newtonsoft.Json.JsonConvert.SerializeObject(payload) },
            };
            return Newtonsoft.Json.JsonConvert.SerializeObject(receipt);
        }
    }
}
