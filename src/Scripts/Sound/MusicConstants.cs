/// <summary>
/// Holds the names of the music events as string constants, each equal to its own field name: four
/// jingles for card evolution, cog completion, and race loss or win, and seven music tracks for the
/// cog piece, fly-by, main menu and four races. Being const, the values are compiled into each
/// caller.
/// </summary>
public static class MusicConstants
{
	#region Event Names

	public const string GGT2_Jingle_CardEvolution = "GGT2_Jingle_CardEvolution";
	public const string GGT2_Jingle_CogComplete = "GGT2_Jingle_CogComplete";
	public const string GGT2_Jingle_RaceLost = "GGT2_Jingle_RaceLost";
	public const string GGT2_Jingle_RaceWon = "GGT2_Jingle_RaceWon";
	public const string GGT2_Music_CogPiece = "GGT2_Music_CogPiece";
	public const string GGT2_Music_FlyBY = "GGT2_Music_FlyBY";
	public const string GGT2_Music_MainMenu = "GGT2_Music_MainMenu";
	public const string GGT2_Music_RaceCastle = "GGT2_Music_RaceCastle";
	public const string GGT2_Music_RaceDocks = "GGT2_Music_RaceDocks";
	public const string GGT2_Music_RaceFalls = "GGT2_Music_RaceFalls";
	public const string GGT2_Music_RaceFunnel = "GGT2_Music_RaceFunnel";

	#endregion
}
