// Stands in for the Chartboost Unity SDK (namespace ChartboostSDK): interstitials and rewarded videos.
// Nothing is cached unless a test calls Chartboost.SetCached. As with the SDK, whose callbacks come back
// from the device, every event is raised later: at the first end of a frame (UnityEngine.Engine.FrameEnd)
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
        static readonly Queue<Action> pending = new Queue<Action>();

        // Test side: an ad (with this reward, for rewarded videos) is cached at the location, or no longer is.
        public static void SetCached(CBLocation location, bool isCached = true, int reward = 1)
        {
            if (isCached) cached[location] = reward; else cached.Remove(location);
        }

        public static bool IsCached(CBLocation location) { return cached.ContainsKey(location); }

        // Test side: nothing cached, no event waiting. Handlers stay subscribed.
        public static void Reset() { cached.Clear(); pending.Clear(); }

        public static void cacheInterstitial(CBLocation location)
        {
            if (cached.ContainsKey(location)) Later(() => didCacheInterstitial?.Invoke(location));
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!cached.ContainsKey(location))
            {
                Later(() => didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound));
                return;
            }
            Later(() =>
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
            if (cached.ContainsKey(location)) Later(() => didCacheRewardedVideo?.Invoke(location));
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cached.TryGetValue(location, out int reward))
            {
                Later(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound));
                return;
            }
            Later(() =>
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

        static void Later(Action answer)
        {
            pending.Enqueue(answer);
            UnityEngine.Engine.FrameEnd -= Deliver; // at most one subscription, and again if the engine dropped it
            UnityEngine.Engine.FrameEnd += Deliver;
        }

        static void Deliver()
        {
            // Answers queued while delivering wait for the next frame.
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
        }
    }
}
