/// <summary>
/// Groups the game's enumerations as nested types, so each one is reached through GameEnums, which
/// has no other members. Most of them use 0 for NONE, but eScreenRatio, eSupportedLanguages and
/// eTelemetryFtuxSteps put a real value at 0.
/// </summary>
public class GameEnums : object {

	// Public Enums
	public enum eAutoPilotTypes {
		NONE = 0,
		JUMP = 1,
		DROP = 2,
		TRACK_DROP = 3
	}

	public enum eBoostTypes {
		NONE = 0,
		FLASH_FIRE = 1,
		THUNDER_DRIVE = 2,
		WHEELIE_SURF = 3,
		WHIRLY_WIND = 4,
		SHOOTING_STAR = 5
	}

	public enum eDeviceType {
		NONE = 0,
		IPAD = 1,
		IPHONE = 2
	}

	public enum eGameModes {
		NONE = 0,
		SINGLE_PLAYER = 1,
		TWO_PLAYERS = 2,
		CARD_COLLECTION = 3
	}

	public enum eScreenRatio {
		iPhone_16_9 = 0,
		ratio_16_10 = 1,
		iPhone_3_2 = 2,
		iPad_4_3 = 3,
		iPhone_X = 4
	}

	public enum eSupportedLanguages {
		ENGLISH = 0,
		FRENCH = 1,
		GERMAN = 2,
		SPANISH = 3,
		PORTUGUESE = 4,
		DUTCH = 5,
		ITALIAN = 6,
		RUSSIAN = 7,
		JAPANESE = 8,
		CHINESE = 9,
		CHINESE_TRADITIONAL = 10
	}

	public enum eTelemetryFtuxSteps {
		CHARACTER_SELECTED = 0,
		MISSION_MAP_ACCESSED = 1,
		RIVAL_SELECTED = 2,
		RACE_INTRO = 3,
		RACE_STARTED = 4,
		RACE_COMPLETED = 5,
		PAYOFF_STARTED = 6,
		PAYOFF_COMPLETED = 7,
		RETURN_TO_MISSION_MAP = 8
	}

	public enum eTrackPreviewBorderColors {
		NONE = 0,
		RED = 1,
		YELLOW = 2,
		ORANGE = 3,
		BLUE = 4,
		GREEN = 5
	}

	public enum eTrackTypes {
		NONE = 0,
		/// <summary>
		/// NONE, NO_TRACK_SELECTED and SIMPLE all share the value 0, so they compare equal and
		/// can't be told apart once stored, and ToString on 0 may give any of the three names.
		/// </summary>
		NO_TRACK_SELECTED = NONE,
		SIMPLE = NONE,
		FUNNEL_TUNNEL = 1,
		DARING_DOCKS = 2,
		CHILLY_CASTLE = 3,
		ROARING_FALLS = 4
	}

	public enum eTrainIDs {
		/// <summary>
		/// INVALID is -1 and NONE is 0, so these are two distinct values and a check must handle
		/// each one.
		/// </summary>
		INVALID = -1,
		NONE = 0,
		LORVOLIA = 1,
		JAMES = 2,
		PERCY = 3,
		EMILY = 4,
		TOBY = 5,
		GORDON = 6,
		HENRY = 7,
		SPENCER = 8,
		BELLE = 9,
		DIESEL_10 = 10,
		ASHIMA = 11,
		ROSIE = 12,
		VICTOR = 13,
		MARVIS = 14,
		FLYNN = 15,
		DIESEL = 16,
		EDWARD = 17,
		NIA = 18,
		YONG_BAO = 19,
		STREAMLINED_LORVOLIA = 20,
		STREAMLINED_GORDON = 21,
		REBECCA = 22,
		RYAN = 23,
		SALTY = 24
	}
} // GameEnums
