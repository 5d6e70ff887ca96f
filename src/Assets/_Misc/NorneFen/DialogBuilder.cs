using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TelraTia.BelnoTra.Views.Dialogs
{
    /// <summary>
    /// Describes a dialog (its message and buttons, and who hears its answer) and shows it: the flow opens the dialog
    /// popup with the builder as its parameter. The dialog calls Confirmed or Cancelled for the button pressed, then
    /// Closed once it is gone.
    /// </summary>
    public class DialogBuilder
    {
        public const string DIALOG_BUILDER_PARAMETER_KEY = "DIALOG_BUILDER";

        private const string SHOW_DIALOG_FLOW_ACTION = "GO_TO_DIALOG_PROMPT";

        public Action Confirmed;
        public Action Cancelled;
        public Action Closed;

        /// <summary>
        /// Whether the texts are localization keys rather than the texts to show.
        /// </summary>
        public bool IsLocalized { get; set; }

        public string MessageText { get; set; }

        public string ConfirmButtonText { get; set; }

        /// <summary>
        /// The text of the cancel button; a dialog without one has no cancel button.
        /// </summary>
        public string CancelButtonText { get; set; }

        /// <summary>
        /// The size of the message text, in place of the dialog's own.
        /// </summary>
        public int TextSizeOverride { get; set; }

        public void ShowDialog()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(DIALOG_BUILDER_PARAMETER_KEY, this);

            FlowManager.Instance.TriggerAction(SHOW_DIALOG_FLOW_ACTION, parameters, null, LoadSceneMode.Additive);
        }
    }
}
