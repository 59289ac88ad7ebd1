/*
 * Vehicle catalogue asset, loaded once from Resources under "TCS_PlayerVehicles"; each array index
 * is the vehicle index used by the menu and its PlayerPrefs keys.
 */
using UnityEngine;

public class TCS_PlayerVehicles : ScriptableObject
{

    public static TCS_PlayerVehicles instance;
    public Vehicles[] vehicles;

    public static TCS_PlayerVehicles Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load("TCS_PlayerVehicles") as TCS_PlayerVehicles;

            return instance;
        }
    }

    [System.Serializable]
    public class Vehicles
    {
        public GameObject vehicle;
        [Space()]
        public float price;
        /// <summary>
        /// The vehicle counts as owned from the start, with no purchase needed.
        /// </summary>
        public bool unlocked;
        [Space()]
        public bool selectableForHighway = true;
        public bool selectableForArena = true;
    }


}
