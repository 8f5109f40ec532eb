// Stand-in for the publisher SDK's analytics (TabTale PSDK): every event is kept in Events and printed
// as "analytics <name> key=value ..." to Engine.Out; nothing is sent anywhere.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class AnalyticsEvent
    {
        public string Name;
        public IDictionary<string, object> Parameters;
    }

    public class AnalyticsService
    {
        /// <summary>
        /// Every event logged since the last Engine.Reset, oldest first.
        /// </summary>
        public readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

        // targets (which analytics back ends) and timed only route the event in the real SDK; here
        // every event is kept and printed alike.
        public void LogEvent(long targets, string eventName, IDictionary<string, object> eventParams, bool timed)
        {
            Events.Add(new AnalyticsEvent { Name = eventName, Parameters = eventParams });

            string line = "analytics " + eventName;
            if (eventParams != null)
            {
                foreach (KeyValuePair<string, object> param in eventParams)
                {
                    line += " " + param.Key + "=" + Format(param.Value);
                }
            }
            Engine.Out.WriteLine(line);
        }

        private static string Format(object value)
        {
            // Transaction events carry nested dictionaries and arrays; print their contents.
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                return "{" + string.Join(",", dictionary.Keys.Cast<object>().Select(key => key + "=" + Format(dictionary[key]))) + "}";
            }
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(",", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }
            return value == null ? "null" : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
