using UnityEngine;
using UnityEngine.UI;

public class TCS_GameplayHandler : MonoBehaviour
{
    private static TCS_GameplayHandler _Instance;

    // The same order as the menu's GameType, whose index SelectMode saves to ModeIndex.
    public enum GameType { freeRoamMode, highwayMode, arenaMode };
    public enum GameOverState { GameOver, OutOfBattery, Win };

    internal GameType _gameType;
    internal bool gameStarted;

    public Transform spawnPoint;

    [Header("UI Menus")]
    public GameObject gameOverPanel;
    public Text gameOverText;

    #region Singleton

    public static TCS_GameplayHandler Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<TCS_GameplayHandler>();
            }

            return _Instance;
        }
    }

    #endregion

    void Start()
    {
        _gameType = (GameType)PlayerPrefs.GetInt("ModeIndex");

        // The vehicle chosen by the menu's SelectCar; its OnEnable sets it on the ground.
        Instantiate(TCS_PlayerVehicles.Instance.vehicles[PlayerPrefs.GetInt("SelectedVehicleIndex")].vehicle, spawnPoint.position, spawnPoint.rotation);

        gameStarted = true;
    }

    /// <summary>
    /// Ends the round, so the player's car stops scoring, and shows the state on the game-over panel.
    /// </summary>
    public void GameOver(GameOverState state)
    {
        gameStarted = false;
        gameOverText.text = state.ToString();
        gameOverPanel.SetActive(true);
    }
}
