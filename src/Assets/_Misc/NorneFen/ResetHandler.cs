/*
 * Shows a localized confirmation dialog and runs the actions given to the constructor only when
 * the user confirms. Either button closes the flow, and confirming also calls the base class's
 * InvokeActions.
 */
using System;
using TelraTia.BelnoTra.Views.Dialogs;

namespace TelraTia.Settings.Configurations
{
    public class ResetHandler : SettingsFunctionHandler
    {
        public ResetHandler(params Action[] actions) : base(actions)
        {
        }

        public void ShowConfirmationPrompt()
        {
            DialogBuilder builder = new DialogBuilder();
            // The texts set below are localization keys, so this flag tells the dialog to resolve
            // them.
            builder.IsLocalized = true;
            builder.CancelButtonText = LocalizationKeys.CANCEL_BUTTON_TEXT;
            builder.ConfirmButtonText = LocalizationKeys.CONFIRM_BUTTON_TEXT;
            builder.MessageText = LocalizationKeys.MESSAGE_TEXT;
            builder.Cancelled += TriggerCloseFlowAction;
            // Confirmed has two handlers, so confirming both closes the flow and runs the actions,
            // while cancelling only closes.
            builder.Confirmed += TriggerCloseFlowAction;
            builder.Confirmed += InvokeActions;
            builder.ShowDialog();
        }

        private static void TriggerCloseFlowAction()
        {
            // The CLOSE action is sent with no argument.
            TriggerFlowAction(FlowActions.CLOSE, null);
        }

        private static class FlowActions
        {
            public const string CLOSE = "CLOSE";
        }

        private static class LocalizationKeys
        {
            public const string CANCEL_BUTTON_TEXT = "CANCEL_BUTTON_MSG";
            public const string CONFIRM_BUTTON_TEXT = "CONFIRM_BUTTON_MSG";
            public const string MESSAGE_TEXT = "RESET_ALL_CONFIRM_MSG";
        }

    }
}
