/*
 * Scores a player vehicle during a run and ends the run. While TCS_GameplayHandler reports a
 * started game, Update converts velocity to km/h; in free roam and highway modes it also drains
 * energy and accrues over-speed coins. Highway mode also counts near misses with a combo
 * multiplier, and arena mode does nothing here. Trigger pickups add coins or energy or end the
 * run, and a hard hit on traffic in highway mode ends it too. Earnings collect in totalCoins and
 * are added to the saved "PlayerCoins" total in OnDisable.
 */
using UnityEngine;

public class TCS_PlayerHandler : MonoBehaviour
{
    Rigidbody rigid;
    public float speed;
    /// <summary>
    /// This run's earnings; they are persisted only when OnDisable adds them to PlayerPrefs.
    /// </summary>
    public int totalCoins;
    public int overSpeedCoins;
    /// <summary>
    /// Holds fractional over-speed coins; overSpeedCoins is its ceiling, the amount still waiting
    /// to be paid out.
    /// </summary>
    float overSpeedCoinsFloat;
    /// <summary>
    /// Name of the traffic car currently beside the vehicle on each side, or null; CheckNearMiss
    /// scores when a name is cleared.
    /// </summary>
    string currentTrafficCarNameLeft;
    string currentTrafficCarNameRight;

    //Near Miss
    internal int nearMisses;
    internal int combo;
    internal int maxCombo;
    /// <summary>
    /// Seconds since the last near miss; Update resets combo once this reaches 2.
    /// </summary>
    float comboTime;

    //ENERGY
    public float totalEnergy = 100;
    public float energyConsumption = 2;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        CheckGroundGap();
    }

    void Update()
    {
        // With no gameplay handler, or before the game starts, no speed, energy or score is
        // updated.
        if (!TCS_GameplayHandler.Instance)
            return;

        if (!TCS_GameplayHandler.Instance.gameStarted)
            return;

        // Metres per second to km/h: 20 m/s gives 72.
        speed = rigid.velocity.magnitude * 3.6f;

        switch (TCS_GameplayHandler.Instance._gameType)
        {
            case TCS_GameplayHandler.GameType.freeRoamMode:
                EnergyConsumption();

                // Above the threshold, 10 pending coins accrue per second. On dropping below it,
                // the ceiling is paid out: 3.25 s gives 32.5, which pays 33.
                if (speed >= TCS_Properties.Instance.minimumSpeedForOverSpeed)
                {
                    overSpeedCoinsFloat += Time.deltaTime * 10;
                    overSpeedCoins = Mathf.CeilToInt(overSpeedCoinsFloat);
                }
                else if (overSpeedCoins != 0)
                {
                    totalCoins += Mathf.CeilToInt(overSpeedCoins);
                    TCS_Viewport.Instance.ShowPoints(Mathf.CeilToInt(overSpeedCoins));
                    overSpeedCoins = 0;
                    overSpeedCoinsFloat = 0;
                }

                break;

            case TCS_GameplayHandler.GameType.highwayMode:

                EnergyConsumption();
                CheckNearMiss();

                if (speed >= TCS_Properties.Instance.minimumSpeedForOverSpeed)
                {
                    overSpeedCoinsFloat += Time.deltaTime * 10;
                    overSpeedCoins = Mathf.CeilToInt(overSpeedCoinsFloat);
                }
                else if (overSpeedCoins != 0)
                {
                    totalCoins += Mathf.CeilToInt(overSpeedCoins);
                    TCS_Viewport.Instance.ShowPoints(Mathf.CeilToInt(overSpeedCoins));
                    overSpeedCoins = 0;
                    overSpeedCoinsFloat = 0;
                }

                comboTime += Time.deltaTime;

                if (comboTime >= 2)
                    combo = 0;

                break;

            case TCS_GameplayHandler.GameType.arenaMode:

                break;
        }

    }

    void EnergyConsumption()
    {
        // Drain per second is energyConsumption times speed/60, with Mathf.Lerp clamping the
        // factor to 0..1. At the default 2 and 30 km/h that is 1 unit/s, and from 60 km/h up it is
        // 2 units/s, so a full 100 lasts 50 s. A stopped vehicle drains nothing.
        totalEnergy -= Time.deltaTime * energyConsumption * Mathf.Lerp(0, 1, speed / 60);

        // Running out banks the pending over-speed coins before cutting the controller and engine
        // and reporting OutOfBattery.
        if (totalEnergy < 0)
        {
            totalCoins += Mathf.CeilToInt(overSpeedCoins);
            overSpeedCoins = 0;
            overSpeedCoinsFloat = 0;
            gameObject.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("DisableEngine", SendMessageOptions.DontRequireReceiver);
            TCS_GameplayHandler.Instance.GameOver(TCS_GameplayHandler.GameOverState.OutOfBattery);
        }

        totalEnergy = Mathf.Clamp(totalEnergy, 0, 100);
    }

    void OnTriggerEnter(Collider col)
    {
        // The early return needs a handler that exists and has not started, so with no handler at
        // all, pickups still count.
        if (TCS_GameplayHandler.Instance && !TCS_GameplayHandler.Instance.gameStarted)
            return;
        else
        {
            // Each coin tag adds its fixed amount (25, 50, 100 or 500) and deactivates the pickup
            // so it cannot be taken twice.
            if (col.CompareTag("TwentyFiveCoins"))
            {
                totalCoins += 25;
                TCS_Viewport.Instance.ShowPoints(25);
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.earnedCoin.ToString(), 0f, 0f, .3f, TCS_Properties.Instance.earnedCoin, false, true, true);
            }

            if (col.CompareTag("FiftyCoins"))
            {
                totalCoins += 50;
                TCS_Viewport.Instance.ShowPoints(50);
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.earnedCoin.ToString(), 0f, 0f, .3f, TCS_Properties.Instance.earnedCoin, false, true, true);
            }

            if (col.CompareTag("HundredCoins"))
            {
                totalCoins += 100;
                TCS_Viewport.Instance.ShowPoints(100);
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.earnedCoin.ToString(), 0f, 0f, .3f, TCS_Properties.Instance.earnedCoin, false, true, true);
            }

            if (col.CompareTag("FiveHundredCoins"))
            {
                totalCoins += 500;
                TCS_Viewport.Instance.ShowPoints(500);
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.earnedCoin.ToString(), 0f, 0f, .3f, TCS_Properties.Instance.earnedCoin, false, true, true);
            }

            if (col.CompareTag("Battery"))
            {
                // This can push energy past 100 until the next EnergyConsumption clamps it: 80
                // becomes 113 and then 100.
                totalEnergy += 33f;
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.energyBuzz.ToString(), 0f, 0f, 1f, TCS_Properties.Instance.energyBuzz, false, true, true);
            }

            // Ends the run as GameOver, disabling only the controller.
            if (col.CompareTag("DeadZone"))
            {
                gameObject.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
                if (TCS_GameplayHandler.Instance)
                    TCS_GameplayHandler.Instance.GameOver(TCS_GameplayHandler.GameOverState.GameOver);
            }

            if (col.CompareTag("MagicBox"))
            {
                totalCoins += 5000;
                TCS_Viewport.Instance.ShowPoints(5000);
                col.gameObject.SetActive(false);
                RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.earnedCoin.ToString(), 0f, 0f, .3f, TCS_Properties.Instance.earnedCoin, false, true, true);
                gameObject.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
                if (TCS_GameplayHandler.Instance)
                    TCS_GameplayHandler.Instance.GameOver(TCS_GameplayHandler.GameOverState.Win);
            }
        }
    }

    /// <summary>
    /// Casts 1.25 m rays left and right from the world-space centre of mass. While a ray hits a
    /// non-trigger collider on the traffic layer, that car's name is recorded. A hit on any other
    /// non-trigger collider keeps the previous name. On the first frame the ray hits nothing or
    /// only a trigger, a recorded name counts as one near miss if speed is above the over-speed
    /// threshold. The reward is 100 × combo/1.5 clamped to 1..20: combo 1 gives 100, combo 3 gives
    /// 200, and from combo 30 it caps at 2000.
    /// </summary>
    void CheckNearMiss()
    {
        Debug.DrawRay(transform.TransformPoint(rigid.centerOfMass), -transform.right * 1.25f, Color.white);
        Debug.DrawRay(transform.TransformPoint(rigid.centerOfMass), transform.right * 1.25f, Color.white);

        RaycastHit hit;

        if (Physics.Raycast(transform.TransformPoint(rigid.centerOfMass), -transform.right, out hit, 1.25f) && !hit.collider.isTrigger)
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer(TCS_Properties.Instance.trafficCarsLayer))
                currentTrafficCarNameLeft = hit.transform.name;
        }
        else
        {
            if (currentTrafficCarNameLeft != null)
            {
                if (speed > TCS_Properties.Instance.minimumSpeedForOverSpeed)
                {
                    nearMisses += 1;
                    combo += 1;
                    comboTime = 0;

                    if (maxCombo <= combo)
                        maxCombo = combo;

                    RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.nearMissAudioClip.name, 0f, 0f, .25f, TCS_Properties.Instance.nearMissAudioClip, false, true, true);

                    TCS_Viewport.Instance.ShowPoints((int)(100 * Mathf.Clamp(combo / 1.5f, 1, 20)));
                    totalCoins += (int)(100 * Mathf.Clamp(combo / 1.5f, 1, 20));
                }

                // Cleared even when the vehicle was too slow, so each passing car is judged only
                // once.
                currentTrafficCarNameLeft = null;
            }
        }

        if (Physics.Raycast(transform.TransformPoint(rigid.centerOfMass), transform.right, out hit, 1.25f) && !hit.collider.isTrigger)
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer(TCS_Properties.Instance.trafficCarsLayer))
                currentTrafficCarNameRight = hit.transform.name;
        }
        else
        {
            if (currentTrafficCarNameRight != null)
            {
                if (speed > TCS_Properties.Instance.minimumSpeedForOverSpeed)
                {
                    nearMisses += 1;
                    combo += 1;
                    comboTime = 0;

                    if (maxCombo <= combo)
                        maxCombo = combo;

                    RCC_CreateAudioSource.NewAudioSource(gameObject, TCS_Properties.Instance.nearMissAudioClip.name, 0f, 0f, .25f, TCS_Properties.Instance.nearMissAudioClip, false, true, true);

                    TCS_Viewport.Instance.ShowPoints((int)(100 * Mathf.Clamp(combo / 1.5f, 1, 20)));
                    totalCoins += (int)(100 * Mathf.Clamp(combo / 1.5f, 1, 20));
                }

                currentTrafficCarNameRight = null;
            }
        }
    }

    /// <summary>
    /// Adds this run's earnings to the saved total whenever the component is disabled or destroyed,
    /// including on scene unload.
    /// </summary>
    void OnDisable()
    {
        int storedMoney = PlayerPrefs.GetInt("PlayerCoins");
        PlayerPrefs.SetInt("PlayerCoins", storedMoney + totalCoins);
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.relativeVelocity.magnitude < 10)
            return;

        if (TCS_GameplayHandler.Instance && !TCS_GameplayHandler.Instance.gameStarted)
            return;

        // In highway mode, a hit of at least 10 m/s relative speed on the "TrafficCar" layer banks
        // pending coins, stops the controller and engine, and ends the run.
        if (TCS_GameplayHandler.Instance && TCS_GameplayHandler.Instance._gameType == TCS_GameplayHandler.GameType.highwayMode && col.gameObject.layer == LayerMask.NameToLayer("TrafficCar"))
        {
            totalCoins += Mathf.CeilToInt(overSpeedCoins);
            overSpeedCoins = 0;
            overSpeedCoinsFloat = 0;
            gameObject.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("DisableEngine", SendMessageOptions.DontRequireReceiver);
            TCS_GameplayHandler.Instance.GameOver(TCS_GameplayHandler.GameOverState.GameOver);
        }
    }

    /// <summary>
    /// Uses the first WheelCollider found in children. The vertical gap between pivot and wheel,
    /// plus the wheel radius and half its suspension, is added to the ground point found up to 10 m
    /// below the wheel. With a 0.5 gap, 0.35 radius and 0.2 suspension on ground at 0, the
    /// vehicle's y becomes 0.95. With no hit, the position stays as it was.
    /// </summary>
    void CheckGroundGap()
    {
        WheelCollider wheel = GetComponentInChildren<WheelCollider>();
        float wheelHeightOffset = Vector3.Distance(new Vector3(0, transform.position.y, 0), new Vector3(0, wheel.transform.position.y, 0));

        RaycastHit hit;

        if (Physics.Raycast(wheel.transform.position, -Vector3.up, out hit, 10))
            transform.position = new Vector3(transform.position.x, hit.point.y + wheelHeightOffset + wheel.radius + wheel.suspensionDistance / 2f, transform.position.z);
    }
}
