using Landano.Advertisements.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Landano.Advertisements.Services
{
    /// <summary>
    /// Wrapper class that will handle encapsulating an AdService.  All actions to the AdService go through here
    /// </summary>
    public class AdvertisementService
    {
        /// <summary>
        /// The overall status of the advertisement service. This will determine which services to reach out to in order to request advertisements
        /// </summary>
        public enum eAdvertisementServiceStatus
        {
            /// <summary>
            /// Default status of the advertisement service when it is not ready to request advertisements
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// Advertisement service has sent a request to cache an advertisement
            /// </summary>
            AD_CACHE_REQUESTED,
            /// <summary>
            /// Advertisement service has sent a request to display an advertisement
            /// </summary>
            AD_DISPLAY_REQUESTED,
            /// <summary>
            /// Advertisement service has timed out the show an advertisement request
            /// </summary>
            AD_DISPLAY_TIME_OUT,
            /// <summary>
            /// Advertisement service has made a display impression
            /// </summary>
            AD_DISPLAYED,
            /// <summary>
            /// Advertisement service has recognized that the user has closed the advertisement
            /// </summary>
            AD_CLOSED_BY_USER,
            /// <summary>
            /// Advertisement service has failed to display an advertisement
            /// </summary>
            AD_DISPLAY_FAILED,
            /// <summary>
            /// Advertisement view has dismissed an impression
            /// </summary>
            AD_DISMISSED,
            /// <summary>
            /// Advertisement service has cached an advertisement
            /// </summary>
            AD_CACHE_SUCCESS,
            /// <summary>
            /// Advertisement service has failed to cache an advertisement
            /// </summary>
            AD_CACHE_FAILED,
            /// <summary>
            /// Advertisement service has timed out the request to cache an advertisement
            /// </summary>
            AD_CACHE_TIME_OUT,
            /// <summary>
            /// Advertisement service has recognized that the user has clicked on an advertisement
            /// </summary>
            AD_CLICKED_BY_USER,
            /// <summary>
            /// Advertisement service has recognized that the application paused
            /// </summary>
            AD_PAUSED,
            /// <summary>
            /// Advertisement service has recognized that the video playback is running
            /// </summary>
            AD_PLAYING,
            /// <summary>
            /// Advertisement service has recognized that the video playback has stopped
            /// </summary>
            AD_STOPPED,
            /// <summary>
            /// Advertisement service has recognized that reward playback is completed successfully
            /// </summary>
            AD_REWARD_RECEIVED,
            /// <summary>
            /// Advertisement Service has completed the request cache check
            /// </summary>
            AD_STATUS_CHECK
        }

        public const string DEFAULT_SERVICE_NAME = "DEFAULT";

        /// <summary>
        /// Fallback returned by AdvertisementStatusHandler.CurrentAdvertisementService when no
        /// registered service matches. It is a single shared instance, so timeouts with no matching
        /// service all report their status here.
        /// </summary>
        public static readonly AdvertisementService DEFAULT_SERVICE = new AdvertisementService(DEFAULT_SERVICE_NAME)
        {
            m_AdvertisementStatus = eAdvertisementServiceStatus.UNKNOWN,
            m_AdvertisementProcessed = AdConfig.AdEntry.Empty,
            m_AdvertisementServiceTimer = new AdvertisementTimerTracker()
        };

        private eAdvertisementServiceStatus m_AdvertisementStatus;
        private AdConfig.AdEntry m_AdvertisementProcessed;
        private AdvertisementTimerTracker m_AdvertisementServiceTimer;

        /// <summary>
        /// Variable to store the status updates received in the advertisement service
        /// </summary>
        public AdServiceInfo ServiceInfo = AdServiceInfo.Empty;

        public AdvertisementService(string serviceName)
        {
            ServiceInfo.ServiceName = serviceName;
            // ServiceInfo starts as a copy of Empty that shares Empty's list. Without this new
            // list, every service would prepend into one static list. Each service's list starts
            // as ["DEFAULT"].
            ServiceInfo.LocationsServed = new LinkedList<string>(AdServiceInfo.Empty.LocationsServed);
        }

        /// <summary>
        /// Temporary callback for when an ad service receives a status update, will be deprecated
        /// </summary>
        private event System.Action<AdvertisementService> m_OnAdStatusReceived = (AdvertisementService service) => { };
        public event System.Action<AdvertisementService> OnAdStatusReceived
        {
            add
            {
                // Removing before adding keeps each handler registered at most once. Registering
                // the same callback repeatedly therefore never makes it fire twice. Removing an
                // absent handler does nothing.
                m_OnAdStatusReceived -= value;
                m_OnAdStatusReceived += value;
            }
            remove { m_OnAdStatusReceived -= value; }
        }

        public eAdvertisementServiceStatus AdvertisementStatus { get { return m_AdvertisementStatus; } }

        /// <summary>
        /// Function to allow the specific ad service to be able to send over its status update
        /// </summary>
        /// <param name="status">Current status of the ad service</param>
        public void SendServiceStatus(eAdvertisementServiceStatus status)
        {
            // Stored before dispatch, so handlers read the new status from AdvertisementStatus.
            m_AdvertisementStatus = status;

            switch (m_AdvertisementStatus)
            {
                case eAdvertisementServiceStatus.AD_DISPLAYED:
                    {
                        // Moves the shown location to the front, so each location appears at most
                        // once, newest first. Example: [B, A, DEFAULT] with A shown becomes [A, B,
                        // DEFAULT], and with C shown becomes [C, B, A, DEFAULT].
                        var foundNode = ServiceInfo.LocationsServed.Find(AdvertisementHelper.LocationBeingShown);
                        if (foundNode == null)
                        {
                            foundNode = new LinkedListNode<string>(AdvertisementHelper.LocationBeingShown);
                        }
                        else if (ServiceInfo.LocationsServed.Contains(AdvertisementHelper.LocationBeingShown))
                        {
                            ServiceInfo.LocationsServed.Remove(foundNode);
                        }
                        // AddFirst rejects a node that still belongs to a list, which is why an
                        // existing node is removed first.
                        ServiceInfo.LocationsServed.AddFirst(foundNode);                    
                        ServiceInfo.LastShownLocation = ServiceInfo.LocationsServed.First.Value;
                        // Whole seconds since the Unix epoch, with the fraction truncated.
                        ServiceInfo.LastShownTime = AdUtils.GetUnixTimestamp();
                        // A display arrived, so the pending timeout must not fire and report a
                        // time-out afterwards.
                        StopAdvertisementTimer();
                    }
                    break;
            }

            // Raised for every status, not only AD_DISPLAYED. The event starts with an empty
            // handler that callers cannot remove, so it is never null here.
            m_OnAdStatusReceived(this);
        }

        /// <summary>
        /// Starts the advertisement timer
        /// </summary>
        public void StartAdvertisementTimer(AdvertisementTimerTracker.eTimerType timerType)
        {
            // Instances built through the constructor have no tracker until the first start. Only
            // DEFAULT_SERVICE sets one up front.
            if (m_AdvertisementServiceTimer == null)
            {
                m_AdvertisementServiceTimer = new AdvertisementTimerTracker();
            }

            // One pending request per service. A second start is only logged and keeps the first
            // timer's type and duration.
            if (m_AdvertisementServiceTimer.IsRunning == false)
            {
                m_AdvertisementServiceTimer.StartTimer(timerType);
            }
            else { Debug.Log(DebugLogChannel.Advertisement, "An advertisement attempt is already running and is still awaiting a response"); }
        }

        /// <summary>
        /// Stops the advertisement timer that is waiting for a response from an advertisement service
        /// </summary>
        public void StopAdvertisementTimer()
        {
            // Does nothing when no timer was ever started.
            if (m_AdvertisementServiceTimer != null)
            {
                m_AdvertisementServiceTimer.StopTimer();
            }
        }
    }
}
