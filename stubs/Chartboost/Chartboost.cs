// Stand-in for the Chartboost SDK's Chartboost component (Chartboost, the ad network, is a package not part of this
// project): a blank ad service. Nothing is fetched: caching an ad succeeds a frame later; showing one calls the display
// callbacks, then a frame later the close callbacks, as if the user closed it at once (a rewarded video is watched to
// the end first). The requests are played by the component the game puts on its "Chartboost" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static event Action<CBLocation> willDisplayVideo;
        public static event Action didPauseClickForConfirmation;

        private static readonly HashSet<CBLocation> s_CachedInterstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> s_CachedRewardedVideos = new HashSet<CBLocation>();
        private static readonly List<Action> s_NextFrame = new List<Action>();
        private static bool s_ImpressionVisible;

        static Chartboost()
        {
            EngineHost.Resetting += Reset;
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            Action[] requests = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (Action request in requests)
            {
                request();
            }
        }

        public static void cacheInterstitial(CBLocation location)
        {
            s_NextFrame.Add(() =>
            {
                s_CachedInterstitials.Add(location);
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            });
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            s_NextFrame.Add(() =>
            {
                s_CachedRewardedVideos.Add(location);
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            });
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return s_CachedInterstitials.Contains(location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return s_CachedRewardedVideos.Contains(location);
        }

        public static bool isImpressionVisible()
        {
            return s_ImpressionVisible;
        }

        public static void showInterstitial(CBLocation location)
        {
            s_NextFrame.Add(() =>
            {
                s_CachedInterstitials.Remove(location);
                if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location))
                {
                    return;
                }
                s_ImpressionVisible = true;
                s_NextFrame.Add(() =>
                {
                    s_ImpressionVisible = false;
                    if (didCloseInterstitial != null) didCloseInterstitial(location);
                    if (didDismissInterstitial != null) didDismissInterstitial(location);
                });
            });
        }

        public static void showRewardedVideo(CBLocation location)
        {
            s_NextFrame.Add(() =>
            {
                s_CachedRewardedVideos.Remove(location);
                if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location))
                {
                    return;
                }
                s_ImpressionVisible = true;
                if (willDisplayVideo != null) willDisplayVideo(location);
                s_NextFrame.Add(() =>
                {
                    s_ImpressionVisible = false;
                    if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0);
                    if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
                    if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
                });
            });
        }

        /// <summary>The game's answer to the parental gate the SDK asked for before following a click.</summary>
        public static void didPassAgeGate(bool pass)
        {
            Debug.Log("Chartboost: age gate " + (pass ? "passed" : "failed"));
        }

        public static void setAutoCacheAds(bool autoCacheAds)
        {
        }

        private static void Reset()
        {
            didDismissInterstitial = null;
            didClickInterstitial = null;
            didCacheInterstitial = null;
            didCloseInterstitial = null;
            shouldDisplayInterstitial = null;
            didFailToLoadInterstitial = null;
            didDismissRewardedVideo = null;
            didClickRewardedVideo = null;
            didCacheRewardedVideo = null;
            didCloseRewardedVideo = null;
            shouldDisplayRewardedVideo = null;
            didFailToLoadRewardedVideo = null;
            didCompleteRewardedVideo = null;
            willDisplayVideo = null;
            didPauseClickForConfirmation = null;
            s_CachedInterstitials.Clear();
            s_CachedRewardedVideos.Clear();
            s_NextFrame.Clear();
            s_ImpressionVisible = false;
        }
    }
}
