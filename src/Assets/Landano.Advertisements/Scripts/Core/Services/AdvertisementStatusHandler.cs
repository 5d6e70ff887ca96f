using System.Collections.Generic;

namespace Landano.Advertisements.Services
{
    /// <summary>
    /// Class that keeps track of the state of all advertisement services
    /// </summary>
    public static class AdvertisementStatusHandler
    {
        /// <summary>
        /// List of services that are capable of requesting advertisements, implemented as a dictionary for ease of accessibility
        /// instead of implementing an endless possibility of variables that hold references to ad services.
        /// </summary>
        private static Dictionary<string, AdvertisementService> m_AdvertisementServices = new Dictionary<string, AdvertisementService>();

        /// <summary>
        /// Never returns null; it falls back to DEFAULT_SERVICE. Keys are uppercased at creation,
        /// so a match needs CurrentProcessingAdService.ServiceName to be uppercase already.
        /// </summary>
        public static AdvertisementService CurrentAdvertisementService
        {
            get
            {
                AdvertisementService advertisementServiceFound = AdvertisementService.DEFAULT_SERVICE;
                if (AdvertisementHelper.CurrentProcessingAdService != null && m_AdvertisementServices.ContainsKey(AdvertisementHelper.CurrentProcessingAdService.ServiceName))
                {
                    advertisementServiceFound = m_AdvertisementServices[AdvertisementHelper.CurrentProcessingAdService.ServiceName];
                }
                return advertisementServiceFound;
            }
        }

        /// <summary>
        /// Register any object to an advertisement service callback.  This is temporary and will be converted to observable pattern in the future
        /// </summary>
        /// <param name="callback"></param>
        public static void RegisterAdvertisementCallbacks(System.Action<AdvertisementService> callback)
        {
            // Only services that already exist get the callback. CreateAdvertisementServices
            // rebuilds the services, so callbacks must be registered again after it runs.
            List<string> advertisementServiceIDs = new List<string>(m_AdvertisementServices.Keys);
            foreach (var key in advertisementServiceIDs)
            {
                m_AdvertisementServices[key].OnAdStatusReceived += callback;
            }
        }

        /// <summary>
        /// Unregister any object from an advertisement service callback.  This is temporary and will be converted to observable pattern in the future
        /// </summary>
        /// <param name="callback"></param>
        public static void UnRegisterAdvertisementCallbacks(System.Action<AdvertisementService> callback)
        {
            List<string> advertisementServiceIDs = new List<string>(m_AdvertisementServices.Keys);
            foreach (var key in advertisementServiceIDs)
            {
                m_AdvertisementServices[key].OnAdStatusReceived -= callback;
            }
        }

        /// <summary>
        /// Function to create advertisement service objects based on the available keys in the advertisement configuration
        /// </summary>
        public static void CreateAdvertisementServices()
        {
            // Discards existing services together with their served locations, timers and
            // callbacks.
            m_AdvertisementServices.Clear();
            foreach (var entry in AdvertisementHelper.Configuration.ListOfAdServices.Keys)
            {
                // Names are uppercased, so "abc" and "ABC" collapse into one service and the
                // duplicate is skipped.
                string advTypeUppercase = (entry as string).ToUpper();
                if (!m_AdvertisementServices.ContainsKey(advTypeUppercase))
                {
                    m_AdvertisementServices.Add(advTypeUppercase, new AdvertisementService(advTypeUppercase));
                }
            }
        }

        /// <summary>
        /// Function that determines whether or not this location was served by an ad service
        /// </summary>
        /// <param name="location">location that is to be checked against</param>
        /// <param name="servicesToCheck">Services to check against, if the array being passed in is empty, the check will assume every service</param>
        /// <returns></returns>
        public static bool DidShowAdAtLocation(string location, string[] servicesToCheck)
        {
            // An empty array means every service. Names given explicitly must be uppercase to
            // match the keys.
            if (servicesToCheck.Length == 0)
            {
                foreach (var serviceKey in m_AdvertisementServices.Keys)
                {
                    if (CheckIfLocationWasServed(location, serviceKey))
                    {
                        return true;
                    }
                }
            }
            else
            {
	            // Names with no registered service count as not served.
	            foreach( var serviceKey in servicesToCheck )
	            {
	                if( CheckIfLocationWasServed( location, serviceKey ) )
	                {
	                    return true;
	                }
	            }
            }
            return false;
        }

        /// <summary>
        /// Function to stop any advertisement timers currently running by the ad service
        /// </summary>
        public static void StopAdvertisementTimerForAllServices()
        {
            List<string> serviceIds = new List<string>(m_AdvertisementServices.Keys);
            foreach( string serviceId in serviceIds )
            {
                m_AdvertisementServices[serviceId].StopAdvertisementTimer();
            }
        }

        /// <summary>
        /// Function that will check against a specified service if this location was served
        /// </summary>
        /// <param name="location"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        private static bool CheckIfLocationWasServed( string location, string service )
        {
            // Every service's list starts with "DEFAULT", so the location "DEFAULT" reports true
            // for any registered service.
            if( m_AdvertisementServices.ContainsKey( service ) && m_AdvertisementServices[service].ServiceInfo.LocationsServed.Contains( location ) )
            {
                return true;
            }
            return false;
        }
    }
}
