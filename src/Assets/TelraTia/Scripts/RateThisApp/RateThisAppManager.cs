// Stand-in for the app stores' "rate this app" prompt: there is no store here, so no prompt is ever shown.
using UnityEngine;

public class RateThisAppManager : SingletonComponent<RateThisAppManager>
{
	/// <summary>
	/// Shows the rating prompt if the store lets it; returns whether it was shown.
	/// </summary>
	public bool TriggerPopup()
	{
		Debug.Log("RateThisAppManager: no app store here, the rating prompt is not shown");
		return false;
	}
}
