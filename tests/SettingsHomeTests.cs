using TelraTia.Settings.Configurations;
using TelraTia.Settings.Views;
using TelraTia.Settings.Views.Sections;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The settings screen's Home button and toggles, touched as a finger would.
public class SettingsHomeTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // A finger down then up on the target's collider, where the GUI camera shows it.
    internal static void Touch(Component target)
    {
        Vector2 point = CameraManager.Instance.GUICamera.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
        Input.AddTouch(0, point, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(0, point, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frames(3);
    }

    internal static SettingsView OpenSettings()
    {
        CardsAndTrackSelectTests.StartToMainMenu();
        Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
        EngineHost.Frames(3);
        Assert.Equal("SETTINGS", Flow.CurrentView.Key);
        return Object.FindObjectOfType<SettingsView>();
    }

    [Fact]
    public void HomeButtonTouchedGoesBackToTheMainMenu()
    {
        Touch(OpenSettings().GetComponentInChildren<SettingsHeader>().transform.Find("m_HomeButtonFlowEffect"));

        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<SettingsView>());
    }

    [Fact]
    public void AToggleTouchedSavesItsPreference()
    {
        var toggle = OpenSettings().GetComponentInChildren<SoundEffectsSection>().transform.Find("m_ToggleSwitch");
        Assert.True(UserPreferences.SoundEffectsEnabled);

        Touch(toggle);
        Assert.False(UserPreferences.SoundEffectsEnabled);
        Touch(toggle);
        Assert.True(UserPreferences.SoundEffectsEnabled);
    }
}
