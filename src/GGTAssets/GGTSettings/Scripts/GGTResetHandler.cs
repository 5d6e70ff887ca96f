/*
 * Reset handler for the settings screen. It passes its static Reset routine to the ResetHandler
 * base; C# allows no instance members in a base constructor call, so the routine has to be static.
 * When it runs, Reset clears character data, audio service state and mission progression, then
 * shows a localized dialog whose confirm button starts the GO_TO_SPLASH flow action with an
 * additive scene load.
 */
using TelraTia.BelnoTra.Views.Dialogs;
using TelraTia.Settings.Configurations;
using UnityEngine.SceneManagement;

public class GGTResetHandler : ResetHandler 
{
    // Constants ======================================================================================
    private const string MESSAGE_TEXT_KEY = "RESET_ALL_COMPLETE";
    private const string CONFIRM_BUTTON_KEY = "CONFIRM_BUTTON_MSG";

    // Constructors ===================================================================================
    public GGTResetHandler()
        : base(Reset)
    {

    }

    // Private Methods ================================================================================
    private static void Reset()
    {
        // Data is cleared before the dialog appears, so the splash flow starts from the reset
        // state.
        ResetData();
        ShowResetCompletePopup();
    }

    // Popup stuff ------------------------------------------------------
    private static void ShowResetCompletePopup()
    {
        DialogBuilder dialogBuilder = new DialogBuilder();
        // With IsLocalized set, MessageText and ConfirmButtonText hold localization keys, not
        // display text.
        dialogBuilder.IsLocalized = true;
        dialogBuilder.MessageText = MESSAGE_TEXT_KEY;
        dialogBuilder.ConfirmButtonText = CONFIRM_BUTTON_KEY;
        dialogBuilder.Confirmed += OnResetPopupClosed;
        dialogBuilder.ShowDialog();
    }

    private static void OnResetPopupClosed()
    {
        FlowManager.Instance.TriggerAction("GO_TO_SPLASH", null, null, LoadSceneMode.Additive);
    }

    // Data ------------------------------------------------------------------
    private static void ResetData()
    {
        ApplicationServices.Instance.CharactersService.CharacterDatas.ResetAllCharacterDatas();
        ApplicationServices.Instance.AudioService.Reset();
        MissionMap.ResetAllProgression();
    }
}
