using System;
using System.Linq;
using System.Reflection;
using TelraTia.BelnoTra;
using TelraTia.Settings.Configurations;
using TelraTia.Settings.Views;
using TelraTia.Settings.Views.Sections;
using TelraTia.Utilities;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The settings screen, the permissions guide and the validated clock, as the game reaches them.
public class SettingsTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    [Fact]
    public void SettingsScreenOpensFromTheFlowAndFillsItsSectionsFromTheConfiguration()
    {
        var view = OpenSettings();

        Assert.Equal("SETTINGS", Flow.CurrentView.Key);
        Assert.Equal(View.eStateId.OPENED, view.State);

        // The configuration enables sound effects, voiceovers, the side switch and the reset, not the store; its switch
        // row goes in third, its reset row last.
        var content = view.transform.Find("m_Content");
        Assert.Equal(new[] { "Row00_SoundEffects(Clone)", "Row01_Voiceovers(Clone)", "Row02_SwitchPlayerSide(Clone)", "Row03", "Row04_Reset(Clone)" },
            Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
        Assert.Equal(new[] { true, true, true, false, true },
            Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("m_SectionContainer").gameObject.activeSelf));

        Assert.Equal("v" + Application.version, Text(view, "Version(Clone)/m_Text"));
        Assert.Equal("SETTINGS_TITLE_LABEL", Text(view, "Header(Clone)/m_TitleText"));
    }

    [Fact]
    public void SettingsTogglesSaveTheirPreferencesAndTheSoundFollowsThem()
    {
        var view = OpenSettings();
        var soundEffects = view.GetComponentInChildren<SoundEffectsSection>().GetComponentInChildren<BUIToggleSwitch>();
        var voiceovers = view.GetComponentInChildren<VoiceoversSection>().GetComponentInChildren<BUIToggleSwitch>();
        var switchSides = view.GetComponentInChildren<SwitchPlayerSideSection>().GetComponentInChildren<BUIToggleSwitch>();
        Assert.True(soundEffects.isOn);
        Assert.True(voiceovers.isOn);
        Assert.False(switchSides.isOn);

        soundEffects.isOn = false;
        voiceovers.isOn = false;
        switchSides.isOn = true;
        Assert.False(UserPreferences.SoundEffectsEnabled);
        Assert.False(AudioManager.Instance.IsVOEnabled);
        Assert.True(GGTUserPreferences.SwitchPlayerSideEnabled);
        AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton");
        EngineHost.Frames(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

        // The next run's settings screen shows what was saved.
        Restart();
        view = OpenSettings();
        Assert.False(view.GetComponentInChildren<SoundEffectsSection>().GetComponentInChildren<BUIToggleSwitch>().isOn);
        Assert.False(view.GetComponentInChildren<VoiceoversSection>().GetComponentInChildren<BUIToggleSwitch>().isOn);
        Assert.True(view.GetComponentInChildren<SwitchPlayerSideSection>().GetComponentInChildren<BUIToggleSwitch>().isOn);
    }

    [Fact]
    public void PermissionsGuideRequestsTheCameraAndClosesWhenGranted()
    {
        // The GUI camera of the boot scene.
        var guiCamera = new GameObject("GUICamera");
        guiCamera.SetActive(false);
        guiCamera.AddComponent<Camera>();
        guiCamera.AddComponent<ManagedCamera>().m_CameraName = "GUICamera";
        guiCamera.SetActive(true);

        Flow.Initialize("XML/TestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);
        Assert.True(Flow.TriggerAction("GO_TO_PERMISSIONS"));
        EngineHost.Frames(3);
        Assert.Equal("PERMISSIONS", Flow.CurrentView.Key);
        Assert.Contains("com.Permissions.Permissions.RequestPermission(0, PermissionsGuide, OnPermissionsComplete)", AndroidJavaObject.Calls);

        // The device answers the request.
        GameObject.Find("PermissionsGuide").SendMessage("OnPermissionsComplete", Permissions.PERMISSION_CALLBACK_GRANTED);
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<PermissionsGuide>());
    }

    [Fact]
    public void ClockMovedBackOfflineIsInvalidPastTheGracePeriodAndStaysSoAfterARestart()
    {
        // The last online session saw the server's time half a day ahead of the clock now: within the day of grace.
        LastOnlineSessionAt(DateTime.Now.AddHours(12));
        Restart();
        EngineHost.Frames(3);
        Assert.True(ValidatedTime.IsValid);

        // Two days ahead: the clock was moved back too far.
        LastOnlineSessionAt(DateTime.Now.AddDays(2));
        Restart();
        EngineHost.Frames(3);
        Assert.False(ValidatedTime.IsValid);

        Restart();
        Assert.False(ValidatedTime.IsValid);
        EngineHost.Frames(3);
        Assert.False(ValidatedTime.IsValid);
    }

    public override void Dispose()
    {
        ResetStatics(typeof(ValidatedTime));
        base.Dispose();
    }

    // ----- Settings screen ----- //

    // The settings scene as the project's scene content lays it out.
    SettingsView OpenSettings()
    {
        Scenes.Apply();
        Flow.Launch("XML/Flow", "SETTINGS", false);
        EngineHost.Frames(3);
        return Object.FindObjectOfType<SettingsView>();
    }

    static string Text(Component view, string path)
    {
        return view.transform.Find(path).GetComponent<BUIText>().Value;
    }

    // ----- Restarts ----- //

    // The program starts again on the data it saved; its static state is new, as in a new process.
    void Restart()
    {
        EngineHost.Reset(DataPath);
        ResetStatics(typeof(ValidatedTime));
        EngineHost.Boot();
    }

    static void ResetStatics(Type type)
    {
        foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!field.IsLiteral && !field.IsInitOnly)
            {
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
        }
        type.TypeInitializer.Invoke(null, null);
    }

    // The clock and server times a session with internet time leaves in the saved data.
    static void LastOnlineSessionAt(DateTime time)
    {
        SaveManager.Instance.Save("NtpTime", time.ToString());
        SaveManager.Instance.Save("DeviceTime", time.ToString());
        EngineHost.Frames(1);
    }
}
