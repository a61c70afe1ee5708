/*
 * Saves and reads the player's data in PlayerPrefs, each key prefixed by the game path prefix.
 */
using UnityEngine;

public static class PZ_DatasController
{
    public static int RetrieveIntValue(string prefix, string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(prefix + key, defaultValue);
    }

    public static void SaveIntValue(string prefix, string key, int value)
    {
        PlayerPrefs.SetInt(prefix + key, value);
    }

    public static string RetrieveStringValue(string prefix, string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(prefix + key, defaultValue);
    }

    public static void SaveStringValue(string prefix, string key, string value)
    {
        PlayerPrefs.SetString(prefix + key, value);
    }
}
