// The popups over the main menu: the locked two-player popup's Store and Close buttons, each with its collider,
// clear of the menu's buttons at rest; where an idle punch grows them over a popup button, the popup's button comes
// first (its touch priority, above the menu's). The dialog popup's confirm and cancel buttons, each with its collider
// and its label on it, below its message and clear of the settings' rows.
using TelraTia.BelnoTra.Views.Dialogs;
using UnityEngine;

public static partial class Scenes
{
    static void TwoPlayersLockedPopup(GameObject root)
    {
        var view = root.GetComponent<TwoPlayersLockedPopupView>();
        PopupButton(view, "m_StoreButton", 0f, -260f, 240f, 90f);
        PopupButton(view, "m_CloseButton", 300f, 220f, 90f, 90f);
    }

    static void DialogPrompt(GameObject root)
    {
        var view = root.GetComponent<DialogPromptView>();
        ((Component)Get(view, "m_ConfirmButtonText")).transform.SetParent(Touchable(view, "m_ConfirmButton", -130f, -200f, 220f, 90f).transform, false);
        ((Component)Get(view, "m_CancelButtonText")).transform.SetParent(Touchable(view, "m_CancelButton", 130f, -200f, 220f, 90f).transform, false);
    }

    // A popup's button, its touch priority set as its scene holds it before it registers for touches.
    static void PopupButton(Component owner, string field, float x, float y, float width, float height)
    {
        var button = (UIButton)Touchable(owner, field, x, y, width, height);
        button.enabled = false;
        Set(button, "m_TouchPriority", TouchHandler.Priority.Interface5);
        button.enabled = true;
    }
}
