using UnityEngine;

/// <summary>
/// Tagged logging: each message is prefixed with the module tag that sent it.
/// </summary>
public static class Debudge
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Log(string tag, string message)
	{
		Debug.Log("[" + tag + "] " + message);
	}

	public static void LogFormat(string tag, string format, params object[] args)
	{
		Log(tag, string.Format(format, args));
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogWarning(string tag, string message)
	{
		Debug.LogWarning("[" + tag + "] " + message);
	}

	public static void LogWarningFormat(string tag, string format, params object[] args)
	{
		LogWarning(tag, string.Format(format, args));
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
