// Stands in for PlayerPrefsX (the ArrayPrefs-style helper script): bools, longs and int arrays kept
// in UnityEngine.PlayerPrefs (a bool as an int 0/1, a long and an int array as text).
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static long GetLong(string key, long defaultValue = 0)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    // Without a stored array: defaultSize entries of defaultValue.
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        string text = PlayerPrefs.GetString(key, null);
        if (text == null)
        {
            int[] fresh = new int[defaultSize];
            for (int i = 0; i < defaultSize; i++) fresh[i] = defaultValue;
            return fresh;
        }
        return text.Length == 0 ? new int[0]
            : Array.ConvertAll(text.Split(','), s => int.Parse(s, CultureInfo.InvariantCulture));
    }

    public static void SetIntArray(string key, int[] value)
    {
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(value, v => v.ToString(CultureInfo.InvariantCulture))));
    }
}
