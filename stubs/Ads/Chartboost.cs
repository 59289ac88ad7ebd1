// Stand-in for the Chartboost ad SDK: no network, no ad is shown; it prints what it does.
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBLocation { HomeScreen }

    public static class Chartboost
    {
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static bool isInitialized() => true;

        /// <summary>A cached interstitial is there until it is shown.</summary>
        public static void cacheInterstitial(CBLocation location)
        {
            cached.Add(location);
            Debug.Log("Chartboost: interstitial cached for " + location);
        }

        public static bool hasInterstitial(CBLocation location) => cached.Contains(location);

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log(cached.Remove(location) ? "Chartboost: showing the interstitial for " + location : "Chartboost: no interstitial cached for " + location);
        }
    }
}
