using UnityEngine;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// PlayerPrefs has no bool, so a flag is kept as the int 1 or 0.
    /// </summary>
    public static class PlayerPrefsUtility
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
