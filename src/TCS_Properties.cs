/*
 * Shared settings asset, loaded once from Resources under "TCS_Properties". It holds the audio
 * clips, traffic layer name, over-speed threshold and time scale used by the menu and player
 * scripts.
 */
using UnityEngine;

[System.Serializable]
public class TCS_Properties : ScriptableObject
{
    public static TCS_Properties instance;

    public bool _1MMoneyForTesting;

    [Header("Soundtracks")]
    public AudioClip[] mainMenuClips;
    public AudioClip[] gameplayClipsFreeRoam;
    public AudioClip[] gameplayClipsHighway;

    [Header("Sound FX")]
    public AudioClip buttonClickAudioClip;
    public AudioClip nearMissAudioClip;
    public AudioClip labelSlideAudioClip;
    public AudioClip earnedCoin;
    public AudioClip energyBuzz;
    public AudioClip lowBattery;

    [Header("Other")]
    public string trafficCarsLayer;

    [Header("Unity Ads (Be sure your Unity Ads is enabled in your services. Window --> Services.)")]
    public bool useUnityAdsForContinueTheGame;
    public bool useUnityAdsForFreeCoins;
    /// <summary>
    /// In km/h, compared with the speed the player handler computes from velocity.
    /// </summary>
    public float minimumSpeedForOverSpeed = 60;
    public float timeScale = 1.2f;
    public int freeCoinsAmount = 1000;
    public float coolDownTimeForSecondAd = 60f;//Duration between ad

    public static TCS_Properties Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load("TCS_Properties") as TCS_Properties;

            return instance;
        }
    }
}
