using TelraTia.UnityIAP.Configurations;
using TelraTia.UnityIAP.Security;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP.Services
{
    /// <summary>
    /// The store service of Google Play, the store of the Android phones the game is built for.
    /// </summary>
    internal class GooglePlayStoreService : StoreService<IGooglePlayConfiguration, GooglePlayStoreServiceConfiguration>
    {
        private const string STORE_ID = "GooglePlay";
        private const string SUBSCRIPTIONS_URL = "https://play.google.com/store/account/subscriptions";

        public GooglePlayStoreService(IAPConfiguration configuration) : base(configuration)
        {
        }

        #region Properties

        protected override AppStore StoreType => AppStore.GooglePlay;

        /// <summary>
        /// The store's name, as its receipts carry it.
        /// </summary>
        protected override string StoreID => STORE_ID;

        #endregion

        #region Methods

        public override void OpenSubscriptionManagement()
        {
            Application.OpenURL(SUBSCRIPTIONS_URL);
        }

        /// <summary>
        /// Google Play gives back a player's purchases by itself when the store starts (they come with the products'
        /// receipts), so a restore has nothing more to fetch: once the pending purchases are confirmed, it is done.
        /// </summary>
        public override void RestorePurchases()
        {
            base.RestorePurchases();

            if (m_Inventory != null)
            {
                m_Inventory.SimulateRestorePurchases();
            }
        }

        protected override IStoreProductReceipt CreateReceipt(Product product)
        {
            return new GooglePlayStoreProductReceipt(product);
        }

        #endregion
    }
}
