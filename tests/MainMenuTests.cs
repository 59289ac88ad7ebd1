/*
 * Tests the main menu by launching a Host on a per-test prefs file and sending it the menu's
 * button methods as text commands. Run and Screen return a line such as "coins 0 | showing:
 * backgroundMenu entranceMenu | price  | car -", and the tests match pieces of it, sometimes after
 * splitting on " | ". Several tests launch twice on the same prefs file to check what a launch
 * restores. The engine's state is static, so tests run one at a time and Menu is read from the
 * menu's singleton.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one launch at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The main menu, through the menu scene as example/ builds it; each test is a fresh launch.
public class MainMenuTests
{
    /// <summary>
    /// Fresh per test instance; tests that launch again reuse it to see saved settings, cars and
    /// coins.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    /// <summary>
    /// The zero-length wait runs the launch setup so the menu is built before any command.
    /// </summary>
    Host Launch()
    {
        Host host = new Host(prefs);
        host.Run("wait 0");
        return host;
    }

    static TCS_MenuHandlerMainMenu Menu => TCS_MenuHandlerMainMenu.Instance;

    [Fact]
    public void LaunchSetsUpThenShowsTheInterstitialAndInitialisesAds()
    {
        Host host = Launch();
        Assert.Equal(1.2f, Time.timeScale);
        Assert.Equal(50, Application.targetFrameRate);
        Assert.True(PlayerPrefs.HasKey("PlayerCoins"));
        Assert.Contains("coins 0 | showing: backgroundMenu entranceMenu | price  | car -", host.Screen());
        // The showroom's three cars are instantiated at launch and left inactive.
        Assert.Equal(3, Engine.roots.Count(g => g.name.EndsWith("(Clone)") && !g.activeSelf));

        // After three seconds the launch's interstitial is shown and the other service has one
        // loaded, which AdsCalling then shows.
        string later = host.Run("wait 3");
        Assert.Contains("Chartboost: showing the interstitial", later);
        Assert.Contains("Google Ads: interstitial loaded", later);
        Assert.Contains("Google Ads: showing the interstitial", host.Run("AdsCalling"));
    }

    [Fact]
    public void PanelsShowOneAtATimeAndTheBackgroundToggles()
    {
        Host host = Launch();
        // A panel shown with EnableMenu replaces entranceMenu, while the background is toggled on
        // its own.
        Assert.Contains("showing: backgroundMenu getCoinsMenu |", host.Run("EnableMenu getCoinsMenu"));
        Assert.Contains("showing: getCoinsMenu |", host.Run("DisableBackground"));
        Assert.Contains("showing: backgroundMenu getCoinsMenu |", host.Run("EnableBackground"));

        Assert.Contains("showing: backgroundMenu optionsMenu getCoinsMenu |", host.Run("OptionsMenu"));
        Assert.Contains("showing: backgroundMenu graphicsMenu getCoinsMenu |", host.Run("GraphicsMenu"));
        // Calling GraphicsMenu again hides it, leaving the panel that was there before.
        Assert.Contains("showing: backgroundMenu getCoinsMenu |", host.Run("GraphicsMenu"));
    }

    [Fact]
    public void SoundAndQualitySettingsApplyAndSoundIsRestoredOnTheNextLaunch()
    {
        Host host = Launch();
        // EnableSound toggles: the first call turns sound off with volume 0.
        Assert.Contains("sound soundsOFF volume 0", host.Run("EnableSound"));
        Assert.Contains("quality 2", host.Run("HighGraphics"));
        Assert.Contains("quality 1", host.Run("MedGraphics"));
        Assert.Contains("quality 0", host.Run("LowGraphics"));

        // The second launch on the same prefs file restores sound off, and the next toggle turns
        // it back on.
        host = Launch();
        Assert.Contains("sound soundsOFF volume 0", host.Screen());
        Assert.Contains("sound soundsON volume 1", host.Run("EnableSound"));
    }

    [Fact]
    public void ShowroomBrowsesWithWrapAroundAndShowsEachCarsState()
    {
        Host host = Launch();
        // Three cars wrap: Roadster, then Pickup, then Racer; negativeCarIndex from Roadster gives
        // Racer, and three positive steps from Roadster come back to it.
        Assert.Contains("showroom selectButton showroomCamera | price  | car Roadster(Clone)", host.Run("ShowroomMenu"));
        Assert.Contains("buyThisVehicle showroomCamera | price 3000 | car Racer(Clone)", host.Run("negativeCarIndex"));
        Assert.Contains("car Roadster(Clone)", host.Run("positiveCarIndex"));
        Assert.Contains("buyThisVehicle showroomCamera | price 1000 | car Pickup(Clone)", host.Run("positiveCarIndex"));
        host.Run("positiveCarIndex");
        Assert.Contains("car Roadster(Clone)", host.Run("positiveCarIndex"));

        // Owned, but not selectable for the arena.
        host.Run("positiveCarIndex");
        // EarnVirtualItem true adds 1500 coins, so buying the 1000-coin Pickup succeeds.
        host.Run("EarnVirtualItem true");
        host.Run("BuyVehicle");
        host.Run("SelectMode 2");
        host.Run("negativeCarIndex");
        Assert.Contains("cantSelectThisVehicle showroomCamera | price 1000 | car Pickup(Clone)", host.Run("positiveCarIndex"));
        // After this call the showing part of the screen lists no showroom panel.
        Assert.DoesNotContain("showroom", host.Run("ShowroomMenu").Split(" | ")[1]);
    }

    [Fact]
    public void BuyingTakesThePriceOrSaysHowManyCoinsAreMissing()
    {
        Host host = Launch();
        host.Run("ShowroomMenu");
        host.Run("positiveCarIndex");
        host.Run("EarnVirtualItem false");
        // With 0 coins the whole 1000 price is missing and no ownership key is saved.
        Assert.Contains("error: You have to earn 1000 tokens too.", host.Run("BuyVehicle"));
        Assert.False(PlayerPrefs.HasKey("OwnedCarIndex1"));

        host.Run("EarnVirtualItem true");
        // 1500 earned minus the 1000 price leaves 500, and car index 1 is saved as owned.
        Assert.Contains("coins 500 | showing: backgroundMenu entranceMenu showroom selectButton", host.Run("BuyVehicle"));
        Assert.True(PlayerPrefs.HasKey("OwnedCarIndex1"));
    }

    [Fact]
    public void SelectedCarIsShownOnTheNextLaunch()
    {
        Host host = Launch();
        host.Run("ShowroomMenu");
        host.Run("negativeCarIndex");
        // SelectCar saves Racer, so the next launch on the same prefs file opens the showroom on
        // it.
        host.Run("SelectCar");

        host = Launch();
        Assert.Contains("car Racer(Clone)", host.Run("ShowroomMenu"));
    }

    [Fact]
    public void StartSceneLoadsTheSelectedStageTwoSecondsLater()
    {
        Host host = Launch();
        host.Run("SelectMode 1");
        host.Run("SelectScene Highway");
        host.Run("StartScene");
        // The stage loads between 1.5 and 1.8 seconds after StartScene, and the chosen scene name
        // is saved.
        host.Run("wait 1.5");
        Assert.StartsWith("coins", host.Screen());
        host.Run("wait 0.3");
        Assert.StartsWith("mode highwayMode | started True", host.Screen());
        Assert.Equal("Highway", PlayerPrefs.GetString("SceneIndex"));
    }

    [Fact]
    public void RewardedVideoShowsOnceReadyAndPaysOnlyWhenFinished()
    {
        Host host = Launch();
        // Before the video is ready, ShowRewardedAd changes nothing; after three seconds it is
        // offered.
        Assert.Contains("coins 0 | showing: backgroundMenu entranceMenu |", host.Run("ShowRewardedAd"));
        Assert.Contains("getCashRewardedVideo", host.Run("wait 3"));
        host.Run("ShowRewardedAd");
        Assert.StartsWith("coins 500 |", host.Screen());
        // A finished video pays 1500 (500 to 2000), an unfinished one pays nothing.
        Assert.StartsWith("coins 2000 |", host.Run("EarnVirtualItem true"));
        Assert.StartsWith("coins 2000 |", host.Run("EarnVirtualItem false"));
    }

    [Fact]
    public void ExitShowsChartboostsInterstitialElseGooglesAndQuitsTwoSecondsLater()
    {
        Host host = Launch();
        // Right after launch, Exit shows the launch's interstitial service and the app quits two
        // seconds later.
        Assert.Contains("Chartboost: showing the interstitial", host.Run("Exit"));
        host.Run("wait 2");
        Assert.True(Engine.quit);
        Assert.Equal("(quit)", host.Screen());

        // Once the other service's ad has loaded, Exit shows that one instead, and the app has not
        // quit right after Exit.
        host = Launch();
        host.Run("wait 3");
        Assert.Contains("Google Ads: showing the interstitial", host.Run("Exit"));
        Assert.False(Engine.quit);
    }

    [Fact]
    public void LinksOpenTheStoreAddresses()
    {
        Host host = Launch();
        Assert.Contains("Opening market://details?id=com.example.toonracers", host.Run("RateUsLink"));
        Assert.Contains("Opening https://play.google.com/store/apps/developer?id=Example+Developer", host.Run("MoreAppsLink"));
    }

    [Fact]
    public void ShowroomCameraCirclesItsTargetWithPitchClamped()
    {
        Host host = Launch();
        host.Run("ShowroomMenu");
        Transform camera = Menu.showroomCamera.transform;
        float before = camera.eulerAngles.y;
        host.Run("wait 1");
        // The camera stays 10 units from the spawn point and turns more than 10° in a second.
        Assert.Equal(10f, Vector3.Distance(camera.position, Menu.spawnTransform.position), 3);
        Assert.True(camera.eulerAngles.y > before + 10);

        // A pitch of 120 is clamped to 80 on the next frame.
        Menu.showroomCamera.GetComponent<TCS_OrbitCamera>().y = 120;
        host.Run("wait 0");
        Assert.Equal(80f, Menu.showroomCamera.GetComponent<TCS_OrbitCamera>().y);
    }
}
