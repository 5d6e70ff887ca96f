// Stand-in for Unity IAP's products (UnityEngine.Purchasing; Unity IAP is a package not part of this project):
// Product, ProductDefinition, ProductMetadata, ProductType and ProductCollection.
// A product carries a receipt only after a purchase the billing stand-in approved (see UnityPurchasing).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        // As in Unity IAP, definitions are the same product when their ids are.
        public override bool Equals(object obj)
        {
            ProductDefinition other = obj as ProductDefinition;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString, decimal localizedPrice)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products = new List<Product>();

        internal void Add(Product product)
        {
            m_Products.Add(product);
        }

        public Product[] all { get { return m_Products.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(m_Products); } }

        public Product WithID(string id)
        {
            return m_Products.FirstOrDefault(p => p.definition.id == id);
        }

        public Product WithStoreSpecificID(string id)
        {
            return m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }
}
