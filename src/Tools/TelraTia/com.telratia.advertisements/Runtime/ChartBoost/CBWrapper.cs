using System.Collections.Generic;
using System.Linq;
using Landano.Advertisements;
using Landano.Advertisements.AdConfig;
using Landano.Chartboost.Configurations;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Landano.Chartboost
{
    /// <summary>
    /// Chartboost ad wrapper.
    /// </summary>
    public class CBWrapper : AdWrapper
    {
        public const string CHARTBOOST_AGE_GATE_POPUP_VIEW = "CHARTBOOST_AGE_GATE_POPUP";

        public static event System.Action HasNoInternet;

        public const string PROMO_POPUP_KEY = "PromoPopup";

        private const string FLOW_ACTION_GO_TO_CHARTBOOST_AGE_GATE_POPUP = "GO_TO_CHARTBOOST_AGE_GATE_POPUP";
        private const string MODULE_KEY = "Chartboost";
        private static GameObject m_ChartboostInstance;

        /// <summary>
        /// Returns if an interstitial has been displayed during the session.
        /// </summary>
        public static bool HasDisplayedNonRewardedAd
        {
            get { return ChartboostAdHandler.HasDisplayedNonRewardedAd; }
        }

        /// <summary>
        /// Gets or sets the should pause music.
        /// </summary>
        /// <value><c>true</c> if should pause music; otherwise, <c>false</c>.</value>
        public static bool ShouldPauseMusic
        {
            get { return ChartboostAdHandler.ShouldPauseMusic; }
            set { ChartboostAdHandler.ShouldPauseMusic = value; }
        }

        /// <summary>
        /// Gets or sets the should pause VO and SFX.
        /// </summary>
        /// <value><c>true</c> if should pause; otherwise, <c>false</c>.</value>
        public static bool ShouldPauseVOSFX
        {
            get { return ChartboostAdHandler.ShouldPauseVOSFX; }
            set { ChartboostAdHandler.ShouldPauseVOSFX = value; }
        }

        /// <summary>
        /// Load the advertisement wrapper and module implementation.
        /// </summary>
        public static void Load()
        {
            // The module key is assigned before Initialize runs, so it is already set during
            // initialization.
            var wrapper = new CBWrapper();
            wrapper.m_ModuleKey = MODULE_KEY;
            wrapper.Initialize();
        }

        /// <summary>
        /// Before the data is loaded, create the configuration to define data
        /// </summary>
        protected override void CreateConfiguration()
		{
			// The Chartboost-specific configuration is assigned before the base call, so the base
			// step sees this type rather than a generic one.
			m_Configuration = TelraTia.Configurations.DynamicConfiguration.Create<ChartboostConfiguration>();
		    base.CreateConfiguration();
		}

		/// <summary>
		/// Handles trying to preload reward videos
		/// </summary>
		/// <param name="sortedAds">Sorted ad details.</param>
		/// <param name="callback">Callback.</param>
		protected override void HandlePreLoadRewardVideos(IOrderedEnumerable<AdEntry> sortedAds, System.Action<bool> callback = null)
		{
			base.HandlePreLoadRewardVideos(sortedAds, callback);
			GetHandlerInstance<ChartboostAdHandler>().ManagePreloadRewardVideo(sortedAds, callback);
		}

        /// <summary>
        /// Handles the ad.
        /// </summary>
        /// <param name="sortedAds">Sorted ad details.</param>
        /// <param name="callback">Callback.</param>
		protected override void HandleAd(IOrderedEnumerable<AdEntry> sortedAds, System.Action<bool> callback)
		{
			base.HandleAd(sortedAds, callback);
			GetHandlerInstance<ChartboostAdHandler>().ManageAd(sortedAds, callback, m_Configuration.TestModeEnabled);
		}

		/// <summary>
		/// Let know if configuration has been updated, also do some setup of chartboost values
		/// </summary>
		/// <param name="configuration">Configuration.</param>
		protected override void OnConfigurationUpdated(TelraTia.Configurations.DynamicConfiguration configuration)
		{
			// Runs at most once. The flag is set first, so later configuration updates skip this
			// block. It also waits until a primary SDK id exists and the module is enabled.
			if (!m_IsAdFeaturesIntialized && m_Configuration.SDKPrimaryID != null && m_Configuration.Enabled)
			{
				m_IsAdFeaturesIntialized = true;
				// Must come before SetUpMetricsAndVariables, which reads
				// m_ChartboostInstance.name. In the other order that field is still null on the
				// first pass.
				InitializeChartboostValues();
				SetUpMetricsAndVariables();
			}

			base.OnConfigurationUpdated(configuration);
		}

        /// <summary>
        /// Overriding due to no cache checker needed
        /// Manage cache status check, making sure rewardvideo is in the state its supposed to be
        /// </summary>
        /// <param name="adEntry">Ad entry.</param>
        /// <param name="callback">Callback.</param>
        protected override void StartCacheStatusCheck(IOrderedEnumerable<AdEntry> adEntry, System.Action<bool> callback)
		{
			base.StartCacheStatusCheck(adEntry, callback);

			// No cache check happens for Chartboost, so every check reports false. The callback is
			// invoked directly here, so it must not be null.
			callback(false);
		}

		/// <summary>
		/// Determines whether this instance is ads SDK.
		/// </summary>
		/// <returns><c>true</c> if this instance is ads SDK; otherwise, <c>false</c>.</returns>
		public override bool IsAdsSDK()
		{
			// True only if at least one configured location has the Reward type. A null
			// configuration or a null location list gives false.
			if (Configuration != null)
			{
				AdEntry[] entries = Configuration.Locations;
				if (entries != null)
				{
					for (int i = 0; i < entries.Length; ++i)
					{
						// Compares against the enum name as an ordinal, case-sensitive string, so
						// "reward" would not match.
						if (entries[i].Type.Equals(AdType.Reward.ToString()))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Pops the has no internet.
        /// </summary>
		public static void PopHasNoInternet()
        {
            // Raises the event only when there are subscribers.
            if (HasNoInternet != null)
            {
                HasNoInternet();
            }
        }

        /// <summary>
        /// Shows the age gate.
        /// </summary>
        public static void ShowAgeGate()
        {
            // The popup flow gets the location being shown and the Chartboost host object as
            // parameters.
            var param = new Dictionary<string, object>();
            param["LOCATION"] = AdvertisementHelper.LocationBeingShown;
            param["PARAMETER"] = m_ChartboostInstance;

            // Music is paused only on request, but VO, SFX and voiceovers are always paused before
            // the popup.
            if (ShouldPauseMusic)
            {
                AudioManager.Instance.PauseUIMusic();
                AudioManager.Instance.PauseMusic();

                AudioManager.Instance.MuteMusic(true);
            }

            ShouldPauseVOSFX = true;
            AudioManager.Instance.PauseVOSFX();
            AudioManager.Instance.PauseAllLoopingSFX();

            TelraTia.Voiceovers.VoiceoverManager.Instance.Pause();

            // If the popup flow cannot be triggered, Chartboost is told the age gate was not
            // passed.
            if (FlowManager.Instance.TriggerAction(FLOW_ACTION_GO_TO_CHARTBOOST_AGE_GATE_POPUP, param, null, LoadSceneMode.Additive))
            {

            }
            else
            {
                ChartboostSDK.Chartboost.didPassAgeGate(false);
            }
        }

        /// <summary>
        /// Calls to this method are compiled out unless ADVERTISEMENT_CONSOLE is defined.
        /// </summary>
        [System.Diagnostics.Conditional("ADVERTISEMENT_CONSOLE")]
        /// <summary>
        /// Triggers all locations.
        /// </summary>
        public void TriggerAllLocations()
        {
            for (int i = 0; i < m_Configuration.Locations.Length; ++i)
            {
                AdEntry entry = m_Configuration.Locations[i];
                // Each entry Id is used as a Chartboost location name.
                CBLocation location = CBLocation.locationFromName(entry.Id);
                ChartboostSDK.Chartboost.showInterstitial(location);
            }
        }

        /// <summary>
        /// Checks if the location is available in current configuration.
        /// </summary>
        /// <returns><c>true</c>, if is valid was locationed, <c>false</c> otherwise.</returns>
        /// <param name="name">Name.</param>
        public bool locationIsValid(string name)
		{
			bool contains = false;

			// Substring match: "Main" is valid if any location contains it, such as "MainMenu". An
			// empty name matches every location.
			for (int i = 0; i < m_Configuration.Locations.Length; ++i)
			{
				AdEntry entry = m_Configuration.Locations[i];
				contains = contains || entry.Location.Contains(name);
			}

			return contains;
		}

        /// <summary>
        /// Sets up metrics and variables.
        /// </summary>
		private void SetUpMetricsAndVariables()
		{
			string primaryId = m_Configuration.SDKPrimaryID;
			string secondaryId = m_Configuration.SDKSecondaryID;
			// Both SDK ids go to the SDK, and then it is given the name of the object hosting the
			// Chartboost component.
			CBExternal.init(primaryId, secondaryId);
			CBExternal.setGameObjectName(m_ChartboostInstance.name);

			// Turning off Chartboost auto caching to cache ad when needed instead.
			ChartboostSDK.Chartboost.setAutoCacheAds(false);

			DisplayInitLogs();
		}

        /// <summary>
        /// Initializes the chartboost singleton instance and object.
        /// </summary>
		private void InitializeChartboostValues()
		{
			// The host object is created only once. Later calls keep the existing object instead
			// of adding a second Chartboost component.
			if (!m_Configuration.Enabled)
            {
                Object.Destroy(m_ChartboostInstance);
            }
            else if (m_ChartboostInstance == null)
            {
                m_ChartboostInstance = new GameObject(MODULE_KEY);
                m_ChartboostInstance.AddComponent<ChartboostSDK.Chartboost>();
            }
		}

        /// <summary>
        /// Walks the configured ad locations.
        /// </summary>
		private void DisplayInitLogs()
		{
			for (int i = 0; i < m_Configuration.Locations.Length; ++i)
			{
				AdEntry entry = m_Configuration.Locations[i];
			}
		}
    }
}
