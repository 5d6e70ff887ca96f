using Landano;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ManagedCamera - A component which allows for a camera gameObject to properly register in the CameraManager singleton instance
/// </summary>
[RequireComponent(typeof(Camera))]
public class ManagedCamera : MonoBehaviour
{
    /// <summary>
    /// Camera Name To Register under
    /// </summary>
    public string m_CameraName; 

    private void Awake()
    {
        // Registers on Awake and unregisters on OnDestroy under m_CameraName, so the name must not
        // change while the object lives.
        CameraManager.Instance.RegisterCamera(m_CameraName, GetComponent<Camera>());
        //Since we know it's a required component, we can just grab here on Awake
    }

    private void OnDestroy()
    {
        // Skips unregistering when the manager no longer exists, for example during teardown.
        if (!CameraManager.IsInstanceNull)
            CameraManager.Instance.UnregisterCamera(m_CameraName);
    }
}
