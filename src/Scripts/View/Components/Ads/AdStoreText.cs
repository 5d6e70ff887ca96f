using UnityEngine;

namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// Monobehavior that keeps track of a 
    /// LocalizedText component and any overrides
    /// regarding its localized key.  This is 
    /// to be attached on top of an object with a LocalizedText
    /// component.  Acts as an intermediary
    /// </summary>
    public class AdStoreText : MonoBehaviour
    {
        /// <summary>
        /// LocalizedText component to translate
        /// </summary>
        public LocalizedText m_LocalizedText = null;
        /// <summary>
        /// Whether or not this component handles new LocalizedKeys
        /// </summary>
        public bool m_ManageLocalizationKey = false;

        private const string ADVERTISEMENT_REMOVES_ADS = "ADVERTISEMENT_REMOVES_ADS";
        private const string ADVERTISEMENT_TOGGLE_REMOVES_ADS = "ADVERTISEMENT_TOGGLE_REMOVES_ADS";

        /// <summary>
        /// Awake function to initialize the key if the
        /// variable is being set to true
        /// </summary>
        private void Awake()
        {
            // Does nothing unless m_ManageLocalizationKey is set.
            bool manageKey = m_ManageLocalizationKey;
            if ( manageKey )
            {
                 if( m_LocalizedText == null )
                {
                    // Falls back to a LocalizedText on the same GameObject when none is assigned.
                    m_LocalizedText = GetComponent<LocalizedText>();
                }

                if ( m_LocalizedText != null )
                {
                    // Key priority: a non-empty configured override first, then the toggle text
                    // when ads can be toggled, otherwise the plain removes-ads text.
                    bool overrideKey = string.IsNullOrEmpty( AdvertisementHelper.Configuration.RemoveAdsBannerOverrideKey ) == false;

                    if( overrideKey )
                    {
                        m_LocalizedText.m_LocalizedKey = AdvertisementHelper.Configuration.RemoveAdsBannerOverrideKey;
                    }
                    else if (AdvertisementHelper.CanToggleAdvertisement())
                    {
                        m_LocalizedText.m_LocalizedKey = ADVERTISEMENT_TOGGLE_REMOVES_ADS;
                    }
                    else
                    {
                        m_LocalizedText.m_LocalizedKey = ADVERTISEMENT_REMOVES_ADS;
                    }
                    
                    // Refresh so the newly chosen key is displayed immediately.
                    m_LocalizedText.RefreshText();
                }
            }
        }


    }
}
