/*
 * Remotely loaded configuration, read under the key "ValidatedTime", that exposes a single
 * error-margin TimeSpan. When the JSON holds a table under "OfflineGracePeriod", the margin is
 * built from that table's Days, Hours, Minutes and Seconds. Otherwise it falls back to one day.
 */
using System.Collections;
using TelraTia.JsonUtilities;

namespace TelraTia.Utilities
{
    public class ValidatedTimeConfiguration : Configurations.SwrveDynamicConfiguration
    {
        private const string CONFIG_FILENAME = "ValidatedTime";

        private System.TimeSpan m_ErrorMargin = Defaults.ERROR_MARGIN;

        public ValidatedTimeConfiguration() { }

        public System.TimeSpan ErrorMargin
        {
            get { return m_ErrorMargin; }
        }

        protected override string Key
        {
            get { return CONFIG_FILENAME; }
        }

        /// <summary>
        /// A null file or null values keep the current margin, but a file without the nested table
        /// resets the margin to the one-day default.
        /// </summary>
        protected override void LoadFromJsonFile(JSONFile jsonFile)
        {
            if (jsonFile != null)
            {
                var hashtable = jsonFile.Values;
                if (hashtable != null)
                {
                    var timeHashtable = hashtable.GetValue<Hashtable>(Keys.ERROR_MARGIN);
                    m_ErrorMargin = ToTimeSpan(timeHashtable, Defaults.ERROR_MARGIN);
                }
            }
        }

        /// <summary>
        /// Builds the span from four integer fields; for example Days 0, Hours 12, Minutes 30,
        /// Seconds 0 gives 12.5 hours. A null table returns defaultValue.
        /// </summary>
        private static System.TimeSpan ToTimeSpan(Hashtable hashtable, System.TimeSpan defaultValue = default(System.TimeSpan))
        {
            var result = defaultValue;
            if (hashtable != null)
            {
                int days = hashtable.GetValue<int>("Days");
                int hours = hashtable.GetValue<int>("Hours");
                int minutes = hashtable.GetValue<int>("Minutes");
                int seconds = hashtable.GetValue<int>("Seconds");

                result = new System.TimeSpan(days, hours, minutes, seconds);
            }

            return result;
        }

        //
        // Nested classes
        //
        private static class Defaults
        {
            /// <summary>
            /// One day, used before any configuration loads and whenever the nested table is
            /// missing.
            /// </summary>
            public static readonly System.TimeSpan ERROR_MARGIN = new System.TimeSpan(1, 0, 0, 0);
        }

        private static class Keys
        {
            public const string ERROR_MARGIN = "OfflineGracePeriod";
        }
    }
}
