using UnityEngine;

/// <summary>
/// Tells which project of the family this build is: its application identifier.
/// </summary>
public static class UniqueProjectIdentifier
{
	public static string GlobalIdentifier
	{
		get { return Application.identifier; }
	}
}
