// Stand-in for Unity Ads: no network, no ad is shown; it prints what it does. Not ready before
// Initialize, ready after; Show answers Finished when ready and Failed when not.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
            Debug.Log("Unity Ads: initialized " + gameId);
        }

        public static bool IsReady() => initialized;
        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: " + (initialized ? "showing " : "not ready to show ") + placementId);
            options.resultCallback?.Invoke(initialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
