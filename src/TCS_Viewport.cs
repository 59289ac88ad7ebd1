using UnityEngine;
using UnityEngine.UI;

public class TCS_Viewport : MonoBehaviour
{
    private static TCS_Viewport _Instance;

    public Text pointsText;

    #region Singleton

    public static TCS_Viewport Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<TCS_Viewport>();
            }

            return _Instance;
        }
    }

    #endregion

    /// <summary>
    /// Shows the points just earned on the gameplay HUD, e.g. "+25".
    /// </summary>
    public void ShowPoints(int points)
    {
        pointsText.text = "+" + points;
    }
}
