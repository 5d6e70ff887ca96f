using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.UnityIAP.Products;

namespace TelraTia.UnityIAP.Configurations
{
    /// <summary>
    /// One product as the InAppPurchasing configuration declares it:
    /// <code>{ "ProductID": "…", "StoreSpecificID": "…", "Type": "NonConsumable", "ChildProducts": [ "…" ] }</code>
    /// The store identifier defaults to the product's ID, the type to NonConsumable. Variants are the store identifiers
    /// the product was sold under before: their purchases count for it, and the first one holds its price before a sale.
    /// </summary>
    [Serializable]
    public class StoreProductConfiguration
    {
        private string m_ProductID;
        private string m_StoreSpecificID;
        private eProductType m_Type;
        private List<string> m_ChildProductIDs = new List<string>();
        private List<string> m_Variants = new List<string>();

        public StoreProductConfiguration(Hashtable json)
        {
            m_ProductID = json.GetValue<string>(Keys.PRODUCT_ID, null);
            m_StoreSpecificID = json.GetValue<string>(Keys.STORE_SPECIFIC_ID, m_ProductID);
            m_Type = json.GetValue<eProductType>(Keys.TYPE, eProductType.NonConsumable);

            ArrayList childProducts = json.GetValue<ArrayList>(Keys.CHILD_PRODUCTS, null);
            if (childProducts != null)
            {
                m_ChildProductIDs.AddRange(childProducts.ToList<string>());
            }
        }

        #region Properties

        public string ProductID => m_ProductID;

        public string StoreSpecificID => m_StoreSpecificID;

        public eProductType Type => m_Type;

        public IList<string> ChildProductIDs => m_ChildProductIDs.AsReadOnly();

        public IList<string> Variants => m_Variants.AsReadOnly();

        public bool ShouldUseSegmentationGroup { get; set; }

        #endregion

        #region Methods

        public void AddVariants(IEnumerable<string> variantIDs)
        {
            foreach (string variantID in variantIDs)
            {
                if (!string.IsNullOrEmpty(variantID) && variantID != m_StoreSpecificID && !m_Variants.Contains(variantID))
                {
                    m_Variants.Add(variantID);
                }
            }
        }

        #endregion

        #region Nested Types

        private static class Keys
        {
            public const string PRODUCT_ID = "ProductID";
            public const string STORE_SPECIFIC_ID = "StoreSpecificID";
            public const string TYPE = "Type";
            public const string CHILD_PRODUCTS = "ChildProducts";
        }

        #endregion
    }
}
