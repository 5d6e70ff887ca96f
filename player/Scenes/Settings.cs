// The settings scene's content: its header (the title and the Home button), the rows of its sections (sound effects,
// voiceovers, and the store, which the configuration leaves off), the version line, and the switch-side and reset rows
// that the game's configuration adds to the list, third and last. The Home button, each row's toggle and the reset
// row's button hold their colliders.
using TelraTia.BelnoTra;
using TelraTia.Settings.Initialization;
using TelraTia.Settings.Views;
using TelraTia.Settings.Views.Sections;
using UnityEngine;

public static partial class Scenes
{
    static void Settings(GameObject root)
    {
        var customRows = SettingsInitializer.Configuration.CustomButtons;
        if (customRows.Count == 0)
        {
            customRows.Add(SettingsRow<SwitchPlayerSideSection>("Row02_SwitchPlayerSide", "SWITCH_PLAYER_SIDE", 2).gameObject);
            var reset = SettingsRow<ResetSection>("Row04_Reset", "RESET", 4);
            Touchable(reset, "m_ResetButton", 300f, -300f, 160f, 80f);
            customRows.Add(reset.gameObject);
        }

        var header = Resources.Load<SettingsHeader>("Header");
        var home = (FlowButtonEffect)Get(header, "m_HomeButtonFlowEffect");
        if (home.GetComponent<BUIButton>() == null)
        {
            home.gameObject.AddComponent<BUIButton>();
        }
        Touchable(home, -440f, 320f, 120f, 100f);
        Object.Instantiate(header, root.transform);

        Transform content = root.transform.Find("m_Content");
        Object.Instantiate(SettingsRow<SoundEffectsSection>("Row00_SoundEffects", "SOUND_EFFECTS", 0), content);
        Object.Instantiate(SettingsRow<VoiceoversSection>("Row01_Voiceovers", "VOICEOVERS", 1), content);
        Object.Instantiate(SettingsRow<SettingsSection>("Row02_Store", "STORE", 3), content);
        Object.Instantiate(Resources.Load<SettingsVersionText>("Version"), root.transform);
    }

    // A row of the settings list: its section, and its toggle, if it has one, at the right of the row's place.
    static T SettingsRow<T>(string path, string sectionId, int place) where T : SettingsSection
    {
        T row = Resources.Load<T>(path);
        OnGuiLayer(row.gameObject);
        Set(row, "m_SectionId", sectionId);
        foreach (BUIToggleSwitch toggle in row.GetComponentsInChildren<BUIToggleSwitch>(true))
        {
            Touchable(toggle, 300f, 180f - 120f * place, 160f, 80f);
        }
        return row;
    }
}
