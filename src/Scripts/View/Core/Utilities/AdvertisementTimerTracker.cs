using Landano.Advertisements.Services;

namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// Class that encapsulates a Timer script that handles advertisement timeouts and the ability to respond back to the
    /// AdvertisementService
    /// </summary>
    public class AdvertisementTimerTracker
    {
        /// <summary>
        /// What type of timer we're starting
        /// </summary>
        public enum eTimerType
        {
            /// <summary>
            /// NONE falls to the 5 second default duration and reports UNKNOWN when it times out.
            /// </summary>
            NONE,
            AD_CACHING,
            AD_DISPLAY
        }
        /// <summary>
        /// Default length for the advertisement to cache for a timeout
        /// </summary>
        private const float AD_CACHE_TIME_OUT = 10.0f;
        /// <summary>
        /// Default length for any advertisement timeout if no override made
        /// </summary>
        private const float DEFAULT_TIMER_DURATION = 5.0f;
        /// <summary>
        /// Instance of the type of timer we're starting
        /// </summary>
        private eTimerType m_TimerType;

        /// <summary>
        /// The timer instance that will manage the timeout
        /// </summary>
        private Timer m_AdTimer = new Timer(0, false);

        /// <summary>
        /// Whether or not the timer is currently running
        /// </summary>
        public bool IsRunning { get { return m_AdTimer != null && m_AdTimer.IsStarted; } }

        /// <summary>
        /// Function to start the timer with the type of timer were starting
        /// </summary>
        /// <param name="timerType"></param>
        public void StartTimer(eTimerType timerType)
        {
            // Stored so SetAdvertisementStatus knows which time-out status to report.
            m_TimerType = timerType;
            m_AdTimer.StartTime = GetTimerDuration(m_TimerType);

            // The timer does not tick itself. It advances only while OnUpdate stays subscribed to
            // UpdateRunner.
            UpdateRunner.UpdateCallback += OnUpdate;
            m_AdTimer.m_OnDone += OnTimerDone;
            m_AdTimer.Start();
        }

        /// <summary>
        /// Function to stop the advertisement timer
        /// </summary>
        public void StopTimer()
        {
            if (m_AdTimer != null)
            {
                m_AdTimer.Stop();

                // Unsubscribing stops a halted tracker from ticking and from firing OnTimerDone.
                // It also keeps a later StartTimer from subscribing twice.
                UpdateRunner.UpdateCallback -= OnUpdate;
                m_AdTimer.m_OnDone -= OnTimerDone;
            }
        }

        /// <summary>
        /// Function to handle updating the Timer instance
        /// </summary>
        private void OnUpdate()
        {
            if (m_AdTimer != null)
            {
                m_AdTimer.Update();
            }
        }

        /// <summary>
        /// Function to handle triggering a response back to the AdsService when a time out is initiated
        /// </summary>
        private void OnTimerDone()
        {
            // Stops and unsubscribes before reporting, so status handlers that start a new timer
            // find this one already stopped.
            StopTimer();
            SetAdvertisementStatus();
        }

        /// <summary>
        /// Function that when given a timer type, determines the amount of time to wait before timing out
        /// </summary>
        /// <param name="timerType">type of timer that we want to start to get the correct duration for</param>
        /// <returns></returns>
        private float GetTimerDuration(eTimerType timerType)
        {
            // Caching and display both wait 10 seconds. Only other types use the 5 second default.
            float duration = DEFAULT_TIMER_DURATION;
            switch (timerType)
            {
                case eTimerType.AD_CACHING:
                case eTimerType.AD_DISPLAY:
                    {
                        duration = AD_CACHE_TIME_OUT;
                    }
                    break;
            }
            return duration;
        }

        /// <summary>
        /// Function that sends back the response to the ad service depending on which type of timer was initiated
        /// </summary>
        private void SetAdvertisementStatus()
        {
            AdvertisementService.eAdvertisementServiceStatus response = AdvertisementService.eAdvertisementServiceStatus.UNKNOWN;
            // Reports to the service currently being processed, not necessarily the one owning
            // this tracker. With no match it reports to DEFAULT_SERVICE.
            AdvertisementService requestor = AdvertisementStatusHandler.CurrentAdvertisementService;
            switch (m_TimerType)
            {
                case eTimerType.AD_CACHING:
                    response = AdvertisementService.eAdvertisementServiceStatus.AD_CACHE_TIME_OUT;
                    break;
                case eTimerType.AD_DISPLAY:
                    response = AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAY_TIME_OUT;
                    break;
            }
            requestor.SendServiceStatus(response);
        }
    }
}
