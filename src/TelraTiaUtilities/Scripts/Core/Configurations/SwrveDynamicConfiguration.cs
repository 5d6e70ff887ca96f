namespace TelraTia.Configurations
{
	/// <summary>
	/// A configuration whose values Swrve (the remote configuration service) may override by its Key.
	/// Swrve is not initialised in this build, so the values are the ones read from the shipped file.
	/// </summary>
	public abstract class SwrveDynamicConfiguration : DynamicConfiguration
	{
		#region Properties

		/// <summary>
		/// Whether values received from Swrve are kept on the device for the next session.
		/// </summary>
		protected virtual bool IsCacheEnabled
		{
			get { return true; }
		}

		#endregion
	}
}
