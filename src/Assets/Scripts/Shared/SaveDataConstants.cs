/// <summary>
/// Keys of the saved data the race reads and writes.
/// </summary>
public static class SaveDataConstants
{
	public const string LAST_MISSION_FAILED = "LAST_MISSION_FAILED";
	public const string LAST_MISSION_FAILED_VO_PLAYED = "LAST_MISSION_FAILED_VO_PLAYED";
	public const string TELEMETRY_FTUX_RACE_COMPLETED = "TELEMETRY_FTUX_RACE_COMPLETED";
}
