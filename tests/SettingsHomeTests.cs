using TelraTia.BelnoTra;
using TelraTia.Settings.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The settings header's Home button, touched as a finger would.
public class SettingsHomeTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    public override void Dispose()
    {
        SceneManager.sceneLoaded -= LayOutSettingsScene;
        base.Dispose();
    }

    // What the settings scene holds: its header, whose Home button is a touchable BelnoTra button.
    static void LayOutSettingsScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "SettingsView")
        {
            return;
        }
        var header = Resources.Load<SettingsHeader>("Header");
        var home = header.transform.Find("m_HomeButtonFlowEffect").gameObject;
        home.AddComponent<BoxCollider>();
        home.AddComponent<BUIButton>();
        Object.Instantiate(header, scene.GetRootGameObjects()[0].transform);
    }

    [Fact]
    public void HomeButtonTouchedGoesBackToTheMainMenu()
    {
        // The GUI camera of the boot scene.
        var guiCamera = new GameObject("GUICamera");
        guiCamera.SetActive(false);
        var camera = guiCamera.AddComponent<Camera>();
        camera.orthographic = true;
        guiCamera.transform.position = new Vector3(0f, 0f, -10f);
        guiCamera.AddComponent<ManagedCamera>().m_CameraName = "GUICamera";
        guiCamera.SetActive(true);

        SceneManager.sceneLoaded += LayOutSettingsScene;
        Flow.Initialize("XML/SettingsHomeTestFlow", "MAIN_MENU");
        Flow.Launch();
        EngineHost.Frames(3);
        Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
        EngineHost.Frames(3);
        Assert.Equal("SETTINGS", Flow.CurrentView.Key);

        // A finger down then up on Home.
        var home = Object.FindObjectOfType<SettingsHeader>().transform.Find("m_HomeButtonFlowEffect");
        Vector2 point = camera.WorldToScreenPoint(home.position);
        Input.AddTouch(0, point, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(0, point, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frames(3);

        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<SettingsView>());
    }
}
