/*
 * Intro view that, when allowed, shows an "IntroVideo" interstitial and starts a timeout that
 * leads to the configured flow action; otherwise it moves on at once. Ad status callbacks
 * registered with AdvertisementStatusHandler stop the timeout on display or pause, and move on
 * when the ad closes, is dismissed, or fails at the intro location. Moving on unregisters the
 * callback and waits in a coroutine until the flow manager is free. The timeout only advances in
 * Update, so it freezes while the game is paused.
 */
using UnityEngine;
using System.Collections;
using Landano.Advertisements.Services;
using System.Collections.Generic;
using Landano.Advertisements.Utilities;
using Landano.Chartboost;

namespace Landano.Advertisements.Views
{
    /// <summary>
    /// IntroView that handles a timeout and request for an advertisement upon coming into the view.
    /// </summary>
    public class AdvertisementIntroView : View
    {
        /// <summary>
        /// Timer that counts down to how long the advertisement will stay on screen for
        /// </summary>
        private Timer m_TimeoutTimer = new Timer(0, false);

        /// <summary>
        /// The action key that should be triggered by the flow manager once we're done with the ad
        /// </summary>
        [SerializeField]
        private string m_ActionKey;

        /// <summary>
        /// The Timer is ticked only here, so a paused game never reaches the timeout.
        /// </summary>
        public void Update()
        {
            if (PauseManager.Instance.IsPaused == true)
            {
                return;
            }

            if (m_TimeoutTimer != null)
            {
                m_TimeoutTimer.Update();
            }
        }

        /// <summary>
        /// Stops a pending WaitOnFlow so that no flow action fires after the view is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }

        protected override void OnFocusGain()
        {
            base.OnFocusGain();
            // When returning from the Chartboost age gate popup with CLOSE or SUCCESS, and no
            // non-rewarded ad has been shown yet, the view moves on.
            if (CBWrapper.HasDisplayedNonRewardedAd == false &&
                m_Parameters.ContainsKey("FROM") == true && (string)m_Parameters["FROM"] == "CHARTBOOST_AGE_GATE_POPUP")
            {
                if ((string)m_Parameters["ACTION"] == "CLOSE" || (string)m_Parameters["ACTION"] == "SUCCESS")
                {
                    GoToNextSceneClose();
                }
            }
        }

        protected override void OnViewOpened()
        {
            base.OnViewOpened();
            if (AdvertisementHelper.CanShowAdvertisement("IntroVideo") == true)
            {
                // Registered before the ad is requested so that status updates caused by showing
                // it reach this view; only services that already exist get the callback.
                AdvertisementStatusHandler.RegisterAdvertisementCallbacks(OnAdstatusReceived);
                AdvertisementHelper.ShowInterstitial("IntroVideo", 0f, string.Empty);
                // Assigning replaces any earlier handler, so the timeout calls only GoToNextScene.
                m_TimeoutTimer.m_OnDone = GoToNextScene;
                m_TimeoutTimer.Start((float)AdvertisementHelper.IntroAdvertisementTimeOutTime());
            }
            else
            {
                GoToNextScene();
            }
        }

        /// <summary>
        /// Stopping the timeout leaves the view waiting for a close or dismiss status to move on.
        /// </summary>
        protected virtual void OnInterstitialClick()
        {
            m_TimeoutTimer.Stop();
        }

        protected virtual void GoToNextScene()
        {
            AdvertisementStatusHandler.UnRegisterAdvertisementCallbacks(OnAdstatusReceived);
            StartCoroutine("WaitOnFlow");
        }

        private void GoToNextSceneClose()
        {
            GoToNextScene();
        }

        /// <summary>
        /// LastShownLocation only changes on AD_DISPLAYED and starts empty, so a failure before any
        /// intro display does not match here and the timeout moves on instead.
        /// </summary>
        private void GoToNextSceneError(string location)
        {
            if (location.Contains("IntroVideo"))
            {
                GoToNextScene();
            }
        }

        private void StopTimer()
        {
            if (m_TimeoutTimer != null)
            {
                m_TimeoutTimer.Stop();
            }
        }

        private void OnAdstatusReceived(AdvertisementService adService)
        {
            switch (adService.AdvertisementStatus)
            {
                case AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAYED:
                    {
                        StopTimer();
                    }
                    break;
                case AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAY_FAILED:
                    {
                        GoToNextSceneError(adService.ServiceInfo.LastShownLocation);
                    }
                    break;
                case AdvertisementService.eAdvertisementServiceStatus.AD_CLOSED_BY_USER:
                case AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED:
                    {
                        GoToNextSceneClose();
                    }
                    break;
                // A pause, which happens for example when the user leaves for a clicked ad, is
                // treated like a click and holds the timeout.
                case AdvertisementService.eAdvertisementServiceStatus.AD_PAUSED:
                    {
                        OnInterstitialClick();
                    }
                    break;
            }
        }

        /// <summary>
        /// Yields one frame at a time until the flow manager is free, then triggers m_ActionKey
        /// additively.
        /// </summary>
        private IEnumerator WaitOnFlow()
        {
            while (FlowManager.Instance.IsBusy)
            {
                yield return null;
            }
            FlowManager.Instance.TriggerAction(m_ActionKey, null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }
}
