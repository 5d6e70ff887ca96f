/*
 * Keeps a best-guess current time that holds up when the device clock changes, by pairing the last
 * internet (NTP) time with the device uptime and wall clock recorded at that moment, all persisted
 * under encrypted SaveManager keys. Initialize loads the error margin from configuration, restores
 * the saved values and requests internet time, which is requested again on unpause and when
 * reachability returns. Each accepted response becomes the new sync point and re-evaluates
 * validity, while Update watches the local clock for backward or over-margin jumps. CurrentTime
 * advances the saved server time by the uptime elapsed since the sync when one exists, and
 * otherwise offsets the local clock by the recorded device-to-server difference.
 */
using UnityEngine;
using TelraTia.Configurations;
using System;
using System.Globalization;

namespace TelraTia.Utilities
{
	public class ValidatedTime : SingletonComponent<ValidatedTime>
	{
		static class SaveManagerKeys
		{
			public const string IS_VALID_TIME = "IsValidTime";
			public const string LAST_KNOWN_DEVICE_TIME = "DeviceTime";
			public const string LAST_KNOWN_DEVICE_UPTIME = "DeviceUptime";
			public const string LAST_KNOWN_SERVER_TIME = "NtpTime";
		}

		private const string DEBUG_TAG = "ValidatedTime";

		public static event Action InternetTimeReceived
		{
			add
			{
				m_InternetTimeReceived += value;
			}
			remove
			{
				m_InternetTimeReceived -= value;
			}
		}

		public static DateTime BestEstimateTime { get { return GetBestEstimateTime(); } }
		public static DateTime CurrentTime { get { return GetCurrentTime(); } }

		private static DateTime LastKnownDeviceTime
		{
			get { return m_LastKnownDeviceTime; }
			set { SetLastKnownDeviceTime(value); }
		}

		private static DateTime LastKnownServerTime
		{
			get { return m_LastKnownServerTime; }
			set { SetLastKnownServerTime(value); }
		}

		public static TimeSpan MarginOfError { 
			get { return m_MarginOfError; }
			set { m_MarginOfError = value; }
		}

		public static bool HasInternetTime { get { return GetHasInternetTime(); } }

		public static bool IsValid 
		{ 
			get 
			{
                m_IsTimeValid = IsTimeValid();
                return m_IsTimeValid;
			}
		}

		// The amount of time since device's boot
		private static long LastKnownDeviceUptime 
		{ 
			get { return GetLastKnownDeviceUptime(); } 
			set { SetLastKnownDeviceUptime(value); }
		}

		static Action m_Callback;

		static DateTime m_LastKnownDeviceTime;
		static DateTime m_LastKnownServerTime;
		static DateTime m_PreviousDateTime;

		/// <summary>
		/// Default tolerance of 12 hours; Initialize and configuration updates replace it with the
		/// configured ErrorMargin.
		/// </summary>
		static TimeSpan m_MarginOfError = new TimeSpan(12, 0, 0);

		static bool m_HasInternetTime;
		static bool m_InternetBecameAvailable;
		static bool m_IsTimeValid;

		static long m_LastKnownDeviceUptime;

		ValidatedTimeConfiguration m_Configuration;

		private static event Action m_InternetTimeReceived;

		protected override void Initialize()
		{
			base.Initialize();
			m_Configuration = DynamicConfiguration.Create<ValidatedTimeConfiguration>();
			m_Configuration.Updated += OnConfigurationUpdated;
            m_Configuration.Load();

            MarginOfError = m_Configuration.ErrorMargin;

			// The four persisted keys are registered as encrypted before LoadSavedValues reads
			// them.
			AddEncryptedSaveManagerKey(SaveManagerKeys.LAST_KNOWN_SERVER_TIME);
			AddEncryptedSaveManagerKey(SaveManagerKeys.LAST_KNOWN_DEVICE_TIME);
			AddEncryptedSaveManagerKey(SaveManagerKeys.LAST_KNOWN_DEVICE_UPTIME);
			AddEncryptedSaveManagerKey(SaveManagerKeys.IS_VALID_TIME);

			LoadSavedValues();

			GetInternetTime();
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		private static void PrewarmValidatedTime()
		{
			PrewarmInstance();
		}

		private void OnApplicationPause(bool isPaused)
		{
			if (!isPaused)
			{
				GetInternetTime ();
			}
		}

		void OnDisable()
		{
			if (!LandanoInternetReachability.IsInstanceNull)
			{
				LandanoInternetReachability.Instance.UnRegisterCallback(OnInternetStatusChanged);
			}
		}

		void OnEnable()
		{
			LandanoInternetReachability.Instance.RegisterCallback(OnInternetStatusChanged);
		}

		void Update ()
		{
			// If the time is less than the last update check the time
			bool timeMovedBackwards = DateTime.Now < m_PreviousDateTime;

			// If the time is greater than our acceptable margin of eror check the time
			bool timeMovedTooFarForward = (DateTime.Now - m_PreviousDateTime) > MarginOfError;

			// Either jump makes IsTimeValid re-check and save the validity flag even if it was
			// false; on the first Update m_PreviousDateTime is still default, so this check runs
			// once at start.
			if(timeMovedBackwards || timeMovedTooFarForward)
				IsTimeValid(true);

			m_PreviousDateTime = DateTime.Now;

			// The callback passed to GetInternetTime runs here, from Update, after a response has
			// set m_InternetBecameAvailable.
			if(m_InternetBecameAvailable)
			{
				OnInternetTimeBecameAvailable();
				 m_InternetBecameAvailable = false;
			}
		}

		[Obsolete("ValidatedTime.CacheDeviceUptime() is obsolete and will be removed. Stop using it!")]
		public static void CacheDeviceUptime()
		{

		}

		public static void GetInternetTime(Action callback = null)
		{
			if (IsInternetReachable())
			{
				// Only one callback waits at a time; a later call, including the null one from
				// OnInternetStatusChanged, replaces it.
				m_Callback = callback;
				RequestInternetTime(OnInternetTimeReceived);
			}
			else
			{
				// Without internet the callback runs at once, with no new server time.
				if (callback != null)
				{
					callback ();
				}
			}
		}

		private static void AddEncryptedSaveManagerKey(string key)
		{
			SaveManager.Instance.AddEncryptedKey(key);
		}

		private static bool ApproximatelyEquals(DateTime a, DateTime b, TimeSpan margin)
		{
			bool equal = true;
			// True when the absolute difference is at most margin; identical times give true.
			if(a > b)
			{
				equal = (a - b) <= margin;
			}
			else if(b > a)
			{
				equal = (b - a) <= margin;
			}

			return equal;
		}
			
		private static DateTime GetBestEstimateTime()
		{
            // Get the uptime of the device in between sessions
            long deviceUptime = GetDeviceUptime();
            // A current uptime below the saved one means the uptime counter restarted, so the
            // saved sync point is dropped and the device clock is used.
            if(LastKnownDeviceUptime > deviceUptime)
            {
                // Uptime reset, backup to current device time
                LastKnownDeviceUptime = 0;
                return GetDeviceTime();
            }

            DateTime bestEstimate = GetLastKnownServerTime();
            // The uptime difference is added as seconds: server time 10:00 saved at uptime 5000
            // and a current uptime of 5600 give 10:10.
            long delta = deviceUptime - LastKnownDeviceUptime;
            if(delta > 0 || bestEstimate != default(DateTime))
            {
                bestEstimate = bestEstimate.AddSeconds(delta);
            }

            return bestEstimate;
		}

		private static DateTime GetDeviceTime()
		{
			TimeSpan timeDifference = new TimeSpan();
			if (LastKnownDeviceTime != default(DateTime) && LastKnownServerTime != default(DateTime))
			{
				// Shifts the local clock by how far the device clock stood from server time at the
				// last sync: device 10:05 against server 10:00 adds five minutes.
				timeDifference = LastKnownDeviceTime - LastKnownServerTime;
			}
			return DateTime.Now + timeDifference;
		}

		private static long GetDeviceUptime()
		{
			long deviceUptime = 0;
			deviceUptime = Utils.GetDeviceUptime();
			return deviceUptime;
		}

		private static bool HasBestEstimateTime()
		{
			// CurrentTime uses the uptime-based estimate only once a server time and a non-zero
			// uptime have been recorded.
			return LastKnownServerTime != default(DateTime) && LastKnownDeviceUptime != 0;
		}

		private static bool IsInRange(DateTime time, DateTime min, DateTime max)
		{
			return (time >= min && time <= max);
		}

		private static bool IsTimeValid(bool force = false)
		{
            bool isValid = m_IsTimeValid;
			// A time already marked invalid stays invalid unless forced; either way, a server
			// response received this session makes the result true.
			if(isValid || force)
            {
				isValid = IsWithinMarginOfError() || !WasDeviceTimeModified();
				SaveValue(SaveManagerKeys.IS_VALID_TIME, isValid);
			}

			return m_HasInternetTime || isValid;
		}

		private static bool IsWithinMarginOfError()
		{
			bool result = true;

			var lowerTime = CurrentTime - MarginOfError;
			var upperTime = CurrentTime + MarginOfError;
			// Each recorded time passes unless it lies more than the margin after CurrentTime:
			// with a 12-hour margin, a saved time 14 hours ahead fails, one a week behind passes.
			result &= LastKnownServerTime < lowerTime || IsInRange(LastKnownServerTime, lowerTime, upperTime);
			result &= LastKnownDeviceTime < lowerTime || IsInRange(LastKnownDeviceTime, lowerTime, upperTime);

			return result;
		}

		private static void LoadSavedValues()
		{
			m_LastKnownDeviceTime = GetLastKnownDeviceTime();
			m_LastKnownServerTime = GetLastKnownServerTime();

			string temp = null;
			temp = SaveManager.Instance.Load(SaveManagerKeys.LAST_KNOWN_DEVICE_UPTIME, 0L.ToString());

			// An unparsable saved uptime falls back to the current uptime.
			if(!long.TryParse(temp, out m_LastKnownDeviceUptime))
			{
				m_LastKnownDeviceUptime = GetDeviceUptime();
			}

			m_IsTimeValid = SaveManager.Instance.Load(SaveManagerKeys.IS_VALID_TIME, true);
		}

		private static void OnInternetStatusChanged(bool isReachable)
		{
			if (isReachable)
			{
                GetInternetTime();
			}
		}

        private static void OnInternetTimeBecameAvailable()
		{
			if (m_Callback != null)
			{
				m_Callback();
				m_Callback = null;
			}
		}

		private static void OnInternetTimeReceived(DateTime internetTime)
		{
			m_HasInternetTime = true;

			Debudge.LogFormat(DEBUG_TAG, "NTP Time Received: {0}", internetTime);

			// Accepts the response if it is newer than the saved server time, or if no response
			// has been handled since the last Update; the three saved values then form the new
			// sync point together.
			if(internetTime > LastKnownServerTime || !m_InternetBecameAvailable)
			{
				LastKnownServerTime = internetTime.ToLocalTime();
				LastKnownDeviceUptime = GetDeviceUptime();
				LastKnownDeviceTime = DateTime.Now;
				m_IsTimeValid = IsTimeValid(true);
				m_InternetBecameAvailable = true;
			}

			if (m_InternetTimeReceived != null && Application.isPlaying)
			{
				m_InternetTimeReceived ();
			}
		}

		private static DateTime GetCurrentTime()
		{
			if (HasBestEstimateTime())
			{
				return GetBestEstimateTime();
			}
			return GetDeviceTime();
		}

		private static bool GetHasInternetTime()
		{
			bool hasInternetTime = m_HasInternetTime;
			// Also false after an uptime reset, and until uptime moves past the value saved at the
			// sync.
			hasInternetTime &= GetDeviceUptime() > LastKnownDeviceUptime;
			return hasInternetTime;
		}

		private static DateTime GetLastKnownDeviceTime()
		{
			if (m_LastKnownDeviceTime == default(DateTime))
			{
				m_LastKnownDeviceTime = LoadDateTime(SaveManagerKeys.LAST_KNOWN_DEVICE_TIME);
			}
			return m_LastKnownDeviceTime;
		}

		private static DateTime GetLastKnownServerTime()
		{
			if (m_LastKnownServerTime == default(DateTime))
			{
				m_LastKnownServerTime = LoadDateTime(SaveManagerKeys.LAST_KNOWN_SERVER_TIME);
			}
			return m_LastKnownServerTime;
		}

		private static bool IsInternetReachable()
		{
			bool result = true;
			result = LandanoInternetReachability.Instance.IsInternetReachable;
			return result;
		}

		private static DateTime LoadDateTime(string key)
		{
			DateTime defaultTime = DateTime.MinValue;
			string defaultTimeString = defaultTime.ToString();
			string timeString = SaveManager.Instance.Load(key, defaultTimeString);
			DateTime parsed;
			// Saved times are written with the current culture's ToString, so current-culture
			// parsing is tried before invariant parsing; unparsable or missing values yield
			// DateTime.MinValue, which equals default(DateTime).
			if (DateTime.TryParse(timeString, out parsed)
				|| DateTime.TryParse(timeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				defaultTime = parsed;
			}
			return defaultTime;
		}

		private static void RequestInternetTime(Action<DateTime> onResponseReceived)
		{
			NTPTime.RequestInternetTime(onResponseReceived, null, 0f);
		}

		private static void SaveValue(string key, object value)
		{
			if (value is bool)
			{
				// Booleans are stored as 1 or 0.
				value = ((bool)value) ? 1 : 0;
			}
			SaveManager.Instance.SaveThreadSafe(key, value.ToString());
		}

		private static void SetLastKnownDeviceTime(DateTime value)
		{
			m_LastKnownDeviceTime = value;
			SaveValue(SaveManagerKeys.LAST_KNOWN_DEVICE_TIME, value);
		}

		private static void SetLastKnownDeviceUptime(long value)
		{
			m_LastKnownDeviceUptime = value;
			SaveValue(SaveManagerKeys.LAST_KNOWN_DEVICE_UPTIME, value);
		}

		private static void SetLastKnownServerTime(DateTime value)
		{
			m_LastKnownServerTime = value;
			SaveValue(SaveManagerKeys.LAST_KNOWN_SERVER_TIME, value);
		}

		private static bool WasDeviceTimeModified()
		{
			bool wasDateTimeChanged = false;
			// Compares only when internet time is current or both saved times exist; otherwise the
			// device time counts as unmodified.
			if (HasInternetTime || (LastKnownServerTime != DateTime.MinValue && LastKnownDeviceTime != DateTime.MinValue))
			{
				// Flags a change if the saved server and device times, or the estimate and the
				// device-derived time, differ by more than the margin.
				wasDateTimeChanged |= !ApproximatelyEquals(LastKnownServerTime, LastKnownDeviceTime, MarginOfError);
				wasDateTimeChanged |= !ApproximatelyEquals(GetBestEstimateTime(), GetDeviceTime(), MarginOfError);
			}
			return wasDateTimeChanged;
		}

		void OnConfigurationUpdated(DynamicConfiguration configuration)
		{
			var validatedTimeConfig = configuration as ValidatedTimeConfiguration;
			if (validatedTimeConfig != null)
			{
				MarginOfError = validatedTimeConfig.ErrorMargin;
			}
		}

        private static long GetLastKnownDeviceUptime()
        {
            if (m_LastKnownDeviceUptime < 0)
                m_LastKnownDeviceUptime = 0;

            return m_LastKnownDeviceUptime;
        }
	}
}
