// Stand-in for the Chartboost SDK's CBLocation (Chartboost, the ad network, is a package not part of this project):
// a named place in the game where an ad may be shown.
namespace ChartboostSDK
{
    public class CBLocation
    {
        private readonly string m_Name;

        private CBLocation(string name)
        {
            m_Name = name;
        }

        public static CBLocation locationFromName(string name)
        {
            return new CBLocation(name);
        }

        public override string ToString()
        {
            return m_Name;
        }

        public override bool Equals(object obj)
        {
            CBLocation other = obj as CBLocation;
            return other != null && other.m_Name == m_Name;
        }

        public override int GetHashCode()
        {
            return m_Name == null ? 0 : m_Name.GetHashCode();
        }
    }
}
