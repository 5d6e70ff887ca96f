using System.Collections;
using TelraTia;

namespace Landano.Advertisements.AdConfig
{
    /// <summary>
    /// One advertisement of an ad service's configuration: the ad service's own id for it, its type and the game
    /// locations where it is shown.
    /// </summary>
    public class AdEntry
    {
        #region Keys

        private static class Keys
        {
            public const string ID = "Id";
            public const string TYPE = "Type";
            public const string LOCATION = "Location";
            public const string USE_AGE_GATE = "UseAgeGate";
        }

        #endregion

        public static readonly AdEntry Empty = new AdEntry(string.Empty, string.Empty, new string[0], false);

        private readonly string m_Id;
        private readonly string m_Type;
        private readonly string[] m_Location;
        private readonly bool m_UseAgeGate;

        private AdEntry(string id, string type, string[] location, bool useAgeGate)
        {
            m_Id = id;
            m_Type = type;
            m_Location = location;
            m_UseAgeGate = useAgeGate;
        }

        #region Properties

        /// <summary>
        /// The ad service's name of the advertisement
        /// </summary>
        public string Id { get { return m_Id; } }

        /// <summary>
        /// The name of the advertisement's AdType
        /// </summary>
        public string Type { get { return m_Type; } }

        /// <summary>
        /// The game locations where this advertisement is shown
        /// </summary>
        public string[] Location { get { return m_Location; } }

        /// <summary>
        /// Whether a click on the advertisement asks for the age gate first
        /// </summary>
        public bool UseAgeGate { get { return m_UseAgeGate; } }

        #endregion

        /// <summary>
        /// Reads an entry of the configuration's Locations list
        /// </summary>
        public static AdEntry FromHashtable(Hashtable values)
        {
            if (values == null)
            {
                return Empty;
            }

            string[] location = new string[0];
            ArrayList locations = values[Keys.LOCATION] as ArrayList;
            if (locations != null)
            {
                location = new string[locations.Count];
                for (int i = 0; i < locations.Count; i++)
                {
                    location[i] = (string)locations[i];
                }
            }

            return new AdEntry(values.GetValue(Keys.ID, string.Empty),
                               values.GetValue(Keys.TYPE, AdType.Interstitial.ToString()),
                               location,
                               values.GetValue(Keys.USE_AGE_GATE, false));
        }
    }
}
