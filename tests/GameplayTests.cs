/*
 * Plays rounds on the Stage scene through a Host that takes text commands, advances engine time
 * and returns the screen text. Each test builds its round with Round, which launches on the test's
 * own prefs file, optionally picks a car in the menu, then sets the mode and scene and starts the
 * round. Assertions read that screen text and the fields of the player's car, found anew in the
 * loaded scene on each access.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Rounds on the stage as example/ builds it when the menu starts a round.
public class GameplayTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty prefs file; a
    /// second Host on the same path sees what the first saved.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    /// <summary>
    /// Mode 2 is the arena and 1 the highway, as the asserted game types show; chooseCar is a menu
    /// command run before SelectCar, e.g. "negativeCarIndex" wraps from the first car back to
    /// Racer.
    /// </summary>
    Host Round(int mode, string chooseCar = null)
    {
        Host host = new Host(prefs);
        // A zero-length wait runs the launch's setup so the menu exists before the commands below
        // reach it.
        host.Run("wait 0");
        if (chooseCar != null)
        {
            host.Run(chooseCar);
            host.Run("SelectCar");
        }
        host.Run("SelectMode " + mode);
        host.Run("SelectScene Stage");
        host.Run("StartScene");
        // The stage loads after more than 1.5 and under 1.8 seconds, so two seconds is enough for
        // the round to be running.
        host.Run("wait 2");
        return host;
    }

    /// <summary>
    /// Looked up on each use, so after a new Round it is the new scene's car, not the previous one.
    /// </summary>
    static TCS_PlayerHandler Car => Object.FindObjectOfType<TCS_PlayerHandler>();

    [Fact]
    public void RoundStartsInTheSavedModeWithTheSavedCarOnTheGround()
    {
        Round(2, "negativeCarIndex");
        Assert.Equal("Racer(Clone)", Car.name);
        Assert.Equal(TCS_GameplayHandler.GameType.arenaMode, TCS_GameplayHandler.Instance._gameType);
        Assert.True(TCS_GameplayHandler.Instance.gameStarted);
        // Ground top 0 + wheel 0.3 below the body + radius 0.35 + half the suspension 0.1.
        Assert.Equal(0.75f, Car.transform.position.y, 3);
    }

    [Fact]
    public void OverSpeedCoinsBuildUpAndArePaidOnSlowingDownButNotInTheArena()
    {
        Host host = Round(0);
        host.Run("speed 100");
        host.Run("wait 1");
        Assert.Equal(13, Car.overSpeedCoins);
        // Slowing to 30 pays the 13 built-up coins as points and resets the over-speed counter to
        // 0.
        Assert.Contains("coins 13 | over-speed 0 | near misses 0 combo 0 max 0 | points +13", host.Run("speed 30"));

        // In the arena the same speed builds no coins and uses no energy.
        host = Round(2);
        host.Run("speed 100");
        host.Run("wait 1");
        Assert.Equal(0, Car.overSpeedCoins);
        Assert.Equal(100f, Car.totalEnergy);
    }

    [Fact]
    public void EnergyDrainsWithSpeedAndRunningOutPaysAndEndsTheRound()
    {
        Host host = Round(0);
        host.Run("speed 30");
        host.Run("wait 10");
        // Ten seconds at speed 30 use about 12 energy, checked to whole units.
        Assert.Equal(88f, Car.totalEnergy, 0);
        host.Run("speed 100");
        Assert.Contains("started False", host.Run("wait 40"));
        Assert.Contains("game over: OutOfBattery", host.Screen());
        // The over-speed coins built up before the battery ran out were paid at the end.
        Assert.True(Car.totalCoins > 400);
    }

    [Fact]
    public void PickupsPayShowPlayAndDisappear()
    {
        Host host = Round(0);
        // Parallel arrays: the tag at i pays points[i]; 25 + 50 + 100 + 500 = 675.
        int[] points = { 25, 50, 100, 500 };
        string[] tags = { "TwentyFiveCoins", "FiftyCoins", "HundredCoins", "FiveHundredCoins" };
        for (int i = 0; i < tags.Length; i++)
        {
            string shown = host.Run("pickup " + tags[i]);
            Assert.Contains("Playing earnedCoin", shown);
            Assert.Contains("points +" + points[i], shown);
            // Single also checks that exactly one root object carries the tag.
            Assert.False(Engine.roots.Single(g => g.tag == tags[i]).activeSelf);
        }
        Assert.Equal(675, Car.totalCoins);

        // Drains some energy first so the battery pickup can be seen refilling it to 100.
        host.Run("speed 100");
        host.Run("wait 5");
        Assert.Contains("Playing energyBuzz", host.Run("pickup Battery"));
        Assert.Equal(100f, Car.totalEnergy, 0);

        // 675 + 5000 = 5675 coins.
        Assert.Contains("points +5000 | game over: Win", host.Run("pickup MagicBox"));
        Assert.Equal(5675, Car.totalCoins);
    }

    [Fact]
    public void DeadZoneEndsTheRoundAndNothingIsPickedUpOutsideOne()
    {
        Host host = Round(0);
        Assert.Contains("game over: GameOver", host.Run("pickup DeadZone"));
        // The round has ended, so this pickup pays nothing.
        host.Run("pickup HundredCoins");
        Assert.Equal(0, Car.totalCoins);
    }

    [Fact]
    public void NearMissesCountCombosThatResetAfterTwoSeconds()
    {
        Host host = Round(1);
        host.Run("speed 30");
        host.Run("pass");
        // At speed 30 a pass does not count as a near miss.
        Assert.Equal(0, Car.nearMisses);

        host.Run("speed 100");
        host.Run("pass");
        host.Run("pass");
        Assert.Contains("Playing nearMiss", host.Run("pass"));
        Assert.Equal(3, Car.combo);
        // 100 × clamp(combo / 1.5, 1, 20) for combos 1, 2 and 3.
        Assert.Equal(100 + 133 + 200, Car.totalCoins);

        // The combo has gone back to 0 while the near-miss count and the maximum combo stay at 3.
        host.Run("wait 1.7");
        Assert.Contains("near misses 3 combo 0 max 3", host.Screen());
    }

    [Fact]
    public void HardHitOnTrafficEndsAHighwayRoundOnly()
    {
        Host host = Round(1);
        // In the highway a crash of 9 is survived and one of 10 ends the round.
        Assert.Contains("started True", host.Run("crash 9"));
        Assert.Contains("started False", host.Run("crash 10"));
        Assert.Contains("game over: GameOver", host.Screen());

        // The stage round survives a crash of 20.
        host = Round(0);
        Assert.Contains("started True", host.Run("crash 20"));
    }

    [Fact]
    public void RoundCoinsAreKeptWhenTheStageEndsAndTheMenuShowsThem()
    {
        Host host = Round(0);
        host.Run("pickup FiveHundredCoins");
        // Unloading the stage keeps the round's 500 coins in the prefs file, which the next launch
        // on the same path reads.
        Engine.Unload();

        host = new Host(prefs);
        host.Run("wait 0");
        Assert.StartsWith("coins 500 |", host.Screen());
    }

    [Fact]
    public void ProjectorPointsDownTurningWithTheCar()
    {
        Host host = Round(0);
        Vector3 angles = Car.GetComponentInChildren<TCS_ProjectorRotation>().transform.eulerAngles;
        Assert.Equal(90f, angles.x, 2);
        // The projector points down (pitch 90) and faces the car's 30° heading.
        Assert.Equal(30f, angles.y, 2);

        Car.transform.eulerAngles = new Vector3(0, 200, 0);
        // After the car turns to 200°, one zero-length wait is enough for the projector to follow.
        Assert.Contains("projector (90.00, 200.00, 0.00)", host.Run("wait 0"));
    }
}
