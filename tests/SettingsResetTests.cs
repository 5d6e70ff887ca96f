using TelraTia.BelnoTra;
using TelraTia.BelnoTra.Views.Dialogs;
using UnityEngine;
using Xunit;

// Settings' reset row and the dialog it opens, touched as a finger would: cancelled, nothing changes; confirmed, it
// clears the saved game and the loaded trains' upgrades, and the completion message returns to the splash.
public class SettingsResetTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // The open dialog's part at the path.
    static Transform Dialog(string path)
    {
        Assert.Equal("DIALOG_PROMPT", Flow.CurrentView.Key);
        return Object.FindObjectOfType<DialogPromptView>().transform.Find(path);
    }

    [Fact]
    public void ResetConfirmedClearsTheSavedGameMapProgressAndAudioStateThenReturnsToTheSplash()
    {
        var reset = SettingsHomeTests.OpenSettings().GetComponentInChildren<ResetSection>().transform.Find("m_ResetButton");
        var services = ApplicationServices.Instance;

        // A game in progress: a train's upgrades, a mission map rival beaten, a voiceover heard this session.
        var lorvolia = services.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        lorvolia.CogWheelProgression = 3;
        lorvolia.CurrentBoostStat = 2;
        lorvolia.SaveAll();
        string rivalLevel = MissionMap.GetFormattedSaveKey(GameEnums.eTrainIDs.LORVOLIA, MissionMap.MISSION_RIVAL_LEVEL_SAVE_KEY);
        SaveManager.Instance.Save(rivalLevel, 2);
        services.AudioService.AddToOncePerGameSessionVOs("TITLESCREEN_MULTI_LOCKED_ALT");
        string cogs = GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.LORVOLIA] + "_COG_PROGRESSION";
        Assert.True(SaveManager.Instance.ContainsKey(cogs));

        // Cancelled: nothing changes.
        SettingsHomeTests.Touch(reset);
        Assert.Equal("RESET_ALL_CONFIRM_MSG", Dialog("m_MessageText").GetComponent<BUIText>().Value);
        SettingsHomeTests.Touch(Dialog("m_CancelButton"));
        Assert.Equal("SETTINGS", Flow.CurrentView.Key);
        Assert.True(SaveManager.Instance.ContainsKey(cogs));

        // Confirmed: the data goes, and the completion message, with one button, leads back to the splash.
        SettingsHomeTests.Touch(reset);
        SettingsHomeTests.Touch(Dialog("m_ConfirmButton"));
        Assert.False(SaveManager.Instance.ContainsKey(cogs));
        Assert.Equal(0, lorvolia.CogWheelProgression);
        Assert.Equal(0, lorvolia.CurrentBoostStat);
        Assert.False(SaveManager.Instance.ContainsKey(rivalLevel));
        Assert.True(services.AudioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"));
        Assert.Equal("RESET_ALL_COMPLETE", Dialog("m_MessageText").GetComponent<BUIText>().Value);
        Assert.False(Dialog("m_CancelButton").gameObject.activeSelf);
        SettingsHomeTests.Touch(Dialog("m_ConfirmButton"));
        Assert.True(Flow.IsViewOnTheStack("SPLASH"));
    }
}
