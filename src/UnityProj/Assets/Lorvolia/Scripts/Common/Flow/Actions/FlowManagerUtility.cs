/*
 * Shows popups in two ways. Message and yes/no boxes build a parameter dictionary and hand it to
 * FlowManager.TriggerAction, which opens the popup action additively over the current scene.
 * Native popups pass localized title, message and button text to Utils. ShowResetPopup reuses the
 * yes/no path with its own action key, and the two-argument native overload adds the default
 * confirm-button key.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public static class FlowManagerUtility
{
	private const string YES_NO_POPUP_KEY = "YesNoPopup";

	private const string MESSAGE_BOX_POPUP_KEY = "MessageBoxPopup";

	private const string RESET_POPUP_KEY = "ResetPopup";

	private const string MESSAGE_BOX_TEXT_KEY = "MessageBoxText";

	private const string YES_NO_MESSAGE_BOX_TEXT_KEY = "YesNoMessageBoxText";

	private const string TITLE_MESSAGE_BOX_KEY = "MessageBoxTitle";

	private const string YES_BUTTON_KEY = "YesButton";

	private const string NO_BUTTON_KEY = "NoButton";

	private const string YES_BUTTON_MSG = "YesButtonMsg";

	private const string NO_BUTTON_MSG = "NoButtonMsg";

	private const string CONFIRM_BUTTON_MSG_KEY = "CONFIRM_BUTTON_MSG";

	private const string NO_INTERNET_POPUP_TITLE_KEY = "NO_INTERNET_POPUP_TITLE";

	private const string NO_INTERNET_POPUP_MSG_KEY = "NO_INTERNET_POPUP_MSG";

	private const string RESET_GAME_MSG_KEY = "Reset_PopUp";

	/// <summary>
	/// The same string serves as the action key and as the dictionary key that carries the
	/// unlocalized message.
	/// </summary>
	public static void ShowMessageBox(string message)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("MessageBoxPopup", message);
		FlowManager.Instance.TriggerAction("MessageBoxPopup", dictionary, null, LoadSceneMode.Additive);
	}

	public static void ShowResetPopup()
	{
		string localizedString = LocalizationManager.Instance.GetLocalizedString("Reset_PopUp");
		ShowYesNoMessageBox(localizedString, "ResetPopup");
	}

	/// <summary>
	/// A given parameters dictionary is the one filled, so it must not already hold MessageBoxText,
	/// MessageBoxTitle, YesButton or NoButton, because Dictionary.Add throws ArgumentException on a
	/// duplicate key. Passing the same dictionary twice fails for that reason.
	/// </summary>
	public static void ShowYesNoMessageBox(string message, string actionKey = "YesNoPopup", Dictionary<string, object> parameters = null)
	{
		string message2 = "Yes";
		string message3 = "No";
		message2 = LocalizationManager.Instance.GetLocalizedString("YesButtonMsg");
		message3 = LocalizationManager.Instance.GetLocalizedString("NoButtonMsg");
		Dictionary<string, object> dictionary = (parameters == null) ? new Dictionary<string, object>() : parameters;
		dictionary.Add("MessageBoxText", message);
		dictionary.Add("MessageBoxTitle", string.Empty);
		dictionary.Add("YesButton", message2);
		dictionary.Add("NoButton", message3);
		FlowManager.Instance.TriggerAction(actionKey, dictionary, null, LoadSceneMode.Additive);
	}

	public static void ShowNoWifiPopup()
	{
		ShowNativePopup("NO_INTERNET_POPUP_TITLE", "NO_INTERNET_POPUP_MSG");
	}

	public static void ShowNativePopup(string titleKey, string messageKey)
	{
		ShowNativePopup(titleKey, messageKey, "CONFIRM_BUTTON_MSG");
	}

	public static void ShowNativePopup(string titleKey, string messageKey, string buttonKey)
	{
		string localizedString = LocalizationManager.Instance.GetLocalizedString(titleKey);
		string localizedString2 = LocalizationManager.Instance.GetLocalizedString(messageKey);
		string localizedString3 = LocalizationManager.Instance.GetLocalizedString(buttonKey);
		// When localization returns null or empty, the title and message fall back to their raw
		// keys. The button text is passed as returned.
		Utils.ShowNativePopup(string.IsNullOrEmpty(localizedString) ? titleKey : localizedString, string.IsNullOrEmpty(localizedString2) ? messageKey : localizedString2, localizedString3, null, null, true);
	}
}
