using TelraTia.Configurations;

namespace TelraTia.AgeGates.Initialization
{
	/// <summary>
	/// Reads the age gates' configuration on first use.
	/// </summary>
	public static class AgeGateInitializer
	{
		private static AgeGateConfiguration m_Configuration = null;

		public static AgeGateConfiguration Configuration
		{
			get
			{
				if (m_Configuration == null)
				{
					m_Configuration = DynamicConfiguration.Create<AgeGateConfiguration>();
					m_Configuration.Load();
				}
				return m_Configuration;
			}
		}
	}
}
