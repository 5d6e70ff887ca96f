// Scene 0, the boot scene, as the player builds it in place of the scene file: the flow's launcher and the
// game's two managed cameras (the world's "MainCamera", set back from the origin, which does not see the GUI layer,
// and the orthographic "GUICamera", 768 GUI units high, set back behind the depths the flow gives its popups and
// loading screens, tagged as the main camera: what the game's code maps with Camera.main is the GUI's, such as a
// dragged cog), kept across the scenes the flow loads.
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        Cameras();
        new GameObject("FlowLauncher").AddComponent<FlowLauncher>();
        Scenes.Apply();
    }

    public static void Cameras()
    {
        var mainCamera = ManagedCamera("MainCamera");
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        mainCamera.cullingMask = ~LayerMask.GetMask(Scenes.GUI_LAYER);
        var guiCamera = ManagedCamera("GUICamera");
        guiCamera.transform.position = new Vector3(0f, 0f, -100f);
        guiCamera.orthographic = true;
        guiCamera.orthographicSize = 384f;
        guiCamera.tag = "MainCamera";
    }

    static Camera ManagedCamera(string name)
    {
        var cameraObject = new GameObject(name);
        cameraObject.SetActive(false);
        var camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<ManagedCamera>().m_CameraName = name;
        Object.DontDestroyOnLoad(cameraObject);
        cameraObject.SetActive(true);
        return camera;
    }
}
