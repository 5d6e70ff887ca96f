/*
 * Manages a set of registered ad services for interstitial display, reward-ad preloading and a
 * startup cache-status check. Configured services are sorted by their configured value into one
 * shared queue, which works as a fallback chain: each failure result dequeues and tries the next
 * service until one succeeds or the queue runs out. m_CurrentProcessingAdService is shared by the
 * show, preload and cache-check flows and doubles as the busy marker; ShowInterstitialFinished and
 * FinishedCaching clear it. The configuration is created lazily on first access, and that access
 * also wires the reachability and update handlers. Per-location attempt counters and cache status
 * persist through SaveManager and are wiped when the client country changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.AgeGates;
using TelraTia.Configurations;
using TelraTia.DataServerClientModule;
using Landano.Advertisements.Configurations;
using Landano.Advertisements.Services;
using Landano.Advertisements.Utilities;

using TelraTia.Telemetry;
namespace Landano.Advertisements
{
    #region AdvertisementHelper

    public static class AdvertisementHelper
    {
        //-------------------------------------------------
        #region Constants

        public const string PROMO_TOGGLE_KEY = "AdvertisementPromoKey";

        private const string MODULE_KEY         = "AdvertisementHelper";
        /// <summary>
        /// Prefix for telemetry event names; ShowTelemetryInterstitial refuses it as an event name.
        /// </summary>
        private const string AD_IMPRESSION      = "ADIMPRESSION";
        /// <summary>
        /// Prefix for prompt telemetry; BuildTelemetry pulls the service name for it from the
        /// preload history queue.
        /// </summary>
        private const string AD_PROMPT          = "ADPROMPT";

        private const string CACHE_STATUS_TIMESTAMP_KEY = "LAST_CACHE_STATUS_TIMESTAMP";
        private const string CACHE_STATUS_KEY           = "LAST_CACHE_STATUS";

        private const string MIXED_AUDIENCE_AGE_FLOW    = "GO_TO_MIXED_AUDIENCE_AGE_GATE";
        private const string AGE_GATE_FLOW              = "GO_TO_AGE_GATE";
        private const string STORE_COUNTRY_CODE         = "STORE_COUNTRY_CODE";
        private const string UNKNOWN_CODE               = "UNKNOWN";
        /// <summary>
        /// Used both as the pseudo-location whose attempt counter drives the warning cadence and as
        /// its SaveManager key.
        /// </summary>
        private const string WARNING_FREQUENCY          = "AdvertisementWarningFrequency";
        private const string LAST_COUNTRY_INITIALIZED   = "_LastCountryInitialized";
        /// <summary>
        /// The preload history queue is trimmed only when its count is above this value, so it can
        /// hold one more entry than this.
        /// </summary>
        private const int    PRELOAD_SERVICE_NAME_MAX   = 10;

        #endregion

        #region Events

        /// <summary>
        /// Each add first removes the same delegate, so subscribing a handler twice still invokes
        /// it only once per raise. The events below follow the same pattern.
        /// </summary>
        public static event System.Action OnAdSuccess
        {
            add
            {
                m_OnAdSuccess -= value;
                m_OnAdSuccess += value;
            }
            remove
            {
                m_OnAdSuccess -= value;
            }
        }

        public static event System.Action OnAdFailure
        {
            add
            {
                m_OnAdFailure -= value;
                m_OnAdFailure += value;
            }
            remove
            {
                m_OnAdFailure -= value;
            }
        }

        public static event System.Action OnAdResult
        {
            add
            {
                m_OnAdResult -= value;
                m_OnAdResult += value;
            }
            remove
            {
                m_OnAdResult -= value;
            }
        }

        public static event System.Action<AdRewardInfo.eRewardResult, AdRewardInfo> OnAdRewardResult
        {
            add
            {
                m_OnAdRewardResult -= value;
                m_OnAdRewardResult += value;
            }
            remove
            {
                m_OnAdRewardResult -= value;
            }
        }

        /// <summary>
        /// Receives the preload outcome and the location being cached, before the fallback chain
        /// moves on to the next service.
        /// </summary>
        public static event System.Action<bool, string> OnPreloadResult
        {
            add
            {
                m_OnPreloadResult -= value;
                m_OnPreloadResult += value;
            }
            remove
            {
                m_OnPreloadResult -= value;
            }
        }
        
        #endregion

        #region Filter Action Keys

        /// <summary>
        /// Keys into Configuration.FilterActions, read by
        /// IsAdvertisementMixedAudienceGateEnabledByCountry.
        /// </summary>
        private static class FilterActionKeys
        {
            public const string DISABLED_COUNTRIES_ACTION = "DisabledMixedAudienceAgeGate";
            public const string ENABLED_COUNTRIES_ACTION = "EnabledMixedAudienceAgeGate";
        }

        #endregion

        #region Filter Action Values

        private static class FilterActionValues
        {
            public const string COUNTRIES = "Countries";
        }

        #endregion

        //-------------------------------------------------
        #region Properties

        public static AdvertisementHelperConfiguration Configuration
        {
            get
            {
                // The first access does the setup: it registers the reachability callback,
                // subscribes to updates, loads the configuration and creates the status services.
                // Any static member that reads Configuration can trigger this.
                if (m_Configuration == null)
                {
                     //Setup the callback to respond to reachability change
                    LandanoInternetReachability.Instance.RegisterCallback(OnInternetStatusChanged);

                    m_Configuration = DynamicConfiguration.Create<AdvertisementHelperConfiguration>();
                    // Subscribing before Load means any update raised from the load itself also
                    // reaches OnConfigurationUpdated.
                    m_Configuration.Updated += OnConfigurationUpdated;
                    m_Configuration.Load();
                    AdvertisementStatusHandler.CreateAdvertisementServices();
                }

                return m_Configuration;
            }
        }

        public static bool IsAdvertisementEnabled
        {
            // Reading this property triggers the lazy configuration setup if it has not run yet.
            get { return Configuration.Enabled; }
        }

        public static bool IsAttemptingToShowAd
        {
            get { return m_IsAttemptingToShowAd; }
        }

        public static string LocationBeingShown
        {
            get { return m_LocationBeingShown; }
        }

        public static string LocationPrefix
        {
            get { return m_LocationPrefix; }
        }

        public static AdService CurrentProcessingAdService
        {
            get { return m_CurrentProcessingAdService; }
        }

        /// <summary>
        /// Replaceable hooks. IsPaidUser is swapped by Initialize, and CanShowAdvertisements is
        /// checked in ShowAd before each service attempt.
        /// </summary>
        public static Func<bool> IsPaidUser                    = () => { return false; };
        public static Func<bool> IsFreeLoopCompleted           = () => { return true; };
        public static Func<bool> CanShowAdvertisements         = () => { return true; };
        public static bool IsRewardPreloaded
        {
            get { return m_IsPreloadSuccess; }
        }

        public static string SecondaryAdService
        {
            get { return m_SecondaryAdService; }
            set { m_SecondaryAdService = value; }
        }

        public static AdConfig.AdType CurrentAdType
        {
            get { return m_CurrentAdType; }
            set { m_CurrentAdType = value; }
        }

        public static bool HasSuccessfullyCachedAnAd
        {
            get
            {
                // Persisted flag written by UpdateCacheStatus; false when nothing has been saved.
                return SaveManager.Instance.Load(CACHE_STATUS_KEY, false);
            }          
        }

        public static double LastCacheStatusCheck
        {
            get
            {
                double checkTime = 0;
                // An empty or unparsable stored value leaves checkTime at 0.
                double.TryParse(SaveManager.Instance.Load(CACHE_STATUS_TIMESTAMP_KEY, string.Empty), out checkTime);
                return checkTime;
            }
        }
        #endregion

        //-------------------------------------------------
        #region Public Methods - General

        public static void Initialize()
        {
            // Defaulting to the current client country means a first run treats that country as
            // already initialized, so no reset happens on the first update.
            m_LastCountryInitialized = SaveManager.Instance.Load(LAST_COUNTRY_INITIALIZED, DataServerClient.Instance.ClientCountryCode);

            IsPaidUser = AdStoreInfo.IsPaidUser;
            UpdateUnderageStatus();
        }

        public static void PreLoadInterstitial(string location)
        {
            // Any service in progress, whether it is showing, preloading or checking cache status,
            // blocks preloading.
            if (m_CurrentProcessingAdService != null)
            {
                // A reward ad is already processing.. no need to prefetch
                return;
            }

            m_LocationBeingCached = location;
            if (IsAdvertisementEnabled)
            {
                m_ListOfAdServices.Clear();
                // Services are tried in ascending order of their configured value. For example,
                // A=2 and B=1 produce the queue B, A. The values must be mutually comparable for
                // OrderBy.
                m_ListOfAdServices = new Queue<DictionaryEntry>(Configuration.ListOfAdServices.Cast<DictionaryEntry>().OrderBy(entry => entry.Value));
                CacheRewardAd();
            }
        }

        /// <summary>
        /// Shows a telemetry-only interstitial slot.
        /// </summary>
        /// <param name="eventName">Event name. Should be only one of the valid telemetry-only interstitial events. AD_IMPRESSION is excluded from this list.</param>
        /// <param name="locationPrefix">Reserved parameter to differentiate locations with same name. Ignored if empty.</param>
        public static void ShowTelemetryInterstitial(string eventName, string locationPrefix = "")
        {
            // Telemetry-only slots pass a reward of 0 and go through the same ShowInterstitial
            // gating.
            if (IsAdvertisementEnabled
                && eventName != AD_IMPRESSION
                && Configuration.ListOfEnabledTelemetryLocations.Contains(eventName))
            {
                ShowInterstitial(eventName, 0, locationPrefix);
            }
        }

        public static ArrayList CountriesFilteredByAction(string action)
        {
            // Returns an empty list when the action or its Countries entry is absent. Otherwise
            // the configuration's own ArrayList reference is returned, so mutating it changes the
            // configuration.
            ArrayList countriesFiltered = new ArrayList();

            if (Configuration.FilterActions.ContainsKey(action))
            {
                Hashtable currentFilterAction = (Hashtable)Configuration.FilterActions[action];

                if (currentFilterAction.ContainsKey(FilterActionValues.COUNTRIES))
                {
                    countriesFiltered = (ArrayList)currentFilterAction[FilterActionValues.COUNTRIES];
                }
            }

            return countriesFiltered;
        }

        public static void RegisterAdvertisement(AdWrapper advertisement, string serviceName)
        {
            AdService newAdService = new AdService(serviceName, advertisement);
            // Later registrations overwrite earlier ones with the same name. Lookups elsewhere
            // upper-case the configured name, so they match only keys stored in upper case.
            m_Advertisements[serviceName] = newAdService;
        }

        public static bool IsAdvertisementMixedAudienceGateEnabledByCountry()
        {
            ArrayList disabledCountriesFilter = CountriesFilteredByAction(FilterActionKeys.DISABLED_COUNTRIES_ACTION);
            ArrayList enabledCountriesFilter = CountriesFilteredByAction(FilterActionKeys.ENABLED_COUNTRIES_ACTION);
            string countryCode = DataServerClient.Instance.ClientCountryCode;

            // An enabled list takes precedence. With enabled [US] and disabled [US], a US client
            // gets true and everyone else false. With only disabled [DE], a DE client gets false.
            // With no lists, the result is true.
            if (enabledCountriesFilter.Count > 0)
            {
                return enabledCountriesFilter.Contains(countryCode);
            }
            else if (disabledCountriesFilter.Count > 0)
            {
                return !disabledCountriesFilter.Contains(countryCode);
            }

            return true;
        }

        public static void ShowInterstitial(string location, float reward = 0, string locationPrefix = "")
        {
            // Guards run in order, and each one raises OnAdFailure. Every guard except the busy
            // check also calls ShowInterstitialFinished, which raises OnAdResult and resets show
            // state.
            if (!IsAdvertisementEnabled)
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            if (m_CurrentProcessingAdService != null)
            {
                // Another service is mid-flow, so only failure is signalled; its state and queue
                // are left untouched.
                m_OnAdFailure();
                return;
            }

            if (Configuration.ListOfDisabledLocations.Contains(location))
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            if (!LandanoInternetReachability.Instance.IsInternetReachable)
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            // Cooldown measured from m_SecondsSinceLastDisplayed, which only a successful display
            // (AdResultCallback) updates.
            if (AdUtils.GetSecondsSinceDisplayed(m_SecondsSinceLastDisplayed) < Configuration.SecondsBetweenInterstitials)
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            if (FlowManager.Instance.CurrentView != null)
            {
                // The view name is captured so that ShowAd can abandon the chain if the user has
                // navigated away before a fallback service is tried.
                m_ViewLocation = FlowManager.Instance.CurrentView.name;
            }
            else
            {
                m_ViewLocation = string.Empty;
            }

            m_ListOfAdServices = new Queue<DictionaryEntry>(Configuration.ListOfAdServices.Cast<DictionaryEntry>().OrderBy(entry => entry.Value));
            if (m_ListOfAdServices.Count > 0)
            {
                m_LocationBeingShown    = location;
                m_LocationPrefix        = locationPrefix;
                m_IsAttemptingToShowAd  = true;
                // IncreaseAttempt keys off m_LocationBeingShown, so the location must be assigned
                // first. The incremented count is then passed to each service.
                IncreaseAttempt();
                m_RequestedReward = reward;
                ShowAd();
            }
            else
            {
                m_ViewLocation = string.Empty;
                m_OnAdFailure();
                ShowInterstitialFinished();
            }
        }

        public static bool ShouldShowAdvertisementWarning()
        {
            // Reuses the attempt-counter mechanism under a fixed pseudo-location. This overwrites
            // m_LocationBeingShown, and the counter increments even when warnings are disabled.
            m_LocationBeingShown    = WARNING_FREQUENCY;
            
            int attempt = IncreaseAttempt();
            
            if (!Configuration.AdvertisementWarningEnabled)
            {
                return false;
            }

            if (Configuration.AdvertisementWarningShowOnce)
            {
                // Only the very first counted attempt (count 1) shows the warning.
                return (attempt == 1);
            }

            // Every Nth attempt shows the warning. With frequency 3, attempts 3, 6 and 9 return
            // true. A frequency of 0 or less disables this rule.
            if (Configuration.AdvertisementWarningFrequency > 0 
                && ((attempt % Configuration.AdvertisementWarningFrequency) == 0))
            {
                return true;
            }

            return false;
        }

        public static AdvertisementAdConfig.eWarningViewAction GetWarningViewAction()
        {
            return Configuration.WarningViewAction;
        }

        public static bool ShouldShowMessageBox()
        {
            return (Configuration.WarningViewAction == AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX);
        }

        public static bool ShouldShowAgeGateAfterMessageBox()
        {
            return (Configuration.WarningViewAction == AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX_AGE_GATE);
        }

        public static bool ShouldShowMessageBoxAfterAgeGate()
        {
            return (Configuration.WarningViewAction == AdvertisementAdConfig.eWarningViewAction.AGE_GATE_MESSAGE_BOX);
        }

        public static bool ShouldExitOnAgeGateFailure()
        {
            return Configuration.ExitOnAdvertisementAgeGateFail;
        }

        public static bool ShouldRemoveAdvertisementOnAgeGateFail()
        {
            return Configuration.RemoveAdvertisementOnAgeGateFail;
        }

        public static AgeGate.eChallengeType GetChallengeType()
        {
            return Configuration.ChallengeType;
        }

        public static string GetFlowAction()
        {
            // An AGE challenge maps to the mixed-audience age gate flow; every other challenge
            // type maps to the plain age gate flow.
            if (Configuration.ChallengeType == AgeGate.eChallengeType.AGE)
            {
                return MIXED_AUDIENCE_AGE_FLOW;
            }

            return AGE_GATE_FLOW;
        }

        public static bool ShouldShowStoreBanner()
        {
            return Configuration.RemoveStoreAdvertisementText;
        }

        public static int AdulthoodAge()
        {
            return Configuration.AdulthoodAge;
        }

        public static string RemoveAdsBannerOverrideKey()
        {
            return Configuration.RemoveAdsBannerOverrideKey;
        }

        public static bool FullScreenCloseButtonEnabled()
        {
            return TelraTia.AgeGates.Initialization.AgeGateInitializer.Configuration.FullScreenCloseButtonEnabled;
        }

        public static int IntroAdvertisementTimeOutTime()
        {
            return Configuration.IntroAdvertisementTimeOutTime;
        }

        public static void UpdateUnderageStatus()
        {
            SaveManager.Instance.Save("UNDERAGE", IsUnderage());
        }
        
        public static bool IsUnderage()
        {
            // Only years are compared. A missing BIRTHYEAR defaults to the current year, giving
            // age 0, which counts as underage whenever AdulthoodAge is above 0. For example, an
            // age of 17 with AdulthoodAge 18 returns true.
            int currentYear = DateTime.Now.Year;
            int birthYear = SaveManager.Instance.Load("BIRTHYEAR", currentYear);

            return ((currentYear - birthYear) < AdulthoodAge()); 
        }

        public static bool CanToggleAdvertisement()
        {
            //if the kill switch is enabled then we do not need to check
            //advertisement settings we can just allow the player to choose to disable it
            if (!IsUsingAdsSDKs(true) || 
                (Configuration.ChallengeType == AgeGate.eChallengeType.AGE && IsUnderage()))
            {
                return true;
            }

            return false;
        }

        public static void AdRewardResult(AdRewardInfo.eRewardResult result)
        {
            if (m_OnAdRewardResult != null)
            {
                // Reads the reward info from the current service, so this must only be called
                // while a service is processing.
                m_OnAdRewardResult(result, m_CurrentProcessingAdService.Advertisement.AdRewardInfo);
            }
        }

        /// <summary>
        /// Calback for initializing advertisement SDK.
        /// </summary>
        /// <param name="callback"></param>
        public static void OnAdFeaturesInitialized(string service, Action callback)
        {
            //Prevent duplicate calls to the callback
            if (!m_OnStartCacheStatusCheck.ContainsKey(service))
            {
                // Only the first callback per service name is kept. It is consumed later by
                // CacheStatusCheck.
                m_OnStartCacheStatusCheck.Add(service, callback);
            }

            // A check starts only when no caching is underway and checks are still allowed. A
            // successful cache result turns them off until connectivity is lost.
            if (!m_IsProcessCaching
				 && m_CanCheckCacheStatus)
			{
                CacheStatusCheck();
			}
        }

        /// <summary>
        /// Updated cache status flag
        /// This flag is used to determine first run vs other instances where an Ad may have
        /// been fully downloaded but ad features were not initialized
        /// </summary>
        public static void UpdateCacheStatus(bool success)
        {
            if (success)
            {
                // The timestamp is stored as a string, which is the format LastCacheStatusCheck
                // parses back.
                SaveManager.Instance.Save(CACHE_STATUS_TIMESTAMP_KEY, AdUtils.GetUnixTimestamp().ToString());
                SaveManager.Instance.Save(CACHE_STATUS_KEY, success);
                // Stops further status checks. Any pending callbacks stay queued until
                // reachability loss re-enables checks.
                m_CanCheckCacheStatus = false;
                FinishedCaching();
            }

            //If there was a prior ad and we get a failed attempt
            //Check the ad status again
            else if (m_CanCheckCacheStatus)
            {
                // Clears the persisted success flag and moves on to the next pending service's
                // callback. A failure after checks were disabled does nothing.
                SaveManager.Instance.Remove(CACHE_STATUS_KEY);
                CacheStatusCheck();
            }
        }

        /// <summary>
        /// Check to see if we are using any sdk.
        /// This particular method does not check how many registered Ad Services there are
        /// </summary>
        /// <returns></returns>
        public static bool IsUsingAdsSDKs(bool adServicesEnabledCheck = false)
        {
            List<string> adServiceNames = new List<string>();
            if (Configuration.ListOfAdServices != null)
            {
                // Configured names are upper-cased so the comparison against registered service
                // names is case-insensitive.
                foreach (string entry in Configuration.ListOfAdServices.Keys)
                {
                    adServiceNames.Add(entry.ToUpper());
                }
            }
            foreach (AdService service in m_Advertisements.Values)
            {
                // Without the check, any registered ads SDK counts. With the check, the service
                // must also be enabled in its own configuration and named in the configured
                // service list.
                if (!adServicesEnabledCheck || (service.Advertisement.Configuration.Enabled
                     && adServiceNames.Contains(service.ServiceName.ToUpper())))
                {
                    if (service.Advertisement.IsAdsSDK())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool CanShowAdvertisement(string location)
        {
            if (!IsAdvertisementEnabled || Configuration.ListOfDisabledLocations.Contains(location))
            {
                return false;
            }

            List<string> adServiceNames = new List<string>();
            foreach (string key in Configuration.ListOfAdServices.Keys)
            {
                adServiceNames.Add(key.ToString().ToUpper());
            }

            bool canShowInterstitial = false;
            if (adServiceNames.Count > 0)
            {
                // The attempt count comes from memory only. A location not touched this session
                // reports 0 even if a persisted count exists.
                int attempt = 0;
                if (m_LocationAttemptCount.ContainsKey(location))
                {
                    attempt = m_LocationAttemptCount[location];
                }

                // All registered services are asked, not only configured ones, and the first one
                // reporting SUCCESS makes the result true. The configured list only has to be
                // non-empty.
                foreach (KeyValuePair<string, AdService> service in m_Advertisements)
                {
                    canShowInterstitial = (service.Value.Advertisement.CanShowInterstitial(location, m_LocationPrefix, attempt)
                                              .Equals(AdWrapper.eShowInterstitialResult.SUCCESS));
                    if (canShowInterstitial)
                    {
                        break;
                    }
                }
            }

            return canShowInterstitial;
        }

        public static void OnAdPromptShown(string location)
        {
            if (!string.IsNullOrEmpty(location))
            {
                // An AD_PROMPT event takes its service name from the oldest entry in the preload
                // history, not from the current service.
                LogTelemetry(BuildTelemetry(AD_PROMPT, location.ToUpper()));
            }
        }

        public static T GetAdWrapper<T>() where T : AdWrapper
        {
            T adWrapper = null;

            // Returns the first registered wrapper of type T in dictionary enumeration order, or
            // null if none matches.
            for (int i = 0; i < m_Advertisements.Count; i++)
            {
                if (m_Advertisements.ElementAt(i).Value.Advertisement is T)
                {
                    adWrapper = m_Advertisements.ElementAt(i).Value.Advertisement as T;
                    break;
                }
            }

            return adWrapper;
        }
        #endregion

        //-------------------------------------------------
        #region Private Methods - General

        private static void CacheStatusCheck()
        {
            // Reads the backing field directly, so Configuration must have been accessed before
            // this runs.
            if (m_Configuration.Enabled && m_OnStartCacheStatusCheck.Count > 0)
            {
                m_IsProcessCaching = true;
                
                // Pending services missing from the configured list are dropped, compared
                // case-insensitively. The keys are copied so that removal does not disturb the
                // loop.
                List<string> invalidEntries = new List<string>(m_OnStartCacheStatusCheck.Keys);

                for (int i = 0; i < invalidEntries.Count; i++)
                {
                    string entry = invalidEntries[i];
                    if (!m_Configuration.ListOfAdServices.Keys.Cast<string>().Any(key => key.ToUpper() == entry.ToUpper()))
                    {
                        m_OnStartCacheStatusCheck.Remove(entry);
                    }
                }

                if (m_OnStartCacheStatusCheck.Count > 0)
                {
                    // Processes one pending service per pass. The chain continues when that
                    // service reports failure through UpdateCacheStatus(false).
                    KeyValuePair<string, Action> pair = m_OnStartCacheStatusCheck.FirstOrDefault();
                    m_OnStartCacheStatusCheck.Remove(pair.Key);
                    // The dictionary indexer throws if no service is registered under the
                    // upper-cased name.
                    m_CurrentProcessingAdService = m_Advertisements[pair.Key.ToUpper()];
                    // The callback runs with the current service set. The AD_STATUS_CHECK status
                    // is sent after the callback has been invoked.
                    pair.Value();
                    AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_STATUS_CHECK);
                }
                else
                {
                    FinishedCaching();
                }
            }
            else
            {
                FinishedCaching();
            }
        }

        private static void CacheRewardAd()
        {
            if (m_ListOfAdServices.Count > 0)
            {
                // Each call consumes one queued service. A failed preload re-enters here through
                // AdResultPreloadCallback until the queue is empty.
                DictionaryEntry adServices = m_ListOfAdServices.Dequeue();
                // TryGetValue leaves the current service null when no service is registered under
                // the upper-cased name.
                m_Advertisements.TryGetValue((adServices.Key as string).ToUpper(), out m_CurrentProcessingAdService);
                // The name is remembered so that a successful preload can be recorded in the
                // history later used for prompt telemetry.
                m_LastCachedAdService = (m_CurrentProcessingAdService == null) ? string.Empty : m_CurrentProcessingAdService.ServiceName;
                m_IsProcessCaching = true;
                int attempt = 0;
                // The attempt count is looked up by the location being shown, not the location
                // being cached.
                if (m_LocationAttemptCount.ContainsKey(m_LocationBeingShown))
                {
                    attempt = m_LocationAttemptCount[m_LocationBeingShown];
                }

                AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_REQUESTED);
                if (m_CurrentProcessingAdService != null)
                {
                    m_CurrentProcessingAdService.Advertisement.PreLoadRewardVideo(m_LocationBeingCached, m_LocationPrefix, attempt, AdResultPreloadCallback);
                }
                else
                {
                    // An unregistered service counts as a failed preload, which advances to the
                    // next queued service.
                    AdResultPreloadCallback(false);
                }
            }
            else
            {
                // Queue exhausted without success: the caching state is reset without raising any
                // further event.
                FinishedCaching();
            }
        }

        private static void ShowAd()
        {
            DictionaryEntry ad;
            // The chain stops if services run out or if the current view differs from the one
            // captured in ShowInterstitial.
            if (m_ListOfAdServices.Count > 0 
                && FlowManager.Instance.CurrentView != null 
                && m_ViewLocation == FlowManager.Instance.CurrentView.name)
            {
                ad = m_ListOfAdServices.Dequeue();
            }
            else
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            // The hook is checked before every service attempt, including fallbacks.
            if (!CanShowAdvertisements())
            {
                m_OnAdFailure();
                ShowInterstitialFinished();
                return;
            }

            int attempt = 0;
            if (m_LocationAttemptCount.ContainsKey(m_LocationBeingShown))
            {
                attempt = m_LocationAttemptCount[m_LocationBeingShown];
            }

            m_Advertisements.TryGetValue((ad.Key as string).ToUpper(), out m_CurrentProcessingAdService);
            if (m_CurrentProcessingAdService != null)
            {
                AdvertisementStatusHandler.CurrentAdvertisementService
                                          .SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAY_REQUESTED);

                m_CurrentProcessingAdService.Advertisement.ShowInterstitial(m_LocationBeingShown,
                                                                            m_LocationPrefix,
                                                                            m_RequestedReward,
                                                                            attempt,
                                                                            AdResultCallback);

            }
            else
            {
                // An unregistered service is treated as a failed display, which recurses into
                // ShowAd for the next service.
                AdResultCallback(false);
            }
        }

        private static void AdResultCallback(bool success)
        {
            if (success)
            {
                // A shown ad uses up any preloaded reward, so IsRewardPreloaded turns false.
                m_IsPreloadSuccess = false;

                m_SecondsSinceLastDisplayed = AdUtils.GetUnixTimestamp();
                m_OnAdSuccess();

                //Generate telemetry callbacks
                TelemetryEvent adImpression = BuildTelemetry(AD_IMPRESSION, m_LocationBeingShown);
                // Both events are built before ShowInterstitialFinished, because it clears the
                // location and current service that BuildTelemetry reads. The mediation event is
                // built second because it clears m_SecondaryAdService, which the first event name
                // still includes.
                TelemetryEvent mediationImpression = BuildTelemetry(AD_IMPRESSION, m_LocationBeingShown, true);
                ShowInterstitialFinished();
                LogTelemetry(adImpression);
                LogTelemetry(mediationImpression);
            }
            else
            {
                // On failure, the next queued service is tried. ShowAd ends the flow once the
                // queue is empty.
                ShowAd();
            }
        }

        private static void AdResultPreloadCallback(bool success)
        {
            m_IsPreloadSuccess = success;
            // Raised on every attempt, including failures that fall through to another service.
            m_OnPreloadResult(success, m_LocationBeingCached);

            if (success)
            {
                // Trimmed before enqueueing, so the count tops out at PRELOAD_SERVICE_NAME_MAX +
                // 1. With 10 entries nothing is removed and the count becomes 11; with 11, one is
                // removed and the count stays at 11.
                if (m_PreloadServiceName.Count > PRELOAD_SERVICE_NAME_MAX)
				{
                    m_PreloadServiceName.Dequeue();
				}

                m_PreloadServiceName.Enqueue(m_LastCachedAdService);
                FinishedCaching();
            }
            else
            {
                CacheRewardAd();
            }
        }

        private static void ShowInterstitialFinished()
        {
            m_IsAttemptingToShowAd    = false;
            // The service queue is shared with caching, so ending a show also empties any preload
            // queue.
            m_ListOfAdServices.Clear();
            m_LocationBeingShown      = string.Empty;
            m_CurrentProcessingAdService = null;
            m_RequestedReward         = 0;
            // Raised on every completed or aborted show except the busy rejection in
            // ShowInterstitial.
            m_OnAdResult();
        }

        /// <summary>
        /// Called when caching processing finishes.
        /// </summary>
        static void FinishedCaching()
        {
            // Resets caching state only; unlike ShowInterstitialFinished, it raises no event.
            m_LocationBeingCached        = string.Empty;
            m_CurrentProcessingAdService = null;
            m_IsProcessCaching           = false;
            m_ListOfAdServices.Clear();
        }

        private static int IncreaseAttempt()
        {
            // Both branches reload the persisted value before incrementing, so storage stays
            // authoritative. If 4 is stored, the call saves and returns 5. A new key starts from
            // 0, giving 1 when nothing is stored.
            if (m_LocationAttemptCount.ContainsKey(m_LocationBeingShown))
            {
                LoadAttempt(m_LocationBeingShown);
                m_LocationAttemptCount[m_LocationBeingShown]++;
                SaveAttempt(m_LocationBeingShown);
            }
            else
            {
                m_LocationAttemptCount.Add(m_LocationBeingShown, 0);
                LoadAttempt(m_LocationBeingShown);
                m_LocationAttemptCount[m_LocationBeingShown]++;
                SaveAttempt(m_LocationBeingShown);
            }

            return m_LocationAttemptCount[m_LocationBeingShown];
        }

        private static void SaveAttempt(string locationName)
        {
            SaveManager.Instance.Save(locationName, m_LocationAttemptCount[locationName]);
        }

        private static void LoadAttempt(string locationName)
        {
            // The in-memory count is the default when nothing is stored.
            m_LocationAttemptCount[locationName] = SaveManager.Instance.Load(locationName, m_LocationAttemptCount[locationName]);
        }

        private static void ResetAttemptCount()
        {
            // Keys are copied to an array so that removing entries does not break the enumeration.
            // Only keys known in memory are removed from storage.
            foreach (string key in m_LocationAttemptCount.Keys.ToArray())
            {
                if (m_LocationAttemptCount.ContainsKey(key))
                {
                    m_LocationAttemptCount.Remove(key);
                    SaveManager.Instance.Remove(key);
                }
            }
        }

        private static void CheckCountryChange(string newCountry)
        {
            // Unknown or empty codes are ignored. A reset happens only when both the old and new
            // codes are known and they differ.
            if (!IsUnknownCountryCode(newCountry))
            {
                if (!IsUnknownCountryCode(m_LastCountryInitialized) && m_LastCountryInitialized != newCountry)
                {
                    ResetAttemptCount();
                    // Age data and the warning counter are cleared so that they are collected
                    // again for the new country.
                    SaveManager.Instance.Remove("BIRTHYEAR");
                    SaveManager.Instance.Remove("UNDERAGE");
                    SaveManager.Instance.Remove(WARNING_FREQUENCY);
                }

                SaveManager.Instance.Save(LAST_COUNTRY_INITIALIZED, newCountry);
                m_LastCountryInitialized = newCountry;
            }
        }

        private static bool IsUnknownCountryCode(string countryCode)
        {
            bool isUnknownCountryCode = string.IsNullOrEmpty(countryCode);

            isUnknownCountryCode |= DataServerClientLocale.IsUnknownCountryCode(countryCode);

            return isUnknownCountryCode;
        }

        private static void OnConfigurationUpdated(DynamicConfiguration configuration)
        {
            // Every configuration update recreates the status services and re-checks the country
            // before any cache check runs.
            AdvertisementStatusHandler.CreateAdvertisementServices();
            CheckCountryChange(DataServerClient.Instance.ClientCountryCode);

            //Run Ad setup on config data update
            if (m_Configuration.Enabled)
            {
                CacheStatusCheck();
            }
        }

        private static void OnInternetStatusChanged(bool isReachable)
        {
            if (!isReachable)
            {
                // Losing connectivity re-enables cache checks and abandons any caching in
                // progress, including the current service reference.
                m_CanCheckCacheStatus = true;
                FinishedCaching();
            }
        }

        private static TelemetryEvent BuildTelemetry(string eventKey, string location, bool includeMediationData = false)
        {
            // The ad type comes from the enum name, upper-cased. Missing parts of the name are
            // filled with UNKNOWN.
            string adType = m_CurrentAdType.ToString().ToUpper();
            string adService = string.Empty;
            if (m_CurrentProcessingAdService != null)
            {
                adService = m_CurrentProcessingAdService.ServiceName;
            }
            
            if (string.IsNullOrEmpty(adType))
            {
                adType = UNKNOWN_CODE;
            }

            if (string.IsNullOrEmpty(location))
            {
                location = UNKNOWN_CODE;
            }

            if (string.IsNullOrEmpty(adService))
            {
                adService = UNKNOWN_CODE;
            }

            // Prompt events replace the service name with the oldest preloaded service and remove
            // it from the history.
            if (eventKey == AD_PROMPT && m_PreloadServiceName.Count > 0)
            {
                adService = m_PreloadServiceName.Dequeue();
            }

            //Important we name it the same in all clients and the analytics code to avoid constant remapping of stats
            string eventName = string.Empty;

            TelemetryEvent telemetryEvent;
            if (!includeMediationData)
            {
                // Standard name: key.type.location.service, with .secondary appended when set. For
                // example, ADIMPRESSION.INTERSTITIAL.MENU.SVC.SEC.
                eventName = eventKey + "." + adType + "." + location + "." + adService;

                if (!string.IsNullOrEmpty(m_SecondaryAdService))
                {
                    eventName += "." + m_SecondaryAdService;
                }
                telemetryEvent = new TelemetryEvent(eventName);
                telemetryEvent.AddParameter("view", m_ViewLocation);

                //All events will have this custom param so we dont need to track it
                telemetryEvent.AddParameter("custom", "True");
            }
            else
            {
                //Swap values around
                string redundantMediationName = null;
                // When a secondary service is set, it becomes the event's service and the primary
                // name moves to the mediationService parameter. Clearing the field means only one
                // mediation event carries it.
                if (!string.IsNullOrEmpty(m_SecondaryAdService))
                {
                    redundantMediationName = adService;
                    adService = m_SecondaryAdService;
                    m_SecondaryAdService = null;
                }

                eventName = eventKey + "." + adService;
                telemetryEvent = new TelemetryEvent(eventName);
                telemetryEvent.AddParameter("view", m_ViewLocation);

                //All events will have this custom param so we dont need to track it
                telemetryEvent.AddParameter("custom", "True");

                if (!string.IsNullOrEmpty(redundantMediationName))
                {
                    telemetryEvent.AddParameter("mediationService", redundantMediationName); 
                }
            }

            return telemetryEvent;
        }

        private static void LogTelemetry(TelemetryEvent telemetryEvent)
        {
            if (telemetryEvent != null)
            {
                // Null events are skipped.
                LandanoTelemetry.LogEvent(telemetryEvent, true);
            }
        }


        #endregion

        #region private properties
        /// <summary>
        /// Set only while a show chain is running; read through IsAttemptingToShowAd.
        /// </summary>
        private static bool m_IsAttemptingToShowAd      = false;
        private static bool m_IsProcessCaching          = false;

        //Stops us continiously checking cache status
        private static bool m_CanCheckCacheStatus       = true;
        /// <summary>
        /// True after a successful preload, and cleared by a failed preload or a successful
        /// display.
        /// </summary>
        private static bool m_IsPreloadSuccess          = false;

        private static string m_LocationBeingShown            = string.Empty;
        private static string m_LocationBeingCached           = string.Empty;
        private static string m_LocationPrefix                = string.Empty;
        private static string m_ViewLocation                  = string.Empty;

        private static string m_LastCachedAdService           = string.Empty;
        private static string m_SecondaryAdService            = string.Empty;
        private static string m_LastCountryInitialized;

        private static AdConfig.AdType m_CurrentAdType        = AdConfig.AdType.Interstitial;

        /// <summary>
        /// Per-location attempt counts, kept in step with SaveManager entries that use the location
        /// name as the key.
        /// </summary>
        private static Dictionary<string, int>      m_LocationAttemptCount          = new Dictionary<string, int>();
        /// <summary>
        /// A single queue shared by the show and preload chains; whichever flow finishes clears it.
        /// </summary>
        private static Queue<DictionaryEntry>       m_ListOfAdServices              = new Queue<DictionaryEntry>();
        private static Queue<string>                m_PreloadServiceName            = new Queue<string>();
        /// <summary>
        /// Pending startup cache-check callbacks keyed by service name, consumed one per
        /// CacheStatusCheck pass.
        /// </summary>
        private static Dictionary<string, Action>   m_OnStartCacheStatusCheck       = new Dictionary<string, Action>();
        private static Dictionary<string, AdService> m_Advertisements                = new Dictionary<string, AdService>();

        private static AdvertisementHelperConfiguration      m_Configuration                 = null;
        /// <summary>
        /// The service currently showing, preloading or checking cache status. When it is not null,
        /// new shows and preloads are rejected.
        /// </summary>
        private static AdService                             m_CurrentProcessingAdService    = null;

        /// <summary>
        /// Timestamp of the last successful display, used by the interstitial cooldown check.
        /// </summary>
        private static double m_SecondsSinceLastDisplayed = 0;
        private static float m_RequestedReward = 0;

        /// <summary>
        /// The no-op initial handlers let these events be raised directly with no null check.
        /// </summary>
        private static event System.Action                                           m_OnAdSuccess      = () => { };
        private static event System.Action                                           m_OnAdFailure      = () => { };
        private static event System.Action                                           m_OnAdResult       = () => { };
        private static event System.Action<bool, string>                             m_OnPreloadResult  = (bool result, string locationName) => { };
        private static event System.Action<AdRewardInfo.eRewardResult, AdRewardInfo> m_OnAdRewardResult = (AdRewardInfo.eRewardResult result, AdRewardInfo rewardInfo) => { };
        #endregion
    }

    #endregion

}
