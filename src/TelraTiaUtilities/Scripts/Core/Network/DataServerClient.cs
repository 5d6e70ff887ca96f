namespace TelraTia.DataServerClientModule
{
	/// <summary>
	/// The client of the data server, which tells the game the country the device connects from. There is no data
	/// server in this build, so the country stays unknown.
	/// </summary>
	public class DataServerClient : Singleton<DataServerClient>
	{
		#region Members

		private string m_ClientCountryCode = DataServerClientLocale.UNKNOWN_COUNTRY_CODE;

		#endregion

		#region Properties

		/// <summary>
		/// The country code the data server answered, or the unknown code
		/// </summary>
		public string ClientCountryCode
		{
			get { return m_ClientCountryCode; }
		}

		#endregion
	}
}
