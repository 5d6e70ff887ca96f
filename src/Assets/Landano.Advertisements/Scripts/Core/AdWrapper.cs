using System;
using System.Linq;
using UnityEngine;
using TelraTia.Configurations;
using Landano.Advertisements.AdConfig;
using Landano.Advertisements.Configurations;
using Landano.Advertisements.Services;
using Landano.Advertisements.Utilities;
using Debug = Landano.Advertisements.Utilities.Debug;

namespace Landano.Advertisements
{
    /// <summary>
    /// An ad service as the AdvertisementHelper sees it. The wrapper registers itself with the helper under its
    /// module key, reads its configuration, decides whether one of its ads can be shown at a location and hands
    /// the location's ads to its handler, which talks to the ad service's SDK.
    /// </summary>
    public class AdWrapper
    {
        //-------------------------------------------------
        #region Enums

        /// <summary>
        /// Why an interstitial can or cannot be shown by this service
        /// </summary>
        public enum eShowInterstitialResult
        {
            SUCCESS,
            SERVICE_DISABLED,
            PAID_USER,
            FREE_LOOP_NOT_COMPLETED,
            NO_AD_AT_LOCATION,
            TOO_SOON
        }

        #endregion

        //-------------------------------------------------
        #region Members

        protected string m_ModuleKey;
        protected AdWrapperConfiguration m_Configuration;
        protected bool m_IsAdFeaturesIntialized = false;

        private AdRewardInfo m_AdRewardInfo = new AdRewardInfo();
        private AdHandler m_Handler;
        private double m_LastShownTime = 0;

        #endregion

        //-------------------------------------------------
        #region Properties

        public AdWrapperConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        /// <summary>
        /// The reward of the last ad requested from this service
        /// </summary>
        public AdRewardInfo AdRewardInfo
        {
            get { return m_AdRewardInfo; }
        }

        /// <summary>
        /// The name the service is registered under: its module key, upper-case
        /// </summary>
        private string ServiceName
        {
            get { return m_ModuleKey.ToUpper(); }
        }

        #endregion

        //-------------------------------------------------
        #region Public Methods

        /// <summary>
        /// Whether this service serves ads of an SDK that caches them (reward videos)
        /// </summary>
        public virtual bool IsAdsSDK()
        {
            return false;
        }

        public eShowInterstitialResult CanShowInterstitial(string location, string locationPrefix, int attempt)
        {
            if (m_Configuration == null || !m_Configuration.Enabled)
            {
                return eShowInterstitialResult.SERVICE_DISABLED;
            }

            if (AdvertisementHelper.IsPaidUser())
            {
                return eShowInterstitialResult.PAID_USER;
            }

            if (!m_Configuration.ShowAdsBeforeFreeLoop && !AdvertisementHelper.IsFreeLoopCompleted())
            {
                return eShowInterstitialResult.FREE_LOOP_NOT_COMPLETED;
            }

            if (!GetSortedAds(locationPrefix + location).Any())
            {
                return eShowInterstitialResult.NO_AD_AT_LOCATION;
            }

            if (m_Configuration.TimedLocations.Contains(location)
                && !m_Configuration.AlwaysShowLocations.Contains(location)
                && AdUtils.GetSecondsSinceDisplayed(m_LastShownTime) < m_Configuration.InterstitialsTimeInterval)
            {
                return eShowInterstitialResult.TOO_SOON;
            }

            return eShowInterstitialResult.SUCCESS;
        }

        public void ShowInterstitial(string location, string locationPrefix, float reward, int attempt, Action<bool> callback)
        {
            if (CanShowInterstitial(location, locationPrefix, attempt) != eShowInterstitialResult.SUCCESS)
            {
                callback(false);
                return;
            }

            IOrderedEnumerable<AdEntry> sortedAds = GetSortedAds(locationPrefix + location);
            m_AdRewardInfo = new AdRewardInfo(string.Empty, reward, sortedAds.First().Id);

            HandleAd(sortedAds, (bool success) =>
            {
                if (success)
                {
                    m_LastShownTime = AdUtils.GetUnixTimestamp();
                }
                callback(success);
            });
        }

        public void PreLoadRewardVideo(string location, string locationPrefix, int attempt, Action<bool> callback)
        {
            IOrderedEnumerable<AdEntry> rewardAds = GetSortedAds(locationPrefix + location, AdType.Reward);
            if (CanShowInterstitial(location, locationPrefix, attempt) != eShowInterstitialResult.SUCCESS || !rewardAds.Any())
            {
                callback(false);
                return;
            }

            HandlePreLoadRewardVideos(rewardAds, callback);
        }

        #endregion

        //-------------------------------------------------
        #region Protected Methods

        /// <summary>
        /// Registers the service with the AdvertisementHelper and reads its configuration
        /// </summary>
        protected void Initialize()
        {
            AdvertisementHelper.RegisterAdvertisement(this, ServiceName);

            CreateConfiguration();
            m_Configuration.Updated += OnConfigurationUpdated;
            m_Configuration.Load();
        }

        /// <summary>
        /// Subclasses create their configuration before calling the base
        /// </summary>
        protected virtual void CreateConfiguration()
        {
        }

        /// <summary>
        /// Once the configuration is read, an enabled service that caches ads asks the helper for its cache check
        /// </summary>
        protected virtual void OnConfigurationUpdated(DynamicConfiguration configuration)
        {
            if (m_Configuration.Enabled && IsAdsSDK() && AdvertisementHelper.IsAdvertisementEnabled)
            {
                AdvertisementHelper.OnAdFeaturesInitialized(ServiceName, CheckCacheStatus);
            }
        }

        protected virtual void HandleAd(IOrderedEnumerable<AdEntry> sortedAds, Action<bool> callback)
        {
            Debug.Log(DebugLogChannel.Advertisement, m_ModuleKey + " shows " + string.Join(", ", sortedAds.Select(ad => ad.Id)));
        }

        protected virtual void HandlePreLoadRewardVideos(IOrderedEnumerable<AdEntry> sortedAds, Action<bool> callback = null)
        {
            Debug.Log(DebugLogChannel.Advertisement, m_ModuleKey + " caches " + string.Join(", ", sortedAds.Select(ad => ad.Id)));
        }

        /// <summary>
        /// Checks whether the service's reward videos are cached; the callback tells the helper
        /// </summary>
        protected virtual void StartCacheStatusCheck(IOrderedEnumerable<AdEntry> adEntry, Action<bool> callback)
        {
            Debug.Log(DebugLogChannel.Advertisement, m_ModuleKey + " checks its cache");
        }

        /// <summary>
        /// The one handler of this service, made on first use and kept across scenes
        /// </summary>
        protected T GetHandlerInstance<T>() where T : AdHandler
        {
            if (m_Handler == null)
            {
                GameObject handlerObject = new GameObject(typeof(T).Name);
                UnityEngine.Object.DontDestroyOnLoad(handlerObject);
                m_Handler = handlerObject.AddComponent<T>();
            }

            return (T)m_Handler;
        }

        #endregion

        //-------------------------------------------------
        #region Private Methods

        private void CheckCacheStatus()
        {
            StartCacheStatusCheck(GetSortedAds(null, AdType.Reward), AdvertisementHelper.UpdateCacheStatus);
        }

        /// <summary>
        /// The service's ads at the location (all of them without one), of the type if one is given, in the
        /// configuration's order
        /// </summary>
        private IOrderedEnumerable<AdEntry> GetSortedAds(string location, AdType? adType = null)
        {
            AdEntry[] ads = m_Configuration.Locations;

            return ads.Where(ad => (location == null || ad.Location.Contains(location))
                                   && (adType == null || ad.Type == adType.Value.ToString()))
                      .OrderBy(ad => Array.IndexOf(ads, ad));
        }

        #endregion
    }
}
