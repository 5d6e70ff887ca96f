using System;
using UnityEngine;

/// <summary>
/// Device and application helpers.
/// </summary>
public static class Utils
{
	#region Constants

	private const string DEBUG_TAG = "Utils";
	private const string VERSION_LABEL_FORMAT = "v{0}";

	#endregion

	#region Methods

	/// <summary>
	/// The application's version as the settings screen shows it.
	/// </summary>
	public static string GetVersionLabelString()
	{
		return string.Format(VERSION_LABEL_FORMAT, Application.version);
	}

	/// <summary>
	/// The time since the device started, in seconds.
	/// </summary>
	public static long GetDeviceUptime()
	{
		return Environment.TickCount64 / 1000L;
	}

	/// <summary>
	/// Shows the platform's own message box. This machine has none, so the message goes to the log
	/// and counts as confirmed.
	/// </summary>
	public static void ShowNativePopup(string title, string message, string confirmButtonText, string cancelButtonText, Action onConfirmed, bool isCancelable)
	{
		Debudge.Log(DEBUG_TAG, string.Format("Native popup: {0} - {1} [{2}]", title, message, confirmButtonText));

		if (onConfirmed != null)
		{
			onConfirmed();
		}
	}

	#endregion
}
