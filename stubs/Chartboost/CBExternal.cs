// Stand-in for the Chartboost SDK's CBExternal (Chartboost is a package not part of this project): the bridge to the
// native SDK. There is no native SDK here: initialising only records the app's ids, and nothing is fetched.
using UnityEngine;

namespace ChartboostSDK
{
    public static class CBExternal
    {
        public static void init(string appId, string appSignature)
        {
            Debug.Log("Chartboost: initialised (app " + appId + "), a blank ad service: nothing is fetched");
        }

        public static void setGameObjectName(string name)
        {
        }
    }
}
