using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// Time, number and JSON helpers shared by the managers and the interface.
    /// </summary>
    public static class Helpers
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970 in UTC, so saved times stay valid across time zones.
        /// </summary>
        public static double GetCurrentUnixTimestamp()
        {
            return (DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// "hh:mm:ss". A time already past shows as zero rather than negative.
        /// </summary>
        public static string FormatTimeWithHours(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// "mm:ss", for the countdown of the timed modes.
        /// </summary>
        public static string FormatTimeWithMinutes(int seconds)
        {
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// A tile label fits four characters, so larger powers of two are shown in binary
        /// thousands: 16384 is "16K".
        /// </summary>
        public static string FormatGameNumber(int number)
        {
            if (number < 10000)
            {
                return number.ToString();
            }
            if (number < 1048576)
            {
                return number / 1024 + "K";
            }
            return number / 1048576 + "M";
        }

        /// <summary>
        /// Picks the word form for n in languages with three plural cases: 1 and 21 take form1,
        /// 2 to 4 and 22 take form2, 5 to 20 and 11 to 14 take form5.
        /// </summary>
        public static string PluralForm(int n, string form1, string form2, string form5)
        {
            int n10 = n % 10;
            int n100 = n % 100;
            if (n10 == 1 && n100 != 11)
            {
                return form1;
            }
            if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14))
            {
                return form2;
            }
            return form5;
        }

        /// <summary>
        /// Values may be strings or numbers (a challenge grid), and are kept as text.
        /// </summary>
        public static Dictionary<string, string> DictStringFromJson(string json)
        {
            return DictFromJson(json, value => value.ToString());
        }

        public static string DictStringToJson(Dictionary<string, string> dict)
        {
            return JsonMapper.ToJson(dict);
        }

        public static Dictionary<string, int> DictIntFromJson(string json)
        {
            return DictFromJson(json, value => (int)value);
        }

        public static string DictIntToJson(Dictionary<string, int> dict)
        {
            return JsonMapper.ToJson(dict);
        }

        /// <summary>
        /// An empty string gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, T> DictFromJson<T>(string json, Func<JsonData, T> convert)
        {
            Dictionary<string, T> dict = new Dictionary<string, T>();
            if (!string.IsNullOrEmpty(json))
            {
                JsonData data = JsonMapper.ToObject(json);
                foreach (string key in data.Keys)
                {
                    dict[key] = convert(data[key]);
                }
            }
            return dict;
        }

        /// <summary>
        /// Rolls the number in text from one value to another after a delay, writing it through
        /// format, then calls onComplete.
        /// </summary>
        public static IEnumerator AnimRouletteNumberText(Text text, int from, int to, float duration, float delay, Action onComplete = null, string format = "{0}")
        {
            yield return new WaitForSeconds(delay);

            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                text.text = string.Format(format, from + (int)((to - from) * time / duration));
                yield return null;
            }

            text.text = string.Format(format, to);
            onComplete?.Invoke();
        }
    }
}
