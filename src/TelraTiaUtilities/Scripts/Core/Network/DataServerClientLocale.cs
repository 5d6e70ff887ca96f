namespace TelraTia.DataServerClientModule
{
	/// <summary>
	/// Country codes as the data server client gives them.
	/// </summary>
	public static class DataServerClientLocale
	{
		#region Constants

		public const string UNKNOWN_COUNTRY_CODE = "UNKNOWN";

		#endregion

		#region Methods

		public static bool IsUnknownCountryCode(string countryCode)
		{
			return string.IsNullOrEmpty(countryCode) || countryCode == UNKNOWN_COUNTRY_CODE;
		}

		#endregion
	}
}
