using UnityEngine;

// Permissions off the device (in the editor): there is no system to ask, so every request is granted at once
public class PermissionsWorker_Fake
{
    public static void RequestPermission(string callbackGameObjectName, string callbackFunctionName)
    {
        GameObject callbackGameObject = GameObject.Find(callbackGameObjectName);
        if (callbackGameObject != null)
        {
            callbackGameObject.SendMessage(callbackFunctionName, Permissions.PERMISSION_CALLBACK_GRANTED);
        }
    }
}
