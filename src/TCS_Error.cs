/*
 * Shows an error message on a panel: ShowError writes the text and activates the panel, and
 * Instance finds the first active TCS_Error in the loaded scene, caching it until that object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TCS_Error : MonoBehaviour
{
    private static TCS_Error _Instance;

    public enum ErrorType { NotEnoughCoins };

    public GameObject errorPanel;
    public Text errorText;

    #region Singleton

    public static TCS_Error Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<TCS_Error>();
            }

            return _Instance;
        }
    }

    #endregion

    public void ShowError(string message, ErrorType errorType)
    {
        errorText.text = message;
        errorPanel.SetActive(true);
    }
}
