using UnityEngine;

public class NativeImageWorker_Android
{
    #region Private Variables

    private static AndroidJavaClass m_SharingManager = null;

    #endregion

    ////////////////////////////////// PUBLIC INTERFACE //////////////////////////////////////

    #region Public Methods

    // The native side answers through UnitySendMessage(unityObjectName, "SaveResult", result)
    public static void Init(string unityObjectName)
    {
        m_SharingManager = new AndroidJavaClass("com.Sharing.SharingManager");
        m_SharingManager.CallStatic("SetUnityObjectName", unityObjectName);
    }

    public static void Destroy()
    {
        if (m_SharingManager != null)
        {
            m_SharingManager.Dispose();
            m_SharingManager = null;
        }
    }

    public static string GetPhotoGalleryPath()
    {
        return m_SharingManager.CallStatic<string>("GetPhotoGalleryPath");
    }

    // Adds the saved image to the device's gallery
    public static void ScanImage(string imagePath)
    {
        m_SharingManager.CallStatic("ScanImage", imagePath);
    }

    #endregion
}
