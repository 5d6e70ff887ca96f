using TelraTia.JsonUtilities;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP.Security
{
    /// <summary>
    /// A Google Play receipt, as Unity IAP gives it:
    /// <code>{ "Store": "GooglePlay", "TransactionID": "…", "Payload": "{ \"json\": \"{ …purchase… }\", \"signature\": \"…\" }" }</code>
    /// It is valid when it comes from Google Play, has a transaction, and its purchase data is a purchase of its product.
    /// </summary>
    public class GooglePlayStoreProductReceipt : IStoreProductReceipt
    {
        private const string STORE_NAME = "GooglePlay";
        private const int PURCHASED_STATE = 0;

        private readonly bool m_IsValid;

        public GooglePlayStoreProductReceipt(Product product)
        {
            m_IsValid = product != null && product.hasReceipt && IsPurchaseOf(product.receipt, product.definition.storeSpecificId);
        }

        public bool IsValid => m_IsValid;

        private static bool IsPurchaseOf(string receipt, string storeSpecificID)
        {
            JSONFile receiptJson = new JSONFile(receipt);
            if (receiptJson.Values == null ||
                receiptJson.Values.GetValue<string>("Store", null) != STORE_NAME ||
                string.IsNullOrEmpty(receiptJson.Values.GetValue<string>("TransactionID", null)))
            {
                return false;
            }

            JSONFile payload = new JSONFile(receiptJson.Values.GetValue<string>("Payload", "{}"));
            JSONFile purchase = new JSONFile(payload.Values.GetValue<string>("json", "{}"));

            return purchase.Values.GetValue<string>("productId", null) == storeSpecificID &&
                purchase.Values.GetValue<int>("purchaseState", -1) == PURCHASED_STATE;
        }
    }
}
