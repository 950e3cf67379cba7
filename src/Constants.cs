/// <summary>
/// Holds shared constants: link formats, PlayerPrefs key names, a display format, the car count and
/// the unlock thresholds.
/// </summary>
public static class Constants
{
    public const string APP_URL_Format = "https://play.google.com/store/apps/details?id={0}";

    public const string MORE_GAMES_URL = "https://play.google.com/store/apps/developer?id=Sample%20Studio&hl=ru";

    public const string CAR_CONTROL_TYPE_SAVE_NAME = "cctsn";

    public const string CAR_INDEX_SAVE_NAME = "cisn";

    public const string INFO_SHOW_FORMAT = "{0}/{1}";

    public const int CARS_COUNT = 6;

    /// <summary>
    /// Indexed by car index minus one. For example, car 1 needs 5 tanks and car 5 needs 85; car 0
    /// has no entry.
    /// </summary>
    public static int[] CAR_UNLOCK_POINTS = { 5, 20, 40, 65, 85 };

    public const string UNLOCKED_CAR_SAVE_NAME = "ucsn", COLLECTED_TANKS_COUNT_SAVE_NAME = "ctcsn";

    public static string LOCKED_CAR_TEXT_FORMAT = "Collect {0} Fuel To Unlock!";
}
