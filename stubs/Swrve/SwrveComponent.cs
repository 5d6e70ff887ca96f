// Stand-in for the Swrve SDK's SwrveComponent and SwrveSDK (Swrve, the remote configuration and analytics service,
// is a package not part of this project). The SDK is never initialised here, so no remote value (a pack made free or
// moved, for one) ever reaches the game, and the events the game would send (its ads, for one) are only logged. The
// component is made on first use, as the boot scene would hold it.
using SwrveUnity.ResourceManager;
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    static SwrveComponent s_Instance;

    public SwrveSDK SDK = new SwrveSDK();

    public bool IsInitialized
    {
        get { return SDK.Initialised; }
    }

    public static SwrveComponent Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<SwrveComponent>();
            }
            if (s_Instance == null)
            {
                GameObject go = new GameObject("SwrveComponent");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<SwrveComponent>();
            }
            return s_Instance;
        }
    }
}

public class SwrveSDK
{
    // Set by the SDK's Init, which nothing calls in this build.
    public bool Initialised { get; private set; }

    // The user's remote resources, there once the SDK is initialised.
    public SwrveResourceManager ResourceManager { get; private set; }

    // A named event is sent to Swrve's analytics; here it is written to the log.
    public void NamedEvent(string name)
    {
        Debug.Log("Swrve event: " + name);
    }
}
