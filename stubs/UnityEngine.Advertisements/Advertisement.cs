// Stands in for Unity Ads (namespace UnityEngine.Advertisements). No ad is ready unless a test calls
// Advertisement.SetReady; Show then calls back with the set result (Finished by default) on a later frame
// (UnityEngine.Engine.Later), when the ad has closed, as on the device.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool ready;
        static ShowResult result = ShowResult.Finished;

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        // Test side: an ad is ready (or not); showing it ends with this result.
        public static void SetReady(bool isReady, ShowResult showResult = ShowResult.Finished)
        {
            ready = isReady;
            result = showResult;
        }

        // Test side: not initialized, no ad ready.
        public static void Reset()
        {
            isInitialized = false;
            SetReady(false);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult shown = ready ? result : ShowResult.Failed;
            if (options != null && options.resultCallback != null) Engine.Later(() => options.resultCallback(shown));
        }
    }
}
