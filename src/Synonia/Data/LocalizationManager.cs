using PririRix.Lang;
using UnityEngine;

namespace Synonia.Data
{
    /// <summary>
    /// The score panel's text lookup; it answers through LangManager so the game keeps one table
    /// of strings.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        public string GetString(string key)
        {
            return LangManager.Instance.Get(key);
        }
    }
}
