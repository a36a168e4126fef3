// Stands in for the Chartboost Unity SDK (namespace ChartboostSDK): interstitials and rewarded videos.
// Nothing is cached unless a test calls Chartboost.SetCached. As with the SDK, whose callbacks come back
// from the device, every event is raised later: at the first end of a frame (UnityEngine.Engine.Later)
// after the call.
namespace ChartboostSDK
{
    using System;
    using System.Collections.Generic;

    public enum CBLocation { LevelStart, LevelComplete, ItemStore }

    public enum CBImpressionError { NoAdFound }

    public static class Chartboost
    {
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation> willDisplayVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action didPauseClickForConfirmation;

        // location -> reward of the ad waiting there
        static readonly Dictionary<CBLocation, int> cached = new Dictionary<CBLocation, int>();

        // Test side: an ad (with this reward, for rewarded videos) is cached at the location, or no longer is.
        public static void SetCached(CBLocation location, bool isCached = true, int reward = 1)
        {
            if (isCached) cached[location] = reward; else cached.Remove(location);
        }


        // Test side: nothing cached, no event waiting. Handlers stay subscribed.
        public static void Reset() { cached.Clear(); }

        public static void cacheInterstitial(CBLocation location)
        {
            if (cached.ContainsKey(location)) UnityEngine.Engine.Later(() => didCacheInterstitial?.Invoke(location));
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!cached.ContainsKey(location))
            {
                UnityEngine.Engine.Later(() => didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound));
                return;
            }
            UnityEngine.Engine.Later(() =>
            {
                if (!ShouldDisplay(shouldDisplayInterstitial, location)) return;
                cached.Remove(location);
                didDisplayInterstitial?.Invoke(location);
                didCloseInterstitial?.Invoke(location);
                didDismissInterstitial?.Invoke(location);
            });
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (cached.ContainsKey(location)) UnityEngine.Engine.Later(() => didCacheRewardedVideo?.Invoke(location));
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cached.TryGetValue(location, out int reward))
            {
                UnityEngine.Engine.Later(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound));
                return;
            }
            UnityEngine.Engine.Later(() =>
            {
                if (!ShouldDisplay(shouldDisplayRewardedVideo, location)) return;
                cached.Remove(location);
                willDisplayVideo?.Invoke(location);
                didDisplayRewardedVideo?.Invoke(location);
                didCompleteRewardedVideo?.Invoke(location, reward);
                didCloseRewardedVideo?.Invoke(location);
                didDismissRewardedVideo?.Invoke(location);
            });
        }

        static bool ShouldDisplay(Func<CBLocation, bool> ask, CBLocation location)
        {
            return ask == null || ask(location);
        }

    }
}
