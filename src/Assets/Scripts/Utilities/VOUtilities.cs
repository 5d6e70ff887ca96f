/*
 * Maps track types and train IDs to voice-over key strings, and picks a random key from fixed
 * groups for stunt and race-win lines. The three dictionaries are static read-only references
 * shared by every caller with no instance needed, and both random selectors go through
 * GetRandomVO. One static train ID records which train an upsell voice line was last played for;
 * callers set and read it through the property.
 */
using UnityEngine;
using System.Collections.Generic;

//-- Assigns tracks and Vos to Vo so each train has its corresponding one
public class VOUtilities : MonoBehaviour {
	/// <summary>
	/// Only four track types have an entry, so indexing with any other type throws
	/// KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_TYPE_TO_TRACK_NAME_VO = new Dictionary<GameEnums.eTrackTypes, string> () {
		{GameEnums.eTrackTypes.FUNNEL_TUNNEL, "TRACK_NAME_FUNNEL_TUNNEL"},
		{GameEnums.eTrackTypes.DARING_DOCKS, "TRACK_NAME_DARING_DOCKS"},
		{GameEnums.eTrackTypes.CHILLY_CASTLE, "TRACK_NAME_FRANTIC_FORTRESS"},
		{GameEnums.eTrackTypes.ROARING_FALLS, "TRACK_NAME_ROARING_FALLS"}
	};

	public static readonly Dictionary< GameEnums.eTrackTypes, string >TRACK_TYPE_TO_PRESENTATION_VO = new Dictionary<GameEnums.eTrackTypes, string>() {
		{GameEnums.eTrackTypes.FUNNEL_TUNNEL, "RACESTART_TRACK_PRESENTATION_FT"},
		{GameEnums.eTrackTypes.DARING_DOCKS, "RACESTART_TRACK_PRESENTATION_DD"},
		{GameEnums.eTrackTypes.CHILLY_CASTLE, "RACESTART_TRACK_PRESENTATION_FF_1"},
		{GameEnums.eTrackTypes.ROARING_FALLS, "RACESTART_TRACK_PRESENTATION_RF_1"}
	};

	/// <summary>
	/// NONE has no entry here, so indexing with it throws KeyNotFoundException; check or use
	/// TryGetValue first.
	/// </summary>
	public static readonly Dictionary< GameEnums.eTrainIDs, string> TRAIN_IDS_TO_VO_NAME = new Dictionary<GameEnums.eTrainIDs, string>()
	{
		{GameEnums.eTrainIDs.ASHIMA,			"CHAR_NAME_ASHIMA"},
		{GameEnums.eTrainIDs.BELLE,				"CHAR_NAME_BELLE"},
		{GameEnums.eTrainIDs.DIESEL,			"CHAR_NAME_DIESEL"},
		{GameEnums.eTrainIDs.DIESEL_10,			"CHAR_NAME_DIESEL10"},
		{GameEnums.eTrainIDs.EDWARD,			"CHAR_NAME_EDWARD"},
		{GameEnums.eTrainIDs.EMILY,				"CHAR_NAME_EMILY"},
		{GameEnums.eTrainIDs.FLYNN,				"CHAR_NAME_FLYNN"},
		{GameEnums.eTrainIDs.GORDON,			"CHAR_NAME_GORDON"},
		{GameEnums.eTrainIDs.JAMES,				"CHAR_NAME_JAMES"},
		{GameEnums.eTrainIDs.MARVIS,			"CHAR_NAME_MARVIS"},
		{GameEnums.eTrainIDs.NIA,				"CHAR_NAME_NIA"},
		{GameEnums.eTrainIDs.PERCY,				"CHAR_NAME_PERCY"},
		{GameEnums.eTrainIDs.REBECCA,			"CHAR_NAME_REBECCA"},
		{GameEnums.eTrainIDs.ROSIE,				"CHAR_NAME_ROSIE"},
		{GameEnums.eTrainIDs.RYAN,				"CHAR_NAME_RYAN"},
		{GameEnums.eTrainIDs.SPENCER,			"CHAR_NAME_SPENCER"},
		{GameEnums.eTrainIDs.STREAMLINED_GORDON,"CHAR_NAME_STREAMLINED_GORDON"},
		{GameEnums.eTrainIDs.STREAMLINED_LORVOLIA,"CHAR_NAME_STREAMLINED_LORVOLIA"},
		{GameEnums.eTrainIDs.LORVOLIA,			"CHAR_NAME_LORVOLIA"},
		{GameEnums.eTrainIDs.TOBY,				"CHAR_NAME_TOBY"},
		{GameEnums.eTrainIDs.VICTOR,			"CHAR_NAME_VICTOR"},
		{GameEnums.eTrainIDs.YONG_BAO,			"CHAR_NAME_YONGBAO"}
	};

	/// <summary>
	/// Starts at NONE, meaning no upsell line has been recorded; being static, it is shared by all
	/// callers.
	/// </summary>
	static GameEnums.eTrainIDs m_TrainUpsellVOPlayedFor = GameEnums.eTrainIDs.NONE;
	public static GameEnums.eTrainIDs TrainUpsellVOPlayedFor
	{
		get{return m_TrainUpsellVOPlayedFor;}
		set{m_TrainUpsellVOPlayedFor = value;}
	}

	public static string GetRandomStuntVO()
	{
		return GetRandomVO("RACING_STUNT_A", "RACING_STUNT_B", "RACING_STUNT_C", "RACING_STUNT_D");
	}
	public static string GetRandomRaceWinVO()
	{
		return GetRandomVO ("RACING_FINISH_WIN_2_A", "RACING_FINISH_WIN_2_B", "RACING_FINISH_WIN_2_C");
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound, so with four keys it returns 0 to 3
	/// and every result is a valid index. At least one key is required: with none, Range(0, 0)
	/// returns 0 and indexing the empty array throws.
	/// </summary>
	public static string GetRandomVO(params string[] VOs)
	{
		return VOs[Random.Range (0, VOs.Length)];
	}
}
