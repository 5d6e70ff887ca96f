using System;

namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// Class that contains single static functions that allow us to perform helper utilities
    /// </summary>
    public static class AdUtils
    {
        /// <summary>
        /// Function that gets the amount seconds (as a double value) gone by from when a date was given to the current date when this function is run.  Dates are in UTC format.
        /// </summary>
        /// <param name="secondsSinceLastDisplayed">Date of when the AdService last showed an ad impression</param>
        /// <returns></returns>
        public static double GetSecondsSinceDisplayed(double secondsSinceLastDisplayed)
        {
            // The argument is a Unix timestamp in seconds, such as ServiceInfo.LastShownTime.
            // Example: 1000 shown and now 1065.7 gives 65. A timestamp of 0 gives the seconds
            // elapsed since 1970.
            DateTime dateOfLastDisplayed = AdUtils.FromUnixTimeStamp(secondsSinceLastDisplayed);
            TimeSpan timeDifference = DateTime.UtcNow - dateOfLastDisplayed;
            return timeDifference.TotalSeconds.TruncateDouble();
        }

        /// <summary>
        /// Function that returns the current Unix timestamp in seconds
        /// </summary>
        /// <returns></returns>
        public static double GetUnixTimestamp()
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Fraction dropped, so the value is whole seconds. Example: 100.9 becomes 100.
            return (double)((DateTime.UtcNow - unixEpoch).TotalSeconds).TruncateDouble();
        }

        /// <summary>
        /// Function that converts a Unix timestamp to a DateTime object in UTC format
        /// </summary>
        /// <param name="timestamp">Unix Timestamp</param>
        /// <returns>DateTime object holding UTC information of when the Unix timestamp happened.</returns>
        public static DateTime FromUnixTimeStamp(double timestamp)
        {
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // AddSeconds throws ArgumentOutOfRangeException when the result falls outside the
            // DateTime range.
            return unixEpoch.AddSeconds(timestamp);
        }
    }
}

/// <summary>
/// Static class that holds assisting functions that allow us to assist in manipulating
/// basic base types
/// </summary>
public static class AdExtensions
{
    /// <summary>
    /// Function that truncates a double down to its whole value instead of rounding up
    /// </summary>
    /// <param name="value">double value to truncate</param>
    /// <returns></returns>
    public static double TruncateDouble(this double value)
    {
        // Truncation goes toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
        return System.Math.Truncate(value);
    }

    /// <summary>
    /// Function that converts a value to a specified type
    /// </summary>
    /// <typeparam name="T">Type to convert to</typeparam>
    /// <param name="value">Value to convert</param>
    /// <returns></returns>
    public static T ConvertTo<T>(this object value)
    {
        try
        {
            // Enums are parsed from value.ToString() ignoring case, so "reward_success" parses as
            // REWARD_SUCCESS. Other types go through Convert.ChangeType.
            return (typeof(T).IsEnum)
              ? (T)Enum.Parse(typeof(T), value.ToString(), true)
              : (T)Convert.ChangeType(value, typeof(T));
        }

        catch (Exception ex)
        {
            // Every failure, including a null value, surfaces as a plain Exception with the
            // original error as InnerException.
            throw new Exception("Convert exception", ex);
        }
    }
}
