using System;
using System.Collections.Generic;
using TelraTia.UnityIAP.Configurations;
using TelraTia.UnityIAP.Products;
using TelraTia.UnityIAP.Security;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP
{
    /// <summary>
    /// The store's products: made from the product configurations, matched with the products the store reports,
    /// with the receipts the store holds for them (made by the store service's receipt generator).
    /// </summary>
    public class StoreInventory
    {
        private readonly List<StoreProduct> m_Products = new List<StoreProduct>();
        private readonly HashSet<ProductDefinition> m_ProductDefinitions = new HashSet<ProductDefinition>();

        private IStoreController m_Controller;

        private Action m_LocaleChanged;

        #region Events

        /// <summary>
        /// The store's locale changed. Google Play, the store of this build, does not report one, so it never does here.
        /// </summary>
        public event Action LocaleChanged
        {
            add { m_LocaleChanged += value; }
            remove { m_LocaleChanged -= value; }
        }

        /// <summary>
        /// Purchases were restored by the store itself (as Google Play does when it starts), without a restore request.
        /// </summary>
        public event Action PurchaseRestoreSimulated;

        public event Action StoreProductsUpdated;

        #endregion

        #region Properties

        public Func<Product, IStoreProductReceipt> ReceiptGenerator { get; set; }

        public IList<StoreProduct> Products => m_Products.AsReadOnly();

        /// <summary>
        /// The products the store is asked to sell: each product's store identifier and its variants.
        /// </summary>
        public HashSet<ProductDefinition> ProductDefinitions => m_ProductDefinitions;

        #endregion

        #region Methods

        public void Initialize(IStoreController controller)
        {
            m_Controller = controller;
        }

        /// <summary>
        /// Makes the products of the configurations, keeping the products already made (and their purchases).
        /// </summary>
        public void Populate(IList<StoreProductConfiguration> configurations)
        {
            List<StoreProduct> products = new List<StoreProduct>();

            for (int i = 0; i < configurations.Count; i++)
            {
                StoreProductConfiguration configuration = configurations[i];

                if (configuration != null && !string.IsNullOrEmpty(configuration.ProductID))
                {
                    StoreProduct product = GetStoreProduct(configuration.ProductID);

                    if (product == null)
                    {
                        product = configuration.Type == eProductType.Subscription ? new SubscriptionStoreProduct(configuration) : new StoreProduct(configuration);
                    }
                    else
                    {
                        product.ProductConfiguration = configuration;
                    }

                    products.Add(product);
                }
            }

            foreach (StoreProduct product in m_Products)
            {
                product.ClearChildProducts();
            }

            m_Products.Clear();
            m_Products.AddRange(products);
            m_ProductDefinitions.Clear();

            foreach (StoreProduct product in m_Products)
            {
                foreach (string childID in product.ProductConfiguration.ChildProductIDs)
                {
                    StoreProduct child = GetStoreProduct(childID);
                    if (child != null)
                    {
                        product.AddChildProduct(child);
                    }
                }

                // A free product is given, not sold: the store has nothing to offer for it.
                if (product.Type != eProductType.Free)
                {
                    foreach (string storeSpecificID in GetStoreSpecificIDs(product))
                    {
                        m_ProductDefinitions.Add(new ProductDefinition(storeSpecificID, storeSpecificID, ToProductType(product.Type)));
                    }
                }
            }
        }

        /// <summary>
        /// Matches each product with the store's products, and takes up the receipts the store holds for them.
        /// </summary>
        public void UpdateStoreProducts()
        {
            if (m_Controller != null)
            {
                foreach (StoreProduct product in m_Products)
                {
                    IList<string> variants = product.ProductConfiguration.Variants;

                    product.UnityProduct = GetProduct(product.ActiveStoreSpecificID);
                    product.OriginalUnityProduct = variants.Count > 0 ? GetProduct(variants[0]) : null;

                    foreach (string storeSpecificID in GetStoreSpecificIDs(product))
                    {
                        Product unityProduct = GetProduct(storeSpecificID);
                        if (unityProduct != null && unityProduct.hasReceipt && ReceiptGenerator != null)
                        {
                            product.Receipt = ReceiptGenerator(unityProduct);
                        }
                    }
                }
            }

            StoreProductsUpdated?.Invoke();
        }

        public Product GetProduct(string storeSpecificID)
        {
            return m_Controller != null ? m_Controller.products.WithStoreSpecificID(storeSpecificID) : null;
        }

        public StoreProduct GetStoreProduct(string id)
        {
            return m_Products.Find(product => product.ID == id);
        }

        public StoreProduct GetStoreProduct(Product product)
        {
            StoreProduct storeProduct = null;

            if (product != null)
            {
                storeProduct = m_Products.Find(p => GetStoreSpecificIDs(p).Contains(product.definition.storeSpecificId));
            }

            return storeProduct;
        }

        public void SimulateRestorePurchases()
        {
            PurchaseRestoreSimulated?.Invoke();
        }

        private static List<string> GetStoreSpecificIDs(StoreProduct product)
        {
            List<string> ids = new List<string>();
            ids.Add(product.ActiveStoreSpecificID);
            ids.AddRange(product.ProductConfiguration.Variants);

            return ids;
        }

        private static ProductType ToProductType(eProductType type)
        {
            switch (type)
            {
                case eProductType.Consumable:
                    return ProductType.Consumable;
                case eProductType.Subscription:
                    return ProductType.Subscription;
                default:
                    return ProductType.NonConsumable;
            }
        }

        #endregion
    }
}
