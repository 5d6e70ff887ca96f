using System.Collections.Generic;
using TelraTia.UnityIAP.Configurations;
using TelraTia.UnityIAP.Security;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP.Products
{
    /// <summary>
    /// A product of the store, as configured, with its price and ownership as the store reports them.
    /// A product is owned once a purchase of it went through, or while the store holds a valid receipt for it,
    /// or when a product it is a child of (a bundle) is owned.
    /// </summary>
    public class StoreProduct
    {
        private StoreProductConfiguration m_Configuration;

        private readonly HashSet<StoreProduct> m_ChildProducts = new HashSet<StoreProduct>();
        private readonly HashSet<StoreProduct> m_ParentProducts = new HashSet<StoreProduct>();

        private IStoreProductReceipt m_Receipt;
        private int m_PurchaseCount;

        public StoreProduct(StoreProductConfiguration configuration)
        {
            m_Configuration = configuration;
        }

        #region Properties

        public string ID => m_Configuration.ProductID;

        /// <summary>
        /// The store's identifier of the product as sold now.
        /// </summary>
        public string ActiveStoreSpecificID => m_Configuration.StoreSpecificID;

        public eProductType Type => m_Configuration.Type;

        public HashSet<StoreProduct> ChildProducts => m_ChildProducts;

        public int PurchaseCount
        {
            get { return m_PurchaseCount; }
            set { m_PurchaseCount = value; }
        }

        public IStoreProductReceipt Receipt
        {
            get { return m_Receipt; }
            set { m_Receipt = value; }
        }

        public bool IsPurchased
        {
            get
            {
                bool isPurchased = m_PurchaseCount > 0 || (m_Receipt != null && m_Receipt.IsValid);

                foreach (StoreProduct parent in m_ParentProducts)
                {
                    isPurchased |= parent.IsPurchased;
                }

                return isPurchased;
            }
        }

        /// <summary>
        /// Whether the store offers the product and it can still be bought.
        /// </summary>
        public bool IsPurchasable
        {
            get
            {
                bool isOffered = UnityProduct != null && UnityProduct.availableToPurchase;

                return isOffered && (Type == eProductType.Consumable || !IsPurchased);
            }
        }

        public decimal Price => UnityProduct != null ? UnityProduct.metadata.localizedPrice : 0m;

        public string PriceString => UnityProduct != null ? UnityProduct.metadata.localizedPriceString : null;

        /// <summary>
        /// The price before a sale: the price of the store identifier this one replaced, if the store has it.
        /// </summary>
        public string OriginalPriceString => OriginalUnityProduct != null ? OriginalUnityProduct.metadata.localizedPriceString : PriceString;

        public decimal DiscountPercentage
        {
            get
            {
                decimal discount = 0m;

                if (OriginalUnityProduct != null && OriginalUnityProduct.metadata.localizedPrice > 0m)
                {
                    discount = (1m - Price / OriginalUnityProduct.metadata.localizedPrice) * 100m;
                }

                return discount;
            }
        }

        public bool IsOnSale => DiscountPercentage > 0m;

        public bool ShouldDisplayDiscounts => IsOnSale;

        internal StoreProductConfiguration ProductConfiguration
        {
            get { return m_Configuration; }
            set { m_Configuration = value; }
        }

        /// <summary>
        /// The store's product for the active identifier.
        /// </summary>
        internal Product UnityProduct { get; set; }

        /// <summary>
        /// The store's product for the identifier the active one replaced.
        /// </summary>
        internal Product OriginalUnityProduct { get; set; }

        #endregion

        #region Methods

        internal void AddChildProduct(StoreProduct child)
        {
            m_ChildProducts.Add(child);
            child.m_ParentProducts.Add(this);
        }

        internal void ClearChildProducts()
        {
            foreach (StoreProduct child in m_ChildProducts)
            {
                child.m_ParentProducts.Remove(this);
            }

            m_ChildProducts.Clear();
        }

        #endregion
    }
}
