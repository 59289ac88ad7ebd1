/*
 * Runs the main menu: it switches panels, keeps settings and progress in PlayerPrefs, runs a
 * showroom for browsing and buying vehicles, and triggers ads, scene loading and quitting. Start
 * restores the sound state and the saved vehicle index, then creates one inactive copy of every
 * vehicle in TCS_PlayerVehicles at spawnTransform; SpawnCar later shows only the copy at
 * vehicleIndex. Coins live only under the PlayerPrefs key "PlayerCoins" and are redrawn each
 * frame. The mode set by SelectMode decides which owned vehicles SpawnCar lets the player select,
 * and StartScene loads the scene name stored by SelectScene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using ChartboostSDK;

public class TCS_MenuHandlerMainMenu : MonoBehaviour
{
    /// <summary>
    /// Filled by Instance, which searches the scene with FindObjectOfType while it is null, so
    /// Instance is null when no menu handler exists.
    /// </summary>
    private static TCS_MenuHandlerMainMenu _Instance;


    public enum GameType { freeRoamMode, highwayMode, arenaMode };
    /// <summary>
    /// Stays at freeRoamMode, the first enum value, until SelectMode sets it; only SpawnCar reads
    /// it.
    /// </summary>
    GameType _gameType;

    [Header("UI Texts")]
    public Text coinsText;
    public Text priceText;

    [Header("UI Menus")]
    public GameObject backgroundMenu;
    public GameObject entranceMenu;
    public GameObject optionsMenu;
    public GameObject graphicsMenu;
    public GameObject gameTypeMenu;
    public GameObject selectVehicleMenu;
    public GameObject showroom;
    public GameObject freeRideStagesMenu;
    public GameObject parkingStagesMenu;
    public GameObject getCoinsMenu;
    public GameObject loadingMenu;
    public GameObject getCashRewardedVideo;

    [Header("UI Buttons")]
    public GameObject selectButton;
    public GameObject cantSelectThisVehicle;
    public GameObject buyThisVehicle;

    [Header("UI Bools")]
    public bool optionsMenuOn;
    public bool graphicsMenuOn;
    public bool showroomMenuOn;
    public bool soundsOn;

    [Header("UI Sprites")]
    public Image soundSprite;
    public Sprite soundsONSprite;
    public Sprite soundsOFFSprite;
    public GameObject showroomCamera;

    public Transform spawnTransform;
    /// <summary>
    /// Filled in Start so that entry i is the instance of TCS_PlayerVehicles.Instance.vehicles[i];
    /// vehicleIndex addresses both lists.
    /// </summary>
    List<GameObject> spawnedPlayerVehicles = new List<GameObject>();

    /// <summary>
    /// Loaded from "SelectedVehicleIndex", which gives 0 when the key is absent, and wrapped into
    /// 0..Count-1 by positiveCarIndex and negativeCarIndex.
    /// </summary>
    internal int vehicleIndex;

    private string placementId = "rewardedVideo"; //For Unity Ads

    #region Singleton

    public static TCS_MenuHandlerMainMenu Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<TCS_MenuHandlerMainMenu>();
            }

            return _Instance;
        }
    }

    #endregion

    /// <summary>
    /// Read from PlayerPrefs on every access, giving 0 when the key is absent; all writes go
    /// straight through PlayerPrefs.SetInt.
    /// </summary>
    public int playerCoins
    {
        get
        {
            return PlayerPrefs.GetInt("PlayerCoins");
        }
    }




    void Awake()
    {

        // Caching the home-screen interstitial here gives it time to load before CallChartboost
        // shows it two seconds after Start.
        Chartboost.cacheInterstitial(CBLocation.HomeScreen);
        print("Chartboost Is Initialized " + Chartboost.isInitialized());
        print("Chartboost Has Interstitial " + Chartboost.hasInterstitial(CBLocation.HomeScreen));
    }

    void CallChartboost()
    {
        Chartboost.showInterstitial(CBLocation.HomeScreen);
    }

    void Start()
    {

        // Both delays run in scaled time, and Time.timeScale is changed just below, so with a
        // timeScale of 1.2 the 2 s Invoke fires after about 1.67 real seconds.
        Invoke("CallChartboost", 2f);
        StartCoroutine("InitializeUnityAds", 3f);

        Time.timeScale = TCS_Properties.Instance.timeScale;
        Application.targetFrameRate = 50;

        showroomCamera.SetActive(false);

        vehicleIndex = PlayerPrefs.GetInt("SelectedVehicleIndex");

        if (!PlayerPrefs.HasKey("PlayerCoins"))
            PlayerPrefs.SetInt("PlayerCoins", 0);

        // PlayerVolume 0 means sound on and 1 means muted. On the first run only the key and flag
        // are set, so the listener volume and sprite stay as the scene has them.
        if (!PlayerPrefs.HasKey("PlayerVolume"))
        {
            PlayerPrefs.SetInt("PlayerVolume", 0);
            soundsOn = true;
        }
        else if (PlayerPrefs.GetInt("PlayerVolume") == 0)
        {
            AudioListener.volume = 1;
            soundSprite.sprite = soundsONSprite;
            soundsOn = true;
        }
        else
        {
            AudioListener.volume = 0;
            soundSprite.sprite = soundsOFFSprite;
            soundsOn = false;
        }

        // Each vehicle is created once here, so browsing only toggles active state;
        // DontRequireReceiver keeps SendMessage from logging an error on a vehicle with no
        // DisableController method.
        for (int i = 0; i < TCS_PlayerVehicles.Instance.vehicles.Length; i++)
        {
            GameObject instPlayer = Instantiate(TCS_PlayerVehicles.Instance.vehicles[i].vehicle, spawnTransform.position, spawnTransform.rotation);
            instPlayer.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
            instPlayer.SetActive(false);
            spawnedPlayerVehicles.Add(instPlayer);
        }
    }

    /// <summary>
    /// When ads are not ready, this waits time seconds, calls Advertisement.Initialize and starts a
    /// fresh copy of itself with a 3 s wait, so the check repeats until ads are ready. Every run,
    /// ready or not, then calls LoadInterstitial on the first GoogleMobileAdsDemoScript in the
    /// scene.
    /// </summary>
    IEnumerator InitializeUnityAds(float time)
    {


        if (!Advertisement.IsReady())
        {
            print("Initializing Unity ads");
            yield return new WaitForSeconds(time);
            Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
            StartCoroutine("InitializeUnityAds", 3f);

        }

        FindObjectOfType<GoogleMobileAdsDemoScript>().LoadInterstitial();

    }

    void Update()
    {
        DisplayingUI();
        // The rewarded-video button is shown only while the rewarded ad is ready, and this is checked
        // every frame.
        if (Advertisement.IsReady(placementId))
        {
            getCashRewardedVideo.SetActive(true);
        }
        else
        {
            getCashRewardedVideo.SetActive(false);
        }

    }

    /// <summary>
    /// Hides the nine main panels and then shows activeMenu, so when activeMenu is one of them it
    /// is the only one left visible; backgroundMenu, showroom and the reward button keep their
    /// state.
    /// </summary>
    public void EnableMenu(GameObject activeMenu)
    {
        entranceMenu.SetActive(false);
        optionsMenu.SetActive(false);
        graphicsMenu.SetActive(false);
        gameTypeMenu.SetActive(false);
        selectVehicleMenu.SetActive(false);
        freeRideStagesMenu.SetActive(false);
        parkingStagesMenu.SetActive(false);
        getCoinsMenu.SetActive(false);
        loadingMenu.SetActive(false);

        activeMenu.SetActive(true);

    }

    public void AdsCalling()
    {
        FindObjectOfType<GoogleMobileAdsDemoScript>().ShowInterstitial();
    }

    /// <summary>
    /// The optionsMenuOn flag, not the panel's active state, picks the branch; opening options also
    /// closes graphics, and GraphicsMenu does the reverse, so these toggles never leave both open.
    /// </summary>
    public void OptionsMenu()
    {
        if (!optionsMenuOn)
        {
            optionsMenu.SetActive(true);
            optionsMenuOn = true;
            graphicsMenu.SetActive(false);
            graphicsMenuOn = false;
        }
        else
        {
            optionsMenu.SetActive(false);
            optionsMenuOn = false;
        }
    }

    public void GraphicsMenu()
    {
        if (!graphicsMenuOn)
        {
            graphicsMenu.SetActive(true);
            graphicsMenuOn = true;
            optionsMenu.SetActive(false);
            optionsMenuOn = false;
        }
        else
        {
            graphicsMenu.SetActive(false);
            graphicsMenuOn = false;
        }
    }

    /// <summary>
    /// This toggles rather than only enabling: it flips the stored PlayerVolume between 0 and 1 and
    /// applies the matching volume, sprite and soundsOn at once.
    /// </summary>
    public void EnableSound()
    {
        if (PlayerPrefs.GetInt("PlayerVolume") == 0)
        {
            PlayerPrefs.SetInt("PlayerVolume", 1);
            AudioListener.volume = 0;
            soundSprite.sprite = soundsOFFSprite;
            soundsOn = false;
        }
        else
        {
            PlayerPrefs.SetInt("PlayerVolume", 0);
            AudioListener.volume = 1;
            soundSprite.sprite = soundsONSprite;
            soundsOn = true;
        }
    }

    public void EnableBackground()
    {
        backgroundMenu.SetActive(true);
    }

    public void DisableBackground()
    {
        backgroundMenu.SetActive(false);
    }

    /// <summary>
    /// Toggles the showroom panel and its camera together; opening it calls SpawnCar, so the shown
    /// vehicle and its buttons match the current mode.
    /// </summary>
    public void ShowroomMenu()
    {
        if (!showroomMenuOn)
        {
            showroom.SetActive(true);
            showroomMenuOn = true;
            showroomCamera.SetActive(true);
            SpawnCar();
        }
        else
        {
            showroom.SetActive(false);
            showroomMenuOn = false;
            showroomCamera.SetActive(false);
        }
    }

    public void SelectCar()
    {
        PlayerPrefs.SetInt("SelectedVehicleIndex", vehicleIndex);
    }

    #region Selecting
    /// <summary>
    /// The value is a scene name even though the key says index; StartSceneAfterDelay passes it to
    /// SceneManager.LoadScene.
    /// </summary>
    public void SelectScene(string selectedSceneName)
    {
        PlayerPrefs.SetString("SceneIndex", selectedSceneName);
    }

    /// <summary>
    /// Stores the index and mirrors it into _gameType; values other than 0, 1 or 2 are still stored
    /// but leave _gameType unchanged.
    /// </summary>
    public void SelectMode(int selectedModeIndex)
    {
        PlayerPrefs.SetInt("ModeIndex", selectedModeIndex);

        switch (selectedModeIndex)
        {
            case 0:
                _gameType = GameType.freeRoamMode;
                break;
            case 1:
                _gameType = GameType.highwayMode;
                break;
            case 2:
                _gameType = GameType.arenaMode;
                break;
        }
    }

    public void StartScene()
    {
        Invoke("StartSceneAfterDelay", 2f);
    }

    void StartSceneAfterDelay()
    {
        SceneManager.LoadScene(PlayerPrefs.GetString("SceneIndex"));
    }
    #endregion

    #region UI Display
    public void DisplayingUI()
    {
        if (coinsText.text != playerCoins.ToString())
        {
            coinsText.text = playerCoins.ToString();
        }
    }
    #endregion

    #region Graphics
    /// <summary>
    /// Levels 0, 1 and 2 are the first three entries in the project's quality settings list.
    /// </summary>
    public void LowGraphics()
    {
        QualitySettings.SetQualityLevel(0);
    }

    public void MedGraphics()
    {
        QualitySettings.SetQualityLevel(1);
    }

    public void HighGraphics()
    {
        QualitySettings.SetQualityLevel(2);
    }
    #endregion

    #region Unity Ads

    public void EarnVirtualItem(bool successful)
    {
        if (successful)
            PlayerPrefs.SetInt("PlayerCoins", playerCoins + 1500);
        else; // nothing to do - ad failed.
    }

    #endregion

    #region Buying Vehicles

    /// <summary>
    /// Shows only the vehicle at vehicleIndex, then sets the buttons, with Select visible by
    /// default. An owned vehicle (an "OwnedCarIndex" key for its index, or unlocked in the asset)
    /// swaps Select for the cannot-select notice when the mode forbids it: for example, in
    /// arenaMode a vehicle with selectableForArena false. Free roam forbids none. A vehicle not
    /// owned shows Buy with its price instead.
    /// </summary>
    public void SpawnCar()
    {
        for (int i = 0; i < spawnedPlayerVehicles.Count; i++)
            spawnedPlayerVehicles[i].SetActive(false);

        spawnedPlayerVehicles[vehicleIndex].SetActive(true);
        buyThisVehicle.SetActive(false);
        selectButton.SetActive(true);
        cantSelectThisVehicle.SetActive(false);

        if (PlayerPrefs.HasKey("OwnedCarIndex" + vehicleIndex) || TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].unlocked)
        {
            if (_gameType == GameType.arenaMode && !TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].selectableForArena)
            {
                cantSelectThisVehicle.SetActive(true);
                selectButton.SetActive(false);
            }
            if (_gameType == GameType.highwayMode && !TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].selectableForHighway)
            {
                cantSelectThisVehicle.SetActive(true);
                selectButton.SetActive(false);
            }

            buyThisVehicle.SetActive(false);
        }
        else
        {
            buyThisVehicle.SetActive(true);
            selectButton.SetActive(false);
            cantSelectThisVehicle.SetActive(false);
            priceText.text = TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].price.ToString();
        }
    }

    public void positiveCarIndex()
    {
        // Wraps forward: with four vehicles, index 3 goes to 0.
        if (vehicleIndex < spawnedPlayerVehicles.Count - 1)
            vehicleIndex += 1;
        else
            vehicleIndex = 0;

        SpawnCar();
    }

    public void negativeCarIndex()
    {
        // Wraps backward: with four vehicles, index 0 goes to 3.
        if (vehicleIndex > 0)
            vehicleIndex -= 1;
        else
            vehicleIndex = spawnedPlayerVehicles.Count - 1;

        SpawnCar();
    }


    // BUY VEHICLE BUTTON WITH VIRTUAL CURRENCY
    public void BuyVehicle()
    {

        // The float price is compared as is but truncated by the int cast when subtracted, so a
        // price of 999.5 with 1000 coins passes and leaves 1 coin.
        if (playerCoins >= TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].price)
        {
            // SpawnCar only checks that the key exists, so the stored value 1 itself is never
            // read.
            PlayerPrefs.SetInt("OwnedCarIndex" + vehicleIndex, 1);
            PlayerPrefs.SetInt("PlayerCoins", playerCoins - (int)TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].price);
            SpawnCar();
        }
        else
        {
            // The shortfall is price minus coins: a 5000 price with 1200 coins reports 3800.
            TCS_Error.Instance.ShowError("You have to earn " + (TCS_PlayerVehicles.Instance.vehicles[vehicleIndex].price - playerCoins).ToString() + " tokens too. Or You Can Earn Coins By Pressing GetCoins Button", TCS_Error.ErrorType.NotEnoughCoins);
        }

    }

    #endregion

    #region Unity Ads ShowRewardedAd
    /// <summary>
    /// Shows the placement whether or not it is ready, only logging readiness; the outcome arrives
    /// in HandleShowResult.
    /// </summary>
    public void ShowRewardedAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        Debug.Log(Advertisement.IsReady(placementId));
        Advertisement.Show(placementId, options);
    }

    void HandleShowResult(ShowResult result)
    {
        // Only a finished ad pays, adding 500 coins and updating the text at once; skipped and
        // failed ads grant nothing.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                var amount = PlayerPrefs.GetInt("PlayerCoins");
                amount += 500;
                PlayerPrefs.SetInt("PlayerCoins", amount);

                coinsText.text = amount + "";
                break;

            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;

            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
    #endregion

    #region QuitApplication Logic with Admob

    /// <summary>
    /// Shows the cached Chartboost interstitial when one is ready, otherwise asks
    /// GoogleMobileAdsDemoScript for one. It quits 2 s of scaled time later whether or not an ad
    /// appeared.
    /// </summary>
    public void Exit()
    {
        if (Chartboost.isInitialized() && Chartboost.hasInterstitial(CBLocation.HomeScreen))
        {
            Chartboost.showInterstitial(CBLocation.HomeScreen);
        }
        else
        {
            FindObjectOfType<GoogleMobileAdsDemoScript>().ShowInterstitial();

        }

        Invoke("Applicationquit", 2f);

    }

    void Applicationquit()
    {
        Application.Quit();

    }

    #endregion

    #region Links

    public void RateUsLink()
    {
        Application.OpenURL("market://details?id=com.example.toonracers");
    }

    public void MoreAppsLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Developer");
    }

    #endregion
}
