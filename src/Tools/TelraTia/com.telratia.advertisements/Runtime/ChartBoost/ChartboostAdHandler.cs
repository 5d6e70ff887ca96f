/*
 * Drives Chartboost ads for the game's ad system. CallService and PreLoadAdService ask the SDK to
 * show or cache an ad at the location named by the ad's Id, and the handlers subscribed in
 * OnEnable turn SDK callbacks into status reports on
 * AdvertisementStatusHandler.CurrentAdvertisementService and into reward results. While an ad is
 * on screen the game is paused: touches and the Android back button are off, PauseManager is
 * paused, and music and VOSFX audio are paused according to two static flags. SetMusicMuteState
 * must run before OnUnityPause for music to be paused, and UnPauseAudio clears the flags after
 * resuming. For rewarded videos, the display, completion and dismissal callbacks together decide
 * whether the reward is reported as success or failure.
 */
using System.Collections.Generic;
using Landano.Advertisements;
using Landano.Advertisements.AdConfig;
using Landano.Advertisements.Services;
using TelraTia.Telemetry;
using TelraTia.Voiceovers;

namespace Landano.Chartboost
{
    using ChartboostSDK;

    public class ChartboostAdHandler : AdHandler
    {
        /// <summary>
        /// Raised near the end of each unpause, after touches, PauseManager and audio are restored
        /// and before the Android back button is re-enabled; it is static, so subscribers stay
        /// attached independent of any handler instance.
        /// </summary>
        public static event System.Action CustomUnPauseAction;

        /// <summary>
        /// Set by SetMusicMuteState when music was not already muted; PauseAudio and UnPauseAudio
        /// touch music only while it is set, and UnPauseAudio clears it.
        /// </summary>
        private static bool m_ShouldPauseMusic = false;
        /// <summary>
        /// Set by every OnUnityPause; cleared by UnPauseAudio once VOSFX, looping SFX and
        /// voiceovers are resumed.
        /// </summary>
        private static bool m_ShouldPauseVOSFX = false;
        /// <summary>
        /// True from the display of a non-rewarded ad until its dismissal; OnDidDismissInterstitial
        /// ignores dismissals unless it is set.
        /// </summary>
        private static bool m_HasDisplayedNonRewardedAd = false;
        /// <summary>
        /// Set by the close and click callbacks; OnAdDismissed acts only while it is set and then
        /// clears it, so one close or click yields one dismissal report.
        /// </summary>
        private static bool m_DidClickCloseAd = false;
        /// <summary>
        /// Set by OnDidCompleteRewardedVideo and read on dismissal to choose REWARD_SUCCESS over
        /// REWARD_FAILED.
        /// </summary>
        private static bool m_HasCompletedRewardVideo = false;
        /// <summary>
        /// Guards OnDidDismissRewardedVideo so reward results are handled only for a video that was
        /// displayed.
        /// </summary>
        private static bool m_HasDisplayedRewardVideo = false;

        /// <summary>
        /// Lets other code ask whether a non-rewarded ad was displayed and not yet dismissed; there
        /// is no public setter.
        /// </summary>
        public static bool HasDisplayedNonRewardedAd
        {
            get
            {
                return m_HasDisplayedNonRewardedAd;
            }
        }

        /// <summary>
        /// Other code may set this to decide whether the next pause touches music; UnPauseAudio
        /// resets it to false after resuming.
        /// </summary>
        public static bool ShouldPauseMusic
        {
            get { return m_ShouldPauseMusic; }
            set { m_ShouldPauseMusic = value; }
        }
        
        public static bool ShouldPauseVOSFX
        {
            get { return m_ShouldPauseVOSFX; }
            set { m_ShouldPauseVOSFX = value; }
        }

        /// <summary>
        /// Resumes audio, marks m_AdSuccess and sends AD_DISMISSED only when a close or click was
        /// recorded. Because UnPauseAudio clears its flags, a later OnUnityUnpause in the same
        /// sequence leaves audio alone.
        /// </summary>
        public void OnAdDismissed()
        {
            if (m_DidClickCloseAd)
            {
                UnPauseAudio();
                m_DidClickCloseAd = false;
                m_AdSuccess = true;
                AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED);
            }
        }

        /// <summary>
        /// Enables VOSFX pausing on every call, while music pauses only if SetMusicMuteState ran
        /// first. It then stops touch input, pauses the game and disables the Android back button.
        /// </summary>
        public static void OnUnityPause(CBLocation location)
        {
            m_ShouldPauseVOSFX = true;

            SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
            PauseAudio();
            PauseManager.Instance.Pause();
            FlowManager.Instance.IsAndroidBackButtonEnabled = false;
        }

        /// <summary>
        /// Reverses OnUnityPause. Click, close and dismiss callbacks each call it, so it can run
        /// several times per ad; audio is resumed only on the first call because UnPauseAudio
        /// clears its flags.
        /// </summary>
        private static void OnUnityUnpause(CBLocation location)
        {
            SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
            PauseManager.Instance.Resume();
            UnPauseAudio();

            // Invoking an event that has no subscribers throws, hence the null check.
            if (CustomUnPauseAction != null)
            {
                CustomUnPauseAction();
            }

            FlowManager.Instance.IsAndroidBackButtonEnabled = true;
        }

        /// <summary>
        /// Rewarded ads are shown directly. Other ads are shown if the SDK already holds an
        /// interstitial; otherwise one is cached, and OnDidCacheInterstitial shows it once loaded
        /// if nothing else is visible.
        /// </summary>
        protected override void CallService()
        {
            base.CallService();

            CBLocation locationConv = CBLocation.locationFromName(m_AdBeingProcessed.Id);

            if (m_AdType == AdType.Reward)
            {
                Chartboost.showRewardedVideo(locationConv);
            }
            else if (Chartboost.hasInterstitial(locationConv))
            {
                Chartboost.showInterstitial(locationConv);
            }
            else
            {
                Chartboost.cacheInterstitial(locationConv);
            }
        }

        /// <summary>
        /// In this method only rewarded videos are cached ahead of time. If the SDK has none,
        /// caching starts and success arrives later through OnDidCacheRewardedVideo; if one is
        /// ready, or the ad is not a reward, success is reported at once.
        /// </summary>
        protected override void PreLoadAdService(string id)
        {
            base.PreLoadAdService(id);

            CBLocation locationConv = CBLocation.locationFromName(id);

            if (m_AdType == AdType.Reward)
            {
                if (!Chartboost.hasRewardedVideo(locationConv))
                {
                    Chartboost.cacheRewardedVideo(locationConv);
                }
                else
                {
                    m_PreloadSuccess = true;
                    AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_SUCCESS);
                }
            }
            else
            {
                m_PreloadSuccess = true;
                AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_SUCCESS);
            }
        }

        /// <summary>
        /// Each SDK event subscribed here is removed in OnDisable; otherwise the static SDK events
        /// would keep calling a disabled handler.
        /// </summary>
        private void OnEnable()
        {
            Chartboost.didDismissInterstitial += OnDidDismissInterstitial;
            Chartboost.didClickInterstitial += OnDidClickInterstitial;
            Chartboost.didCacheInterstitial += OnDidCacheInterstitial;
            Chartboost.didFailToLoadInterstitial += OnDidFailToLoadInterstitial;
            Chartboost.didPauseClickForConfirmation += OnDidPauseClickForConfirmation;
            Chartboost.didCloseInterstitial += OnDidCloseInterstitial;
            Chartboost.shouldDisplayInterstitial += OnShouldDisplayInterstitial;

            Chartboost.didDismissRewardedVideo += OnDidDismissRewardedVideo;
            Chartboost.didClickRewardedVideo += OnDidClickRewardedVideo;
            Chartboost.didCacheRewardedVideo += OnDidCacheRewardedVideo;
            Chartboost.didFailToLoadRewardedVideo += OnDidFailToLoadRewardedVideo;
            Chartboost.didCloseRewardedVideo += OnDidCloseRewardedVideo;
            Chartboost.didCompleteRewardedVideo += OnDidCompleteRewardedVideo;
            Chartboost.shouldDisplayRewardedVideo += OnShouldDisplayRewardedVideo;

            Chartboost.willDisplayVideo += OnWillDisplayVideo;
        }

        private void OnDisable()
        {
            Chartboost.didDismissInterstitial -= OnDidDismissInterstitial;
            Chartboost.didClickInterstitial -= OnDidClickInterstitial;
            Chartboost.didFailToLoadInterstitial -= OnDidFailToLoadInterstitial;
            Chartboost.didCacheInterstitial -= OnDidCacheInterstitial;
            Chartboost.didPauseClickForConfirmation -= OnDidPauseClickForConfirmation;
            Chartboost.didCloseInterstitial -= OnDidCloseInterstitial;
            Chartboost.shouldDisplayInterstitial -= OnShouldDisplayInterstitial;

            Chartboost.didDismissRewardedVideo -= OnDidDismissRewardedVideo;
            Chartboost.didClickRewardedVideo -= OnDidClickRewardedVideo;
            Chartboost.didCacheRewardedVideo -= OnDidCacheRewardedVideo;
            Chartboost.didFailToLoadRewardedVideo -= OnDidFailToLoadRewardedVideo;
            Chartboost.didCloseRewardedVideo -= OnDidCloseRewardedVideo;
            Chartboost.didCompleteRewardedVideo -= OnDidCompleteRewardedVideo;
            Chartboost.shouldDisplayRewardedVideo -= OnShouldDisplayRewardedVideo;

            Chartboost.willDisplayVideo -= OnWillDisplayVideo;
        }

        /// <summary>
        /// Unpauses, then records the close so OnAdDismissed will report it. The status check skips
        /// OnAdDismissed when AD_DISMISSED was already the last status, for example after a click.
        /// AD_CLOSED_BY_USER is sent in either case.
        /// </summary>
        private void OnDidCloseInterstitial(CBLocation location)
        {
            OnUnityUnpause(location);

            m_DidClickCloseAd = true;

            if (AdvertisementStatusHandler.CurrentAdvertisementService.AdvertisementStatus != AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED)
            {
                OnAdDismissed();
            }

            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CLOSED_BY_USER);
        }

        /// <summary>
        /// Runs for both kinds of ad. For rewarded ads it does the display bookkeeping, including
        /// the pause; for others it only marks the ad as displayed. SetMusicMuteState runs first so
        /// the pause can include music.
        /// </summary>
        private void OnWillDisplayVideo(CBLocation obj)
        {
            SetMusicMuteState();

            if (m_AdType == AdType.Reward)
            {
                OnDidDisplayRewardedVideo(obj);
            }
            else
            {
                m_HasDisplayedNonRewardedAd = true;
            }
        }

        /// <summary>
        /// Returning true lets the SDK go on to display the ad. The flag is reset before each
        /// display. Only Overlay ads are paused and reported as displayed here; other non-rewarded
        /// ads are marked displayed by OnWillDisplayVideo.
        /// </summary>
        private bool OnShouldDisplayInterstitial(CBLocation location)
        {
            m_HasDisplayedNonRewardedAd = false;

            SetMusicMuteState();

            if (m_AdType == AdType.Overlay)
            {
                OnDidDisplayInterstitial(location);
            }

            return true;
        }

        /// <summary>
        /// Resets the displayed flag and records whether music should pause; the display
        /// bookkeeping itself happens in OnWillDisplayVideo.
        /// </summary>
        private bool OnShouldDisplayRewardedVideo(CBLocation location)
        {
            m_HasDisplayedRewardVideo = false;

            SetMusicMuteState();

            return true;
        }

        /// <summary>
        /// Completes the cache path from CallService: a freshly cached interstitial is shown unless
        /// another impression is already visible.
        /// </summary>
        private void OnDidCacheInterstitial(CBLocation location)
        {
            if (!Chartboost.isImpressionVisible())
            {
                Chartboost.showInterstitial(location);
            }
        }

        /// <summary>
        /// A load failure counts as both a failed preload and a failed ad; telemetry records the
        /// location and the error.
        /// </summary>
        private void OnDidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
            m_PreloadFailed = true;

            m_AdFailed = true;
            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_FAILED);

            LogTelemetry("AnnouncementError", location, error);
        }

        /// <summary>
        /// A click leaves the ad, so the game is unpaused and the close is recorded. With the age
        /// gate on, no success is reported here; otherwise AD_DISMISSED is sent, and a following
        /// close can find that status and skip OnAdDismissed.
        /// </summary>
        private void OnDidClickInterstitial(CBLocation location)
        {
            LogTelemetry("AnnouncementTapped", location);

            m_DidClickCloseAd = true;

            OnUnityUnpause(location);

            if (!m_AdBeingProcessed.UseAgeGate)
            {
                m_AdSuccess = true;
                AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED);
            }

        }

        /// <summary>
        /// Acts only for a displayed non-rewarded ad, and clears the flag first so that a repeated
        /// dismissal is ignored.
        /// </summary>
        private void OnDidDismissInterstitial(CBLocation location)
        {
            if (m_HasDisplayedNonRewardedAd)
            {
                m_HasDisplayedNonRewardedAd = false;
                OnUnityUnpause(location);
                OnAdDismissed();
            }
        }

        private void OnDidDisplayInterstitial(CBLocation location)
        {
            OnUnityPause(location);

            m_HasDisplayedNonRewardedAd = true;

            LogTelemetry("AnnouncementServed", location);

            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAYED);
        }

        // https://answers.chartboost.com/en-us/articles/mediation-compliance-tool-age-gate-walkthrough
        private void OnDidPauseClickForConfirmation()
        {
            // AD_PAUSED is reported before the age-gate decision. Ads without the age gate pass it
            // at once; the others show the gate through CBWrapper.ShowAgeGate.
            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_PAUSED);

            if (m_AdBeingProcessed.UseAgeGate)
            {
                CBWrapper.ShowAgeGate();
            }
            else
            {
                Chartboost.didPassAgeGate(true);
            }
        }

        /// <summary>
        /// Clears any completion left over from an earlier video, so only this video's completion
        /// counts.
        /// </summary>
        private void OnDidDisplayRewardedVideo(CBLocation location)
        {
            OnUnityPause(location);

            m_HasCompletedRewardVideo = false;
            m_HasDisplayedRewardVideo = true;

            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAYED);
        }

        /// <summary>
        /// Example: a video that is displayed and watched to the end has both flags set, so
        /// REWARD_SUCCESS is handled; if it is closed early, only the displayed flag is set and
        /// REWARD_FAILED is handled. Both flags are cleared afterwards, so a second dismissal does
        /// nothing.
        /// </summary>
        private void OnDidDismissRewardedVideo(CBLocation location)
        {
            if (m_HasDisplayedRewardVideo)
            {
                OnAdDismissed();
                OnUnityUnpause(location);

                if (!m_HasCompletedRewardVideo)
                {
                    HandleRewardResult(AdRewardInfo.eRewardResult.REWARD_FAILED);
                }
                else
                {
                    HandleRewardResult(AdRewardInfo.eRewardResult.REWARD_SUCCESS);
                }

                m_HasDisplayedRewardVideo = false;
                m_HasCompletedRewardVideo = false;

                AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED);
            }
        }

        /// <summary>
        /// Records the click so the next OnAdDismissed reports, then unpauses the game.
        /// </summary>
        private void OnDidClickRewardedVideo(CBLocation location)
        {
            m_DidClickCloseAd = true;

            OnUnityUnpause(location);
        }

        /// <summary>
        /// Answers the caching that PreLoadAdService started.
        /// </summary>
        private void OnDidCacheRewardedVideo(CBLocation location)
        {
            m_PreloadSuccess = true;

            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_SUCCESS);
        }

        /// <summary>
        /// Also clears the display and completion flags, so a later dismissal callback handles no
        /// reward.
        /// </summary>
        private void OnDidFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
        {
            m_PreloadFailed = true;

            m_AdFailed = true;
            m_HasDisplayedRewardVideo = false;
            m_HasCompletedRewardVideo = false;

            AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_FAILED);
        }

        /// <summary>
        /// Same steps as OnDidCloseInterstitial, but it sends no AD_CLOSED_BY_USER.
        /// </summary>
        private void OnDidCloseRewardedVideo(CBLocation location)
        {
            OnUnityUnpause(location);

            m_DidClickCloseAd = true;

            if (AdvertisementStatusHandler.CurrentAdvertisementService.AdvertisementStatus != AdvertisementService.eAdvertisementServiceStatus.AD_DISMISSED)
            {
                OnAdDismissed();
            }
        }

        /// <summary>
        /// The reward amount is ignored; only completion matters to the result chosen on dismissal.
        /// </summary>
        private void OnDidCompleteRewardedVideo(CBLocation location, int reward)
        {
            m_HasCompletedRewardVideo = true;
        }

        /// <summary>
        /// Logs the event name with the location as its only parameter.
        /// </summary>
        private static void LogTelemetry(string name, CBLocation location)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["location"] = location.ToString();
            LandanoTelemetry.LogEvent(name, dict, false);
        }

        /// <summary>
        /// Same as the overload above, with the impression error added as a second parameter.
        /// </summary>
        private static void LogTelemetry(string name, CBLocation location, CBImpressionError error)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["location"] = location.ToString();
            dict["error"] = error.ToString();
            LandanoTelemetry.LogEvent(name, dict, false);
        }

        /// <summary>
        /// Only ever sets the flag. Music the player has already muted stays outside pause and
        /// resume, so UnPauseAudio does not unmute it.
        /// </summary>
        private void SetMusicMuteState()
        {
            if (!AudioManager.Instance.IsMusicMuted)
            {
                m_ShouldPauseMusic = true;
            }
        }

        /// <summary>
        /// Music is paused and muted, while VOSFX, looping SFX and voiceovers are paused; each
        /// group is handled only while its flag is set.
        /// </summary>
        private static void PauseAudio()
        {
            if (m_ShouldPauseMusic)
            {
                AudioManager.Instance.PauseUIMusic();
                AudioManager.Instance.PauseMusic();
                AudioManager.Instance.MuteMusic(true);
            }

            if (m_ShouldPauseVOSFX)
            {
                AudioManager.Instance.PauseVOSFX();
                AudioManager.Instance.PauseAllLoopingSFX();
                SingletonComponent<VoiceoverManager>.Instance.Pause();
            }
        }

        /// <summary>
        /// Undoes PauseAudio group by group and clears each flag, so a second call in the same
        /// close sequence does nothing.
        /// </summary>
        private static void UnPauseAudio()
        {
            if (m_ShouldPauseMusic)
            {
                AudioManager.Instance.MuteMusic(false);
                AudioManager.Instance.PlayMusic();
                AudioManager.Instance.PlayUIMusic();
                m_ShouldPauseMusic = false;
            }

            if (m_ShouldPauseVOSFX)
            {
                AudioManager.Instance.ResumeVOSFX();
                AudioManager.Instance.ResumeAllLoopingSFX();
                SingletonComponent<VoiceoverManager>.Instance.Resume();
                m_ShouldPauseVOSFX = false;
            }
        }
    }
}
