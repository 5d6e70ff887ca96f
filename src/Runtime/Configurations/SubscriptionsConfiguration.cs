using System;

namespace TelraTia.UnityIAP.Configurations
{
    /// <summary>
    /// The settings of the store's subscriptions. The game sells no subscription, so there is none to set.
    /// </summary>
    [Serializable]
    public class SubscriptionsConfiguration
    {
    }
}
