/// <summary>
/// Whether the debug buttons and windows are shown. They are not, in a release build.
/// </summary>
public static class DisplayDebugButtons
{
	public static bool DisplayDebugButton
	{
		get { return false; }
	}
}
