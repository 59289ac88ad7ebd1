// Stand-in for the Google Mobile Ads interstitial script that the menu scene holds: no network, no ad is
// shown; it prints what it does.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    bool interstitialLoaded;

    public void LoadInterstitial()
    {
        interstitialLoaded = true;
        print("Google Ads: interstitial loaded");
    }

    public void ShowInterstitial()
    {
        print(interstitialLoaded ? "Google Ads: showing the interstitial" : "Google Ads: interstitial is not ready yet");
        interstitialLoaded = false;
    }
}
