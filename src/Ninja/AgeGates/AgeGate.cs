namespace TelraTia.AgeGates
{
	/// <summary>
	/// The age gate's kinds of challenge and its results.
	/// </summary>
	public static class AgeGate
	{
		/// <summary>
		/// The challenge asked: the default (parental) gate, or the user's own age for mixed-audience rules.
		/// </summary>
		public enum eChallengeType
		{
			DEFAULT,
			AGE
		}

		public enum eResult
		{
			SUCCESS,
			FAILED,
			CANCELLED
		}
	}
}
