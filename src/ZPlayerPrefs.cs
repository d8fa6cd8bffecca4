using System.Globalization;
using UnityEngine;

/// <summary>
/// The store the game saves its progress in, kept in PlayerPrefs under the keys as given. A
/// missing key reads as 0 or as an empty string.
/// </summary>
public class ZPlayerPrefs
{
    /// <summary>
    /// Takes the game's password and salt; this store keeps its values as they are.
    /// </summary>
    public static void Initialize(string password, string salt)
    {
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static int GetInt(string key, int defaultValue, bool flag)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// Doubles are kept as text, since PlayerPrefs has no double.
    /// </summary>
    public static double GetDouble(string key)
    {
        double value;
        return double.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void SetDouble(string key, double value)
    {
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
