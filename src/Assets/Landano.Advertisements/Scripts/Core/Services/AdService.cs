using System.Collections.Generic;
using Landano.Advertisements.Utilities;

namespace Landano.Advertisements.Services
{
    /// <summary>
    /// The set of variables that keep track of the advertisement service
    /// </summary>
    public struct AdServiceInfo
    {
        /// <summary>
        /// List of locations that the specified service has served, this is a linkedlist since each additional service seen
        /// by the service gets prepended.  This is to determine behvaioral patterns of what services should get
        /// requested at specific locations.
        /// </summary>
        public LinkedList<string> LocationsServed;
        /// <summary>
        /// Last location shown by the specified service
        /// </summary>
        public string LastShownLocation;
        /// <summary>
        /// The Last time (System.DateTime.UtcNow - GetUnixTimestamp - in seconds) where the ad service showed an impression.
        /// </summary>
        public double LastShownTime;
        /// <summary>
        /// The name of the ad service
        /// </summary>
        public string ServiceName;

        /// <summary>
        /// A struct copy of Empty still points at this one LinkedList, so copies share it.
        /// AdvertisementService gives each instance its own copy for that reason. Every copied list
        /// starts as ["DEFAULT"].
        /// </summary>
        public static readonly AdServiceInfo Empty = new AdServiceInfo()
        {
            LocationsServed = new LinkedList<string>(new string[] { "DEFAULT" }),
            LastShownLocation = string.Empty,
            LastShownTime = 0,
            ServiceName = string.Empty
        };
    }

    /// <summary>
    /// Class that will encapsulate an advertisement and combine the information together
    /// </summary>
    public class AdService
    {
        /// <summary>
        /// Priority defaults to 0 when the constructor argument is omitted.
        /// </summary>
        private int m_Priority;
        private string m_ServiceName;
        private AdWrapper m_Advertisement;

        /// <summary>
        /// Constructor for an advertisement service 
        /// </summary>
        /// <param name="serviceName">Name of the ad service</param>
        /// <param name="advertisement">The current ad instance</param>
        /// <param name="priority">Priority of the advertisement</param>
        public AdService(string serviceName, AdWrapper advertisement, int priority = 0)
        {
            m_ServiceName = serviceName;
            m_Advertisement = advertisement;
            m_Priority = priority;
        }

        /// <summary>
        /// Leaves the name and advertisement null and the priority at 0.
        /// </summary>
        public AdService() { }

        /// <summary>
        /// Priority of the advertisement
        /// </summary>
        public int Priority { get { return m_Priority; } }

        /// <summary>
        /// The advertisement being stored by this service
        /// </summary>
        public AdWrapper Advertisement { get { return m_Advertisement; } }

        /// <summary>
        /// Name of the advertisement service
        /// </summary>
        public string ServiceName { get { return m_ServiceName; } }
    }
}
