/*
 * Stores booleans in PlayerPrefs as the ints 1 and 0. GetBool reads a missing key, or any stored
 * value other than 1, as false, and the overload with a default returns that default unless the
 * key exists.
 */
using UnityEngine;

public class PlayerPrefsX
{
    public PlayerPrefsX()
    {
    }

    public static void SetBool(string name, bool booleanValue)
    {
        PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
    }

    public static bool GetBool(string name)
    {
        return PlayerPrefs.GetInt(name) == 1;
    }

    public static bool GetBool(string name, bool defaultValue)
    {
        if (PlayerPrefs.HasKey(name))
        {
            return GetBool(name);
        }
        return defaultValue;
    }
}
