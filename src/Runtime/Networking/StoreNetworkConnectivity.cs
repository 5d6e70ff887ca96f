using System;

namespace TelraTia.UnityIAP.Networking
{
    /// <summary>
    /// Whether the store can be reached, from the device's internet reachability; listeners hear each change.
    /// </summary>
    public static class StoreNetworkConnectivity
    {
        public static event Action<bool> InternetReachabilityChanged;

        public static bool IsInternetReachable => LandanoInternetReachability.Instance.IsInternetReachable;

        public static void RegisterDelegates()
        {
            LandanoInternetReachability.Instance.RegisterCallback(OnInternetReachabilityChanged);
        }

        public static void UnregisterDelegates()
        {
            if (!LandanoInternetReachability.IsInstanceNull)
            {
                LandanoInternetReachability.Instance.UnRegisterCallback(OnInternetReachabilityChanged);
            }
        }

        private static void OnInternetReachabilityChanged(bool isInternetReachable)
        {
            InternetReachabilityChanged?.Invoke(isInternetReachable);
        }
    }
}
