/*
 * Caches player progress in static fields, and every setter writes the new value to PlayerPrefs
 * under its Constants key. Reads come from the cache, which LoadSavedData fills.
 */
using UnityEngine;

public class PlayerData
{
    private static CarControlType _carControlType;
    private static int _carIndex;
    private static int _unlockedCarIndex;
    private static int _collectedTanks;

    /// <summary>
    /// The setters write to PlayerPrefs in memory; GameController saves to storage when the app
    /// pauses.
    /// </summary>
    public static int CollectedTanks { get { return _collectedTanks; }
        set
        {
            _collectedTanks = value;
            PlayerPrefs.SetInt(Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, value);
        }
    }

    /// <summary>
    /// The highest unlocked car index: 0 means only car 0 is playable, and 5 means all six cars
    /// are.
    /// </summary>
    public static int UnlockedCarIndex
    {
        get { return _unlockedCarIndex; }
        set
        {
            _unlockedCarIndex = value;
            PlayerPrefs.SetInt(Constants.UNLOCKED_CAR_SAVE_NAME, _unlockedCarIndex);
        }
    }
    public static int CarIndex
    {
        get { return _carIndex; }
        set
        {
            _carIndex = value;
            PlayerPrefs.SetInt(Constants.CAR_INDEX_SAVE_NAME, _carIndex);
        }
    }

    public static CarControlType ControlType
    {
        get { return _carControlType; }
        set
        {
            _carControlType = value;
            // The control type is stored as its enum integer, so the order of CarControlType
            // members decides what a saved value means.
            PlayerPrefs.SetInt(Constants.CAR_CONTROL_TYPE_SAVE_NAME, (int)_carControlType);
        }
    }

    /// <summary>
    /// Call this before reading any property. Missing keys fall back to control type 0, car 0,
    /// unlocked car 0 and 0 tanks.
    /// </summary>
    public static void LoadSavedData()
    {
        _carControlType = (CarControlType)PlayerPrefs.GetInt(Constants.CAR_CONTROL_TYPE_SAVE_NAME, 0);
        _carIndex = PlayerPrefs.GetInt(Constants.CAR_INDEX_SAVE_NAME, 0);
        _unlockedCarIndex = PlayerPrefs.GetInt(Constants.UNLOCKED_CAR_SAVE_NAME, 0);
        _collectedTanks = PlayerPrefs.GetInt(Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, 0);
    }
}
