namespace Landano.Advertisements.Swrve
{
	//The purpose of this handler is basically to log when an ad has been "displayed" so as to track conversions by ad campaign.
	//Because there isn't anything to display, there is no need to use Coroutines (WaitFor...) as in other AdHandlers.
	public class SwrveAdHandler : AdHandler
	{
		protected override void CallService()
		{
			base.CallService();

			// The ad entry's Id is sent as the Swrve event name.
			string eventName = m_AdBeingProcessed.Id;

			// Show the requested ad.
			ShowInterstitial(eventName);

			// Reported as displayed whether or not the event was sent.
			m_AdSuccess = true;
			Landano.Advertisements.Services.AdvertisementStatusHandler.CurrentAdvertisementService.SendServiceStatus(Services.AdvertisementService.eAdvertisementServiceStatus.AD_DISPLAYED);
		}

		private static void ShowInterstitial(string eventName)
		{
			// Before the SDK is initialized the event is dropped here, not queued.
			if (SwrveComponent.Instance.IsInitialized)
			{
				SwrveComponent.Instance.SDK.NamedEvent(eventName);
			}
		}
	}
}
