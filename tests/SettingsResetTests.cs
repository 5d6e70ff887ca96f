using System.Collections.Generic;
using TelraTia.BelnoTra.Views.Dialogs;
using UnityEngine;
using Xunit;

// The dialog prompt as a scene would hold it (the first commit has no dialog view): it shows the builder it is given
// and answers through it, as its buttons would.
public class TestDialogPromptView : View
{
    public DialogBuilder Builder { get; private set; }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        Builder = (DialogBuilder)parameters[DialogBuilder.DIALOG_BUILDER_PARAMETER_KEY];
    }
}

// Settings' Reset: confirmed, it clears the saved game and returns to the splash.
public class SettingsResetTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    static TestDialogPromptView Dialog()
    {
        EngineHost.Frames(3);
        Assert.Equal("DIALOG_PROMPT", Flow.CurrentView.Key);
        return Object.FindObjectOfType<TestDialogPromptView>();
    }

    [Fact]
    public void ResetConfirmedClearsTheSavedGameMapProgressAndAudioStateThenReturnsToTheSplash()
    {
        Object.Instantiate(Resources.Load<ApplicationServices>("ApplicationServices")).Init();
        var services = ApplicationServices.Instance;
        Flow.Initialize("XML/ResetTestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);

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
        var reset = new GGTResetHandler();
        reset.ShowConfirmationPrompt();
        var dialog = Dialog();
        Assert.Equal("RESET_ALL_CONFIRM_MSG", dialog.Builder.MessageText);
        dialog.Builder.Cancelled();
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);
        Assert.True(SaveManager.Instance.ContainsKey(cogs));

        // Confirmed: the data goes, and the completion message leads back to the splash.
        reset.ShowConfirmationPrompt();
        Dialog().Builder.Confirmed();
        Assert.False(SaveManager.Instance.ContainsKey(cogs));
        Assert.False(SaveManager.Instance.ContainsKey(rivalLevel));
        Assert.True(services.AudioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"));
        var done = Dialog();
        Assert.Equal("RESET_ALL_COMPLETE", done.Builder.MessageText);
        done.Builder.Confirmed();
        EngineHost.Frames(3);
        Assert.Equal("SPLASH", Flow.CurrentView.Key);
    }
}
