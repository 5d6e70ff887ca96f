using System.Collections;

namespace Landano.Advertisements.Configurations
{
	/// <summary>
	/// Values of the advertisement helper's configuration.
	/// </summary>
	public static class AdvertisementAdConfig
	{
		/// <summary>
		/// What the advertisement warning view shows: a message box, the age gate, or one then the other.
		/// </summary>
		public enum eWarningViewAction
		{
			NONE,
			MESSAGE_BOX,
			MESSAGE_BOX_AGE_GATE,
			AGE_GATE,
			AGE_GATE_MESSAGE_BOX
		}

		/// <summary>
		/// A rule of the configuration's conditional locations, as read from its entry.
		/// </summary>
		public class ConditionalRule
		{
			public static readonly ConditionalRule Empty = new ConditionalRule(new Hashtable());

			private readonly Hashtable m_Values;

			private ConditionalRule(Hashtable values)
			{
				m_Values = values;
			}

			public static ConditionalRule FromHashtable(Hashtable values)
			{
				return values == null ? Empty : new ConditionalRule(values);
			}
		}
	}
}
