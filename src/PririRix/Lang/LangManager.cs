using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PririRix.Lang
{
    /// <summary>
    /// The game's texts by key. English is the only language shipped; its strings live in en.json,
    /// built into the game assembly.
    /// </summary>
    public class LangManager : Singleton<LangManager>
    {
        private const string ResourceName = "PririRix.Lang.en.json";

        private Dictionary<string, string> strings;

        public event Action<LangManager> OnChangeLanguage;

        /// <summary>
        /// An unknown key comes back as itself, so a missing text shows its key instead of nothing.
        /// </summary>
        public string Get(string key)
        {
            // Read on first use rather than in Awake: TweenText and others may ask before this
            // component's Awake has run.
            if (strings == null)
            {
                strings = Load();
            }

            string text;
            return key != null && strings.TryGetValue(key, out text) ? text : key;
        }

        private static Dictionary<string, string> Load()
        {
            using (Stream stream = typeof(LangManager).Assembly.GetManifestResourceStream(ResourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonMapper.ToObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
        }
    }
}
