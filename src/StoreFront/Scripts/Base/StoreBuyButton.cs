using TelraTia.AgeGates.Utilities;
using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// The buy button of a store pack: shows the pack's price (and sale) while it can be bought, hides once the pack is owned,
    /// and tells its observers (the pack controller) that the user wants to buy, once the age gate is passed.
    /// </summary>
    public class StoreBuyButton : SubjectObserver
    {
        #region Unity Fields
        [SerializeField]
        protected UIButton m_Button = null;

        [SerializeField]
        protected StorePackController m_PackController = null;

        [SerializeField]
        protected BoundedText m_PriceTagText = null;

        [SerializeField]
        protected BoundedText m_SaleTagText = null;

        [SerializeField]
        protected BoundedText m_OriginalPriceText = null;

        [SerializeField]
        protected BoundedText m_DiscountTagText = null;
        #endregion

        private const string DISCOUNT_FORMAT = "-{0}%";

        // The store view turns it off when the store was opened from the settings (the parents' side).
        private bool m_IsAgeGateEnabled = true;

        public bool IsAgeGateEnabled
        {
            get
            {
                return m_IsAgeGateEnabled;
            }
            set
            {
                m_IsAgeGateEnabled = value;
            }
        }

        #region Unity Methods
        protected virtual void Awake()
        {
            if (m_Button != null)
            {
                m_Button.RegisterObserver(this);
            }

            if (m_PackController != null)
            {
                RegisterObserver(m_PackController);
                m_PackController.PackVisualUpdated += UpdateVisuals;
            }
        }

        protected override void OnDestroy()
        {
            if (m_Button != null)
            {
                m_Button.UnregisterObserver(this);
            }

            if (m_PackController != null)
            {
                m_PackController.PackVisualUpdated -= UpdateVisuals;
            }

            base.OnDestroy();
        }
        #endregion

        public override void OnNotify(ISubject subject, object args)
        {
            base.OnNotify(subject, args);

            if (subject == (ISubject)m_Button)
            {
                OnBuyButtonFired();
            }
        }

        #region Protected Methods
        protected virtual void OnBuyButtonFired()
        {
            if (m_IsAgeGateEnabled)
            {
                AgeGateBuilder builder = new AgeGateBuilder();
                builder.Succeeded += OnAgeGateSucceeded;
                builder.ShowAgeGate();
            }
            else
            {
                NotifyObservers();
            }
        }

        protected virtual bool IsPackPurchasable(string productID)
        {
            return StoreFrontUnityIAPUtility.Instance.IsPurchasable(productID);
        }

        protected void UpdateVisuals(string productID)
        {
            bool isLocked = IsPackPurchasable(productID);

            ToggleButtonVisibility(isLocked);

            if (isLocked)
            {
                StoreFrontUnityIAPUtility storeUtility = StoreFrontUnityIAPUtility.Instance;
                bool showDiscount = storeUtility.IsOnSale(productID) && storeUtility.ShouldDisplayDiscounts(productID);

                UpdateBuyText(storeUtility.GetPriceString(productID),
                    showDiscount ? storeUtility.GetOriginalPriceString(productID) : null,
                    showDiscount ? storeUtility.GetDiscountPercentage(productID) : 0);
            }
        }

        protected virtual void ToggleButtonVisibility(bool isLocked)
        {
            if (m_Button != null)
            {
                m_Button.gameObject.SetActive(isLocked);
            }
        }

        protected virtual void UpdateBuyText(string text, string originalPrice, int discount)
        {
            bool isOnSale = !string.IsNullOrEmpty(originalPrice);

            if (m_PriceTagText != null)
            {
                m_PriceTagText.gameObject.SetActive(!isOnSale);
                m_PriceTagText.UpdateText(text);
            }

            if (m_SaleTagText != null)
            {
                m_SaleTagText.gameObject.SetActive(isOnSale);
                m_SaleTagText.UpdateText(text);
            }

            if (m_OriginalPriceText != null)
            {
                m_OriginalPriceText.gameObject.SetActive(isOnSale);
                m_OriginalPriceText.UpdateText(originalPrice);
            }

            if (m_DiscountTagText != null)
            {
                m_DiscountTagText.gameObject.SetActive(isOnSale && discount > 0);
                m_DiscountTagText.UpdateText(string.Format(DISCOUNT_FORMAT, discount));
            }
        }
        #endregion

        #region Private Methods
        private void OnAgeGateSucceeded()
        {
            NotifyObservers();
        }
        #endregion
    }
}
