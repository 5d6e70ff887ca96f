using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landano.Advertisements.AdConfig;
using Landano.Advertisements.Services;
using Landano.Advertisements.Utilities;
using Debug = Landano.Advertisements.Utilities.Debug;

namespace Landano.Advertisements
{
    /// <summary>
    /// Talks to an ad service's SDK for its wrapper. Each ad of a location is tried in turn: the subclass calls the
    /// SDK, and its callbacks set the success or failure flags that the handler's coroutine waits on (the service's
    /// timer gives up on an SDK that never answers).
    /// </summary>
    public class AdHandler : MonoBehaviour
    {
        //-------------------------------------------------
        #region Members

        protected AdEntry m_AdBeingProcessed = AdEntry.Empty;
        protected AdType m_AdType = AdType.Interstitial;

        protected bool m_AdSuccess = false;
        protected bool m_AdFailed = false;
        protected bool m_PreloadSuccess = false;
        protected bool m_PreloadFailed = false;

        #endregion

        //-------------------------------------------------
        #region Public Methods

        public void ManageAd(IOrderedEnumerable<AdEntry> sortedAds, Action<bool> callback, bool testMode)
        {
            StartCoroutine(ManageAdRoutine(sortedAds.ToList(), callback));
        }

        public void ManagePreloadRewardVideo(IOrderedEnumerable<AdEntry> sortedAds, Action<bool> callback)
        {
            StartCoroutine(ManagePreloadRoutine(sortedAds.ToList(), callback));
        }

        #endregion

        //-------------------------------------------------
        #region Protected Methods

        /// <summary>
        /// Shows m_AdBeingProcessed
        /// </summary>
        protected virtual void CallService()
        {
            Debug.Log(DebugLogChannel.Advertisement, "Showing " + m_AdType + " " + m_AdBeingProcessed.Id);
        }

        /// <summary>
        /// Caches the ad of that id
        /// </summary>
        protected virtual void PreLoadAdService(string id)
        {
            Debug.Log(DebugLogChannel.Advertisement, "Caching " + m_AdType + " " + id);
        }

        protected void HandleRewardResult(AdRewardInfo.eRewardResult result)
        {
            AdvertisementHelper.AdRewardResult(result);
        }

        #endregion

        //-------------------------------------------------
        #region Private Methods

        private IEnumerator ManageAdRoutine(List<AdEntry> ads, Action<bool> callback)
        {
            for (int i = 0; i < ads.Count; i++)
            {
                SetAdBeingProcessed(ads[i]);
                m_AdSuccess = false;
                m_AdFailed = false;

                AdvertisementService service = AdvertisementStatusHandler.CurrentAdvertisementService;
                service.StartAdvertisementTimer(AdvertisementTimerTracker.eTimerType.AD_DISPLAY);
                CallService();

                while (!m_AdSuccess && !m_AdFailed
                       && service.AdvertisementStatus != AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAY_TIME_OUT)
                {
                    yield return null;
                }
                service.StopAdvertisementTimer();

                if (m_AdSuccess)
                {
                    callback(true);
                    yield break;
                }
            }

            callback(false);
        }

        private IEnumerator ManagePreloadRoutine(List<AdEntry> ads, Action<bool> callback)
        {
            for (int i = 0; i < ads.Count; i++)
            {
                SetAdBeingProcessed(ads[i]);
                m_PreloadSuccess = false;
                m_PreloadFailed = false;

                AdvertisementService service = AdvertisementStatusHandler.CurrentAdvertisementService;
                service.StartAdvertisementTimer(AdvertisementTimerTracker.eTimerType.AD_CACHING);
                PreLoadAdService(m_AdBeingProcessed.Id);

                while (!m_PreloadSuccess && !m_PreloadFailed
                       && service.AdvertisementStatus != AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_TIME_OUT)
                {
                    yield return null;
                }
                service.StopAdvertisementTimer();

                if (m_PreloadSuccess)
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                    yield break;
                }
            }

            if (callback != null)
            {
                callback(false);
            }
        }

        private void SetAdBeingProcessed(AdEntry ad)
        {
            AdType adType;
            m_AdBeingProcessed = ad;
            m_AdType = Enum.TryParse(ad.Type, true, out adType) ? adType : AdType.Interstitial;
            AdvertisementHelper.CurrentAdType = m_AdType;
        }

        #endregion
    }
}
