/*
 * Binds one store pack GameObject to the in-app purchase layer and relays purchase and restore
 * outcomes to its observers as eSubjectNotifications. The pack name comes from m_PackName or, when
 * that is empty, from the GameObject name. That name decides whether the object stays active,
 * which product a buy-button click purchases, and which success events apply. Subscriptions to
 * StoreFrontUnityIAPUtility and internet reachability exist only between OnEnable and OnDisable.
 * Store, network, focus and resume events all lead to UpdatePackVisual, which hands the pack name
 * to PackVisualUpdated.
 */
using TelraTia.Extensions;
using TelraTia.Telemetry;
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.StoreFront
{
    public class StorePackController : SubjectObserver
    {
        public enum eSubjectNotifications
        {
            PURCHASE_INITIATED,
            PURCHASE_COMPLETED,
            PURCHASE_FAILED,
            PURCHASE_CANCELLED,
            PURCHASE_RESTRICTED,

            RESTORE_INITIATED,
            RESTORE_COMPLETED,
            RESTORE_FAILED,
            RESTORE_CANCELLED
        }

        private const string DEBUG_TAG = "StoreFront";

        protected bool m_StoreItemSelected = false;
        protected bool m_StorePackDisabled = false;

        [SerializeField]
        private string m_PackName = null;

        /// <summary>
        /// Held as a single delegate field. Plain assignment through PackVisualUpdated replaces any
        /// earlier listener, while += combines with it.
        /// </summary>
        private System.Action<string> m_PackVisualUpdated = null;

        public System.Action<string> PackVisualUpdated
        {
            get
            {
                return m_PackVisualUpdated;
            }
            set
            {
                m_PackVisualUpdated = value;
            }
        }

        /// <summary>
        /// Same value as PackName: the pack name is what gets sent to the store as the product ID.
        /// </summary>
        public string ProductID
        {
            get
            {
                return GetPackName();
            }
        }

        public string PackName
        {
            get
            {
                return GetPackName();
            }
            // Changing the name re-runs UpdateActiveState, so assigning the name of a disabled
            // pack deactivates this GameObject immediately.
            set
            {
                m_PackName = value;
                UpdateActiveState();
            }
        }

        public bool StoreItemSelected
        {
            get
            {
                return m_StoreItemSelected;
            }
            set
            {
                m_StoreItemSelected = value;
            }
        }

        public bool StorePackDisabled
        {
            get
            {
                return m_StorePackDisabled;
            }
        }

        protected virtual void Awake()
        {
            // Resets the disabled flag before checking the pack definition, so a pack that is not
            // found stays enabled and its GameObject stays active.
            m_StorePackDisabled = false;
            UpdateActiveState();
        }

        /// <summary>
        /// Refreshes the visual when the app gains focus and, below, when it is unpaused; losing
        /// focus or pausing does nothing.
        /// </summary>
        protected virtual void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                UpdatePackVisual();
            }
        }

        protected virtual void OnApplicationPause(bool isPaused)
        {
            if (!isPaused)
            {
                UpdatePackVisual();
            }
        }

        private void OnDisable()
        {
            UnregisterDelegates();
        }

        /// <summary>
        /// Subscriptions follow the enabled state, so a disabled or deactivated pack ignores store
        /// and network events until it is enabled again.
        /// </summary>
        private void OnEnable()
        {
            RegisterDelegates();
        }

        protected override void Start()
        {
            base.Start();

            // Caches the resolved name, including the GameObject-name fallback.
            // OnPurchaseSucceeded and UpdatePackVisual then use it, and later GetPackName calls
            // stop warning.
            m_PackName = GetPackName();

            UpdatePackVisual();
        }

        public override void OnNotify(ISubject subject, object args)
        {
            base.OnNotify(subject, args);

            // STORE FRONT BUY BUTTON
            if (subject is StoreBuyButton)
            {
                OnBuyButtonClicked(ProductID);
            }
        }

        public void Purchase()
        {
            Purchase(ProductID);
        }

        protected virtual void OnBuyButtonClicked(string productID)
        {
            Purchase(productID);
        }

        protected virtual void OnRestorePurchasesInitiated()
        {
            NotifyObservers(eSubjectNotifications.RESTORE_INITIATED);
        }

        protected virtual void OnRestorePurchasesSucceeded(List<string> restoredProducts)
        {
            // restoredProducts is not read: every pack reports completion and refreshes its
            // visual.
            NotifyObservers(eSubjectNotifications.RESTORE_COMPLETED);
            UpdatePackVisual();
        }

        protected virtual void OnRestorePurchasesFailed()
        {
            NotifyObservers(eSubjectNotifications.RESTORE_FAILED);
        }

        protected virtual void OnRestorePurchasesCancelled()
        {
            NotifyObservers(eSubjectNotifications.RESTORE_CANCELLED);
        }

        protected virtual void OnPurchasesInitiated(string productID)
        {
            NotifyObservers(eSubjectNotifications.PURCHASE_INITIATED);
        }

        protected virtual void OnPurchasesSucceeded(string productID)
        {
            NotifyObservers(eSubjectNotifications.PURCHASE_COMPLETED);
            UpdatePackVisual();
        }

        protected virtual void OnPurchasesFailed(string productID)
        {
            NotifyObservers(eSubjectNotifications.PURCHASE_FAILED);
        }

        protected virtual void OnPurchasesCancelled(string productID)
        {
            NotifyObservers(eSubjectNotifications.PURCHASE_CANCELLED);
        }

        protected virtual void OnProductStoreCountryUpdated(string storeCountry)
        {
            UpdatePackVisual();
        }

        protected virtual void OnInternetStatusChanged(bool isReachable)
        {
            UpdatePackVisual();
        }

        protected virtual void UpdatePackVisual()
        {
            if (m_PackVisualUpdated != null)
            {
                m_PackVisualUpdated(m_PackName);
            }
        }

        #region Accessors
        /// <summary>
        /// Falls back to the GameObject name when m_PackName is null or empty, and logs a warning
        /// each time this happens. For example, an empty field on a GameObject called "GoldPack"
        /// yields "GoldPack". If both are empty, the result is empty too.
        /// </summary>
        private string GetPackName()
        {
            string packName = m_PackName;

            if (string.IsNullOrEmpty(packName))
            {
                packName = gameObject.name;

                if (!string.IsNullOrEmpty(packName))
                {
                    Debudge.LogWarningFormat(DEBUG_TAG, "m_PackName is undefined. Defaulting to \"{0}\" (GameObject name).", packName);
                }
            }

            return packName;
        }
        #endregion

        #region Helper Methods
        private void Purchase(string productID)
        {
            StoreFrontUnityIAPUtility.Instance.Purchase(productID);
        }

        private void RegisterDelegates()
        {
            // Failure and cancellation handlers are attached directly, so they react to every
            // product's events. PurchaseSucceeded instead goes through OnPurchaseSucceeded, which
            // filters by pack name.
            StoreFrontUnityIAPUtility.Instance.CountryCodeChanged += OnProductStoreCountryUpdated;
            StoreFrontUnityIAPUtility.Instance.PurchaseCancelled += OnPurchasesCancelled;
            StoreFrontUnityIAPUtility.Instance.PurchaseFailed += OnPurchasesFailed;
            StoreFrontUnityIAPUtility.Instance.PurchaseRestoreSucceeded += OnRestorePurchasesSucceeded;
            StoreFrontUnityIAPUtility.Instance.PurchaseRestricted += OnPurchaseRestricted;
            StoreFrontUnityIAPUtility.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            StoreFrontUnityIAPUtility.Instance.StatusUpdated += OnStoreStatusUpdated;
            StoreFrontUnityIAPUtility.Instance.ProductRetrievalSuccess += OnProductRetrievalSuccess;

            LandanoInternetReachability.Instance.RegisterCallback(OnInternetStatusChanged);
        }

        private void UnregisterDelegates()
        {
            // Each group is guarded by IsInstanceNull, so disabling does not go through Instance
            // when that check reports no instance.
            if (!StoreFrontUnityIAPUtility.IsInstanceNull)
            {
                StoreFrontUnityIAPUtility.Instance.CountryCodeChanged -= OnProductStoreCountryUpdated;
                StoreFrontUnityIAPUtility.Instance.PurchaseCancelled -= OnPurchasesCancelled;
                StoreFrontUnityIAPUtility.Instance.PurchaseFailed -= OnPurchasesFailed;
                StoreFrontUnityIAPUtility.Instance.PurchaseRestoreSucceeded -= OnRestorePurchasesSucceeded;
                StoreFrontUnityIAPUtility.Instance.PurchaseRestricted -= OnPurchaseRestricted;
                StoreFrontUnityIAPUtility.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
                StoreFrontUnityIAPUtility.Instance.StatusUpdated -= OnStoreStatusUpdated;
                StoreFrontUnityIAPUtility.Instance.ProductRetrievalSuccess -= OnProductRetrievalSuccess;
            }

            if (!LandanoInternetReachability.IsInstanceNull)
            {
                LandanoInternetReachability.Instance.UnRegisterCallback(OnInternetStatusChanged);
            }
        }

        private void OnPurchaseRestricted()
        {
            NotifyObservers(eSubjectNotifications.PURCHASE_RESTRICTED);
        }

        private void OnPurchaseSucceeded(string productID)
        {
            // Only a success for this pack's own name raises PURCHASE_COMPLETED and refreshes the
            // visual; successes for other products are ignored.
            if (productID == m_PackName)
            {
                OnPurchasesSucceeded(productID);
            }
        }

        private void OnStoreStatusUpdated()
        {
            UpdatePackVisual();
        }

        private void OnProductRetrievalSuccess()
        {
            UpdatePackVisual();
        }
        #endregion

        /// <summary>
        /// Looks up the pack definition by name. When it is found, its IsDisabled flag sets
        /// m_StorePackDisabled, and the GameObject is shown only if the pack is not disabled. An
        /// unknown pack leaves both the flag and the active state untouched.
        /// </summary>
        private void UpdateActiveState()
        {
            TelraTia.PackDefinitionModule.Pack pack = TelraTia.PackDefinitionModule.PackDefinition.Instance.GetPack(PackName);
            if (pack != null)
            {
                m_StorePackDisabled = pack.IsDisabled;
                gameObject.SetActive(!m_StorePackDisabled);
            }
        }
    }
}
