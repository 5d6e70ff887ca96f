using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's fixed data: names, resource paths, store packs, sounds and save keys of the trains and tracks.
/// Names follow the ids (GORDON is "Gordon", DARING_DOCKS is "DaringDocks"): a train's and a track's name is
/// also its item name in the pack definitions, and a pack's name is its store product id.
/// </summary>
public static class GameConstants
{
	#region Trains

	// Name of each playable train: its save key prefix, scroller item id and pack item name.
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_IDS_TO_CHARACTER_NAME = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, "Lorvolia" },
		{ GameEnums.eTrainIDs.PERCY, "Percy" },
		{ GameEnums.eTrainIDs.JAMES, "James" },
		{ GameEnums.eTrainIDs.EMILY, "Emily" },
		{ GameEnums.eTrainIDs.TOBY, "Toby" },
		{ GameEnums.eTrainIDs.NIA, "Nia" },
		{ GameEnums.eTrainIDs.REBECCA, "Rebecca" },
		{ GameEnums.eTrainIDs.GORDON, "Gordon" },
		{ GameEnums.eTrainIDs.SPENCER, "Spencer" },
		{ GameEnums.eTrainIDs.ROSIE, "Rosie" },
		{ GameEnums.eTrainIDs.ASHIMA, "Ashima" },
		{ GameEnums.eTrainIDs.YONG_BAO, "YongBao" },
		{ GameEnums.eTrainIDs.DIESEL, "Diesel" },
		{ GameEnums.eTrainIDs.DIESEL_10, "Diesel10" },
		{ GameEnums.eTrainIDs.FLYNN, "Flynn" },
		{ GameEnums.eTrainIDs.BELLE, "Belle" },
		{ GameEnums.eTrainIDs.VICTOR, "Victor" },
		{ GameEnums.eTrainIDs.RYAN, "Ryan" },
		{ GameEnums.eTrainIDs.EDWARD, "Edward" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "StreamlinedLorvolia" },
	};

	// The train that a pack item name stands for.
	public static readonly Dictionary<string, GameEnums.eTrainIDs> TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS = new Dictionary<string, GameEnums.eTrainIDs>
	{
		{ "Lorvolia", GameEnums.eTrainIDs.LORVOLIA },
		{ "Percy", GameEnums.eTrainIDs.PERCY },
		{ "James", GameEnums.eTrainIDs.JAMES },
		{ "Emily", GameEnums.eTrainIDs.EMILY },
		{ "Toby", GameEnums.eTrainIDs.TOBY },
		{ "Nia", GameEnums.eTrainIDs.NIA },
		{ "Rebecca", GameEnums.eTrainIDs.REBECCA },
		{ "Gordon", GameEnums.eTrainIDs.GORDON },
		{ "Spencer", GameEnums.eTrainIDs.SPENCER },
		{ "Rosie", GameEnums.eTrainIDs.ROSIE },
		{ "Ashima", GameEnums.eTrainIDs.ASHIMA },
		{ "YongBao", GameEnums.eTrainIDs.YONG_BAO },
		{ "Diesel", GameEnums.eTrainIDs.DIESEL },
		{ "Diesel10", GameEnums.eTrainIDs.DIESEL_10 },
		{ "Flynn", GameEnums.eTrainIDs.FLYNN },
		{ "Belle", GameEnums.eTrainIDs.BELLE },
		{ "Victor", GameEnums.eTrainIDs.VICTOR },
		{ "Ryan", GameEnums.eTrainIDs.RYAN },
		{ "Edward", GameEnums.eTrainIDs.EDWARD },
		{ "StreamlinedLorvolia", GameEnums.eTrainIDs.STREAMLINED_LORVOLIA },
	};

	// Localization keys of the trains' full names.
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_IDS_TO_LOCALIZED_FULL_NAME_KEY = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, "CHARACTER_FULL_NAME_LORVOLIA" },
		{ GameEnums.eTrainIDs.PERCY, "CHARACTER_FULL_NAME_PERCY" },
		{ GameEnums.eTrainIDs.JAMES, "CHARACTER_FULL_NAME_JAMES" },
		{ GameEnums.eTrainIDs.EMILY, "CHARACTER_FULL_NAME_EMILY" },
		{ GameEnums.eTrainIDs.TOBY, "CHARACTER_FULL_NAME_TOBY" },
		{ GameEnums.eTrainIDs.NIA, "CHARACTER_FULL_NAME_NIA" },
		{ GameEnums.eTrainIDs.REBECCA, "CHARACTER_FULL_NAME_REBECCA" },
		{ GameEnums.eTrainIDs.GORDON, "CHARACTER_FULL_NAME_GORDON" },
		{ GameEnums.eTrainIDs.SPENCER, "CHARACTER_FULL_NAME_SPENCER" },
		{ GameEnums.eTrainIDs.ROSIE, "CHARACTER_FULL_NAME_ROSIE" },
		{ GameEnums.eTrainIDs.ASHIMA, "CHARACTER_FULL_NAME_ASHIMA" },
		{ GameEnums.eTrainIDs.YONG_BAO, "CHARACTER_FULL_NAME_YONG_BAO" },
		{ GameEnums.eTrainIDs.DIESEL, "CHARACTER_FULL_NAME_DIESEL" },
		{ GameEnums.eTrainIDs.DIESEL_10, "CHARACTER_FULL_NAME_DIESEL_10" },
		{ GameEnums.eTrainIDs.FLYNN, "CHARACTER_FULL_NAME_FLYNN" },
		{ GameEnums.eTrainIDs.BELLE, "CHARACTER_FULL_NAME_BELLE" },
		{ GameEnums.eTrainIDs.VICTOR, "CHARACTER_FULL_NAME_VICTOR" },
		{ GameEnums.eTrainIDs.RYAN, "CHARACTER_FULL_NAME_RYAN" },
		{ GameEnums.eTrainIDs.EDWARD, "CHARACTER_FULL_NAME_EDWARD" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "CHARACTER_FULL_NAME_STREAMLINED_LORVOLIA" },
	};

	// Localization keys of the trains' short names (as written on the cards).
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_IDS_TO_LOCALIZED_ABBEVIATED_NAME_KEY = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, "CHARACTER_SHORT_NAME_LORVOLIA" },
		{ GameEnums.eTrainIDs.PERCY, "CHARACTER_SHORT_NAME_PERCY" },
		{ GameEnums.eTrainIDs.JAMES, "CHARACTER_SHORT_NAME_JAMES" },
		{ GameEnums.eTrainIDs.EMILY, "CHARACTER_SHORT_NAME_EMILY" },
		{ GameEnums.eTrainIDs.TOBY, "CHARACTER_SHORT_NAME_TOBY" },
		{ GameEnums.eTrainIDs.NIA, "CHARACTER_SHORT_NAME_NIA" },
		{ GameEnums.eTrainIDs.REBECCA, "CHARACTER_SHORT_NAME_REBECCA" },
		{ GameEnums.eTrainIDs.GORDON, "CHARACTER_SHORT_NAME_GORDON" },
		{ GameEnums.eTrainIDs.SPENCER, "CHARACTER_SHORT_NAME_SPENCER" },
		{ GameEnums.eTrainIDs.ROSIE, "CHARACTER_SHORT_NAME_ROSIE" },
		{ GameEnums.eTrainIDs.ASHIMA, "CHARACTER_SHORT_NAME_ASHIMA" },
		{ GameEnums.eTrainIDs.YONG_BAO, "CHARACTER_SHORT_NAME_YONG_BAO" },
		{ GameEnums.eTrainIDs.DIESEL, "CHARACTER_SHORT_NAME_DIESEL" },
		{ GameEnums.eTrainIDs.DIESEL_10, "CHARACTER_SHORT_NAME_DIESEL_10" },
		{ GameEnums.eTrainIDs.FLYNN, "CHARACTER_SHORT_NAME_FLYNN" },
		{ GameEnums.eTrainIDs.BELLE, "CHARACTER_SHORT_NAME_BELLE" },
		{ GameEnums.eTrainIDs.VICTOR, "CHARACTER_SHORT_NAME_VICTOR" },
		{ GameEnums.eTrainIDs.RYAN, "CHARACTER_SHORT_NAME_RYAN" },
		{ GameEnums.eTrainIDs.EDWARD, "CHARACTER_SHORT_NAME_EDWARD" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "CHARACTER_SHORT_NAME_STREAMLINED_LORVOLIA" },
	};

	// Train visual prefabs, under Resources.
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, "Prefabs/Trains/Visuals/Lorvolia" },
		{ GameEnums.eTrainIDs.PERCY, "Prefabs/Trains/Visuals/Percy" },
		{ GameEnums.eTrainIDs.JAMES, "Prefabs/Trains/Visuals/James" },
		{ GameEnums.eTrainIDs.EMILY, "Prefabs/Trains/Visuals/Emily" },
		{ GameEnums.eTrainIDs.TOBY, "Prefabs/Trains/Visuals/Toby" },
		{ GameEnums.eTrainIDs.NIA, "Prefabs/Trains/Visuals/Nia" },
		{ GameEnums.eTrainIDs.REBECCA, "Prefabs/Trains/Visuals/Rebecca" },
		{ GameEnums.eTrainIDs.GORDON, "Prefabs/Trains/Visuals/Gordon" },
		{ GameEnums.eTrainIDs.SPENCER, "Prefabs/Trains/Visuals/Spencer" },
		{ GameEnums.eTrainIDs.ROSIE, "Prefabs/Trains/Visuals/Rosie" },
		{ GameEnums.eTrainIDs.ASHIMA, "Prefabs/Trains/Visuals/Ashima" },
		{ GameEnums.eTrainIDs.YONG_BAO, "Prefabs/Trains/Visuals/YongBao" },
		{ GameEnums.eTrainIDs.DIESEL, "Prefabs/Trains/Visuals/Diesel" },
		{ GameEnums.eTrainIDs.DIESEL_10, "Prefabs/Trains/Visuals/Diesel10" },
		{ GameEnums.eTrainIDs.FLYNN, "Prefabs/Trains/Visuals/Flynn" },
		{ GameEnums.eTrainIDs.BELLE, "Prefabs/Trains/Visuals/Belle" },
		{ GameEnums.eTrainIDs.VICTOR, "Prefabs/Trains/Visuals/Victor" },
		{ GameEnums.eTrainIDs.RYAN, "Prefabs/Trains/Visuals/Ryan" },
		{ GameEnums.eTrainIDs.EDWARD, "Prefabs/Trains/Visuals/Edward" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "Prefabs/Trains/Visuals/StreamlinedLorvolia" },
	};

	// Wagon visual prefabs pulled by a train, under Resources. No train of the collection pulls wagons.
	public static readonly Dictionary<GameEnums.eTrainIDs, List<string>> TRAIN_IDS_TO_WAGON_PREFAB_PATH = new Dictionary<GameEnums.eTrainIDs, List<string>>();

	// Special boost of each train.
	public static readonly Dictionary<GameEnums.eTrainIDs, GameEnums.eBoostTypes> TRAIN_IDS_TO_BOOST_TYPE = new Dictionary<GameEnums.eTrainIDs, GameEnums.eBoostTypes>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, GameEnums.eBoostTypes.FLASH_FIRE },
		{ GameEnums.eTrainIDs.PERCY, GameEnums.eBoostTypes.THUNDER_DRIVE },
		{ GameEnums.eTrainIDs.JAMES, GameEnums.eBoostTypes.WHEELIE_SURF },
		{ GameEnums.eTrainIDs.EMILY, GameEnums.eBoostTypes.WHIRLY_WIND },
		{ GameEnums.eTrainIDs.TOBY, GameEnums.eBoostTypes.SHOOTING_STAR },
		{ GameEnums.eTrainIDs.NIA, GameEnums.eBoostTypes.FLASH_FIRE },
		{ GameEnums.eTrainIDs.REBECCA, GameEnums.eBoostTypes.THUNDER_DRIVE },
		{ GameEnums.eTrainIDs.GORDON, GameEnums.eBoostTypes.WHEELIE_SURF },
		{ GameEnums.eTrainIDs.SPENCER, GameEnums.eBoostTypes.WHIRLY_WIND },
		{ GameEnums.eTrainIDs.ROSIE, GameEnums.eBoostTypes.SHOOTING_STAR },
		{ GameEnums.eTrainIDs.ASHIMA, GameEnums.eBoostTypes.FLASH_FIRE },
		{ GameEnums.eTrainIDs.YONG_BAO, GameEnums.eBoostTypes.THUNDER_DRIVE },
		{ GameEnums.eTrainIDs.DIESEL, GameEnums.eBoostTypes.WHEELIE_SURF },
		{ GameEnums.eTrainIDs.DIESEL_10, GameEnums.eBoostTypes.WHIRLY_WIND },
		{ GameEnums.eTrainIDs.FLYNN, GameEnums.eBoostTypes.SHOOTING_STAR },
		{ GameEnums.eTrainIDs.BELLE, GameEnums.eBoostTypes.FLASH_FIRE },
		{ GameEnums.eTrainIDs.VICTOR, GameEnums.eBoostTypes.THUNDER_DRIVE },
		{ GameEnums.eTrainIDs.RYAN, GameEnums.eBoostTypes.WHEELIE_SURF },
		{ GameEnums.eTrainIDs.EDWARD, GameEnums.eBoostTypes.WHIRLY_WIND },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, GameEnums.eBoostTypes.SHOOTING_STAR },
	};

	// Depth of the preview camera in front of each train in the character preview.
	public static readonly Dictionary<GameEnums.eTrainIDs, float> TRAIN_IDS_TO_TRAIN_PREVIEW_DEPTH_OFFSET = new Dictionary<GameEnums.eTrainIDs, float>
	{
		{ GameEnums.eTrainIDs.LORVOLIA, -10f },
		{ GameEnums.eTrainIDs.PERCY, -10f },
		{ GameEnums.eTrainIDs.JAMES, -10f },
		{ GameEnums.eTrainIDs.EMILY, -10f },
		{ GameEnums.eTrainIDs.TOBY, -10f },
		{ GameEnums.eTrainIDs.NIA, -10f },
		{ GameEnums.eTrainIDs.REBECCA, -10f },
		{ GameEnums.eTrainIDs.GORDON, -10f },
		{ GameEnums.eTrainIDs.SPENCER, -10f },
		{ GameEnums.eTrainIDs.ROSIE, -10f },
		{ GameEnums.eTrainIDs.ASHIMA, -10f },
		{ GameEnums.eTrainIDs.YONG_BAO, -10f },
		{ GameEnums.eTrainIDs.DIESEL, -10f },
		{ GameEnums.eTrainIDs.DIESEL_10, -10f },
		{ GameEnums.eTrainIDs.FLYNN, -10f },
		{ GameEnums.eTrainIDs.BELLE, -10f },
		{ GameEnums.eTrainIDs.VICTOR, -10f },
		{ GameEnums.eTrainIDs.RYAN, -10f },
		{ GameEnums.eTrainIDs.EDWARD, -10f },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, -10f },
	};

	// Voice-over presenting a train in the store.
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_IDS_TO_STORE_VO = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.PERCY, "STORE_PACK_PERCY" },
		{ GameEnums.eTrainIDs.JAMES, "STORE_PACK_JAMES" },
		{ GameEnums.eTrainIDs.EMILY, "STORE_PACK_EMILY" },
		{ GameEnums.eTrainIDs.TOBY, "STORE_PACK_TOBY" },
		{ GameEnums.eTrainIDs.NIA, "STORE_PACK_NIA" },
		{ GameEnums.eTrainIDs.REBECCA, "STORE_PACK_REBECCA" },
		{ GameEnums.eTrainIDs.GORDON, "STORE_PACK_GORDON" },
		{ GameEnums.eTrainIDs.SPENCER, "STORE_PACK_SPENCER" },
		{ GameEnums.eTrainIDs.ROSIE, "STORE_PACK_ROSIE" },
		{ GameEnums.eTrainIDs.ASHIMA, "STORE_PACK_ASHIMA" },
		{ GameEnums.eTrainIDs.YONG_BAO, "STORE_PACK_YONGBAO" },
		{ GameEnums.eTrainIDs.DIESEL, "STORE_PACK_DIESEL" },
		{ GameEnums.eTrainIDs.DIESEL_10, "STORE_PACK_DIESEL10" },
		{ GameEnums.eTrainIDs.FLYNN, "STORE_PACK_FLYNN" },
		{ GameEnums.eTrainIDs.BELLE, "STORE_PACK_BELLE" },
		{ GameEnums.eTrainIDs.RYAN, "STORE_PACK_RYAN" },
		{ GameEnums.eTrainIDs.EDWARD, "STORE_PACK_EDWARD" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "STORE_PACK_STREAMLINED_LORVOLIA" },
	};

	#endregion

	#region Boosts

	// Sprite name part of each boost type (its icons are named after it).
	public static readonly Dictionary<GameEnums.eBoostTypes, string> BOOST_TYPE_ASSET_NAME = new Dictionary<GameEnums.eBoostTypes, string>
	{
		{ GameEnums.eBoostTypes.FLASH_FIRE, "FlashFire" },
		{ GameEnums.eBoostTypes.THUNDER_DRIVE, "ThunderDrive" },
		{ GameEnums.eBoostTypes.WHEELIE_SURF, "WheelieSurf" },
		{ GameEnums.eBoostTypes.WHIRLY_WIND, "WhirlyWind" },
		{ GameEnums.eBoostTypes.SHOOTING_STAR, "ShootingStar" },
	};

	// Sound of each boost type.
	public static readonly Dictionary<GameEnums.eBoostTypes, string> BOOST_TYPE_SFX = new Dictionary<GameEnums.eBoostTypes, string>
	{
		{ GameEnums.eBoostTypes.FLASH_FIRE, "GGT2_IG_FlashFire" },
		{ GameEnums.eBoostTypes.THUNDER_DRIVE, "GGT2_IG_ThunderDrive" },
		{ GameEnums.eBoostTypes.WHEELIE_SURF, "GGT2_IG_WheelieSurf" },
		{ GameEnums.eBoostTypes.WHIRLY_WIND, "GGT2_IG_WhirlyWind" },
		{ GameEnums.eBoostTypes.SHOOTING_STAR, "GGT2_IG_ShootingStar" },
	};

	// Sounds of the stunts, one picked at random per stunt.
	public static readonly string[] FLIPS_SFX_LIST = { "GGT2_IG_FlipWhoosh_1", "GGT2_IG_FlipWhoosh_2", "GGT2_IG_FlipWhoosh_3" };

	#endregion

	#region Tracks

	// Scene of each track, also its pack item name.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_IDS_TO_SCENE_NAME = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "FunnelTunnel" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "DaringDocks" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "ChillyCastle" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "RoaringFalls" },
	};

	// The track that a pack item name stands for.
	public static readonly Dictionary<string, GameEnums.eTrackTypes> TRACK_PACK_ITEM_NAME_TO_TRACK_ID = new Dictionary<string, GameEnums.eTrackTypes>
	{
		{ "FunnelTunnel", GameEnums.eTrackTypes.FUNNEL_TUNNEL },
		{ "DaringDocks", GameEnums.eTrackTypes.DARING_DOCKS },
		{ "ChillyCastle", GameEnums.eTrackTypes.CHILLY_CASTLE },
		{ "RoaringFalls", GameEnums.eTrackTypes.ROARING_FALLS },
	};

	// Localization keys of the tracks' names.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_IDS_TO_LOCALIZATION_KEY = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "TRACK_NAME_FUNNEL_TUNNEL" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "TRACK_NAME_DARING_DOCKS" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "TRACK_NAME_CHILLY_CASTLE" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "TRACK_NAME_ROARING_FALLS" },
	};

	// Still image material of each track in the track selection, under Resources.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_IDS_TO_STILL_IMAGE_RESOURCE_PATH = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "Materials/TrackSelection/FunnelTunnel" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "Materials/TrackSelection/DaringDocks" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "Materials/TrackSelection/ChillyCastle" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "Materials/TrackSelection/RoaringFalls" },
	};

	// Video resource of each track in the track selection, under Resources.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_IDS_TO_TRACK_SELECTION_VIDEO_RESOURCE_PATH = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "VideoResources/TrackSelection/FunnelTunnel" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "VideoResources/TrackSelection/DaringDocks" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "VideoResources/TrackSelection/ChillyCastle" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "VideoResources/TrackSelection/RoaringFalls" },
	};

	// Save key telling that a track's preview fly-by was seen once.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_IDS_TO_PREVIEW_SEEN_SAVE_KEY = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "FunnelTunnel_PreviewSeen" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "DaringDocks_PreviewSeen" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "ChillyCastle_PreviewSeen" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "RoaringFalls_PreviewSeen" },
	};

	// Laps of a race on each track, by the evolution of the player's card.
	public static readonly Dictionary<GameEnums.eTrackTypes, Dictionary<CharacterCard.eCharacterEvolution, int>> TRACK_IDS_TO_LAP_DICTIONARY = new Dictionary<GameEnums.eTrackTypes, Dictionary<CharacterCard.eCharacterEvolution, int>>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, LapsByEvolution(2, 2, 3, 3) },
		{ GameEnums.eTrackTypes.DARING_DOCKS, LapsByEvolution(2, 2, 3, 3) },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, LapsByEvolution(2, 2, 3, 3) },
		{ GameEnums.eTrackTypes.ROARING_FALLS, LapsByEvolution(2, 2, 3, 3) },
	};

	// Tracks that can be raced in the reverse direction.
	public static readonly List<GameEnums.eTrackTypes> REVERSABLE_TRACKS = new List<GameEnums.eTrackTypes>
	{
		GameEnums.eTrackTypes.FUNNEL_TUNNEL,
		GameEnums.eTrackTypes.DARING_DOCKS,
		GameEnums.eTrackTypes.CHILLY_CASTLE,
		GameEnums.eTrackTypes.ROARING_FALLS,
	};

	// Suffix of the save key (after the track id) holding the direction the track was last raced in.
	public const string TRACK_DIRECTION_ON_LAST_PLAY_SAVE_KEY = "_DirectionOnLastPlay";

	// Music of each track's race.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_MUSIC = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "GGT2_Music_RaceFunnel" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "GGT2_Music_RaceDocks" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "GGT2_Music_RaceCastle" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "GGT2_Music_RaceFalls" },
	};

	// Music of each track's preview fly-by.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> INTRO_MUSIC_FOR_TRACK = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "GGT2_Music_FlyBY" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "GGT2_Music_FlyBY" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "GGT2_Music_FlyBY" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "GGT2_Music_FlyBY" },
	};

	// Sound of each track's preview fly-by.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> INTRO_SFX_FOR_TRACK = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "GGT2_IG_FT_FlyBy" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "GGT2_IG_DD_FlyBy" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "GGT2_IG_FF_FlyBy" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "GGT2_IG_RF_FlyBy" },
	};

	#endregion

	#region Store

	// The pack that unlocks everything.
	private const string ULTIMATE_BUNDLE = "UltimateBundle";

	// Store pack of each train sold alone.
	public static readonly Dictionary<GameEnums.eTrainIDs, string> TRAIN_ID_TO_SINGLE_TRAIN_PACK = new Dictionary<GameEnums.eTrainIDs, string>
	{
		{ GameEnums.eTrainIDs.PERCY, "PercyPack" },
		{ GameEnums.eTrainIDs.JAMES, "JamesPack" },
		{ GameEnums.eTrainIDs.EMILY, "EmilyPack" },
		{ GameEnums.eTrainIDs.TOBY, "TobyPack" },
		{ GameEnums.eTrainIDs.NIA, "NiaPack" },
		{ GameEnums.eTrainIDs.REBECCA, "RebeccaPack" },
		{ GameEnums.eTrainIDs.GORDON, "GordonPack" },
		{ GameEnums.eTrainIDs.SPENCER, "SpencerPack" },
		{ GameEnums.eTrainIDs.ROSIE, "RosiePack" },
		{ GameEnums.eTrainIDs.ASHIMA, "AshimaPack" },
		{ GameEnums.eTrainIDs.YONG_BAO, "YongBaoPack" },
		{ GameEnums.eTrainIDs.DIESEL, "DieselPack" },
		{ GameEnums.eTrainIDs.DIESEL_10, "Diesel10Pack" },
		{ GameEnums.eTrainIDs.FLYNN, "FlynnPack" },
		{ GameEnums.eTrainIDs.BELLE, "BellePack" },
		{ GameEnums.eTrainIDs.VICTOR, "VictorPack" },
		{ GameEnums.eTrainIDs.RYAN, "RyanPack" },
		{ GameEnums.eTrainIDs.EDWARD, "EdwardPack" },
		{ GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, "StreamlinedLorvoliaPack" },
	};

	// Store pack of each track sold.
	public static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_ID_TO_TRACK_PACK = new Dictionary<GameEnums.eTrackTypes, string>
	{
		{ GameEnums.eTrackTypes.DARING_DOCKS, "DaringDocksPack" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "ChillyCastlePack" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "RoaringFallsPack" },
	};

	// The store's packs, in the order the store shows them (the unlock-all pack is offered beside them, not among them).
	public static readonly List<string> STORE_PRIORITY_PACK_ORDER = new List<string>
	{
		"DaringDocksPack",
		"ChillyCastlePack",
		"RoaringFallsPack",
		"PercyPack",
		"JamesPack",
		"EmilyPack",
		"TobyPack",
		"NiaPack",
		"RebeccaPack",
		"GordonPack",
		"SpencerPack",
		"RosiePack",
		"AshimaPack",
		"YongBaoPack",
		"DieselPack",
		"Diesel10Pack",
		"FlynnPack",
		"BellePack",
		"VictorPack",
		"RyanPack",
		"EdwardPack",
		"StreamlinedLorvoliaPack",
	};

	// Single-train packs of earlier versions of the store, no longer sold. None are left.
	public static readonly List<string> OLD_SINGLE_STORE_PACK = new List<string>();

	// Voice-over presenting each pack in the store video.
	public static readonly Dictionary<string, string> PACK_IDS_TO_STORE_VO = new Dictionary<string, string>
	{
		{ ULTIMATE_BUNDLE, "STORE_PACK_2_ENGINES_BUNDLE_1" },
		{ "DaringDocksPack", "STORE_PACK_DARING_DOCKS" },
		{ "ChillyCastlePack", "STORE_PACK_CLASSY_CASTLE" },
		{ "RoaringFallsPack", "STORE_PACK_ROARING_FALLS" },
		{ "PercyPack", "STORE_PACK_PERCY" },
		{ "JamesPack", "STORE_PACK_JAMES" },
		{ "EmilyPack", "STORE_PACK_EMILY" },
		{ "TobyPack", "STORE_PACK_TOBY" },
		{ "NiaPack", "STORE_PACK_NIA" },
		{ "RebeccaPack", "STORE_PACK_REBECCA" },
		{ "GordonPack", "STORE_PACK_GORDON" },
		{ "SpencerPack", "STORE_PACK_SPENCER" },
		{ "RosiePack", "STORE_PACK_ROSIE" },
		{ "AshimaPack", "STORE_PACK_ASHIMA" },
		{ "YongBaoPack", "STORE_PACK_YONGBAO" },
		{ "DieselPack", "STORE_PACK_DIESEL" },
		{ "Diesel10Pack", "STORE_PACK_DIESEL10" },
		{ "FlynnPack", "STORE_PACK_FLYNN" },
		{ "BellePack", "STORE_PACK_BELLE" },
		{ "VictorPack", "STORE_GENERIC_BUY_SINGLE_ENGINE" },
		{ "RyanPack", "STORE_PACK_RYAN" },
		{ "EdwardPack", "STORE_PACK_EDWARD" },
		{ "StreamlinedLorvoliaPack", "STORE_PACK_STREAMLINED_LORVOLIA" },
	};

	// Sound of each pack in the store video.
	public static readonly Dictionary<string, string> PACK_IDS_TO_STORE_SFX = new Dictionary<string, string>
	{
		{ ULTIMATE_BUNDLE, "GGT2_Purchase_TrainsIn" },
		{ "DaringDocksPack", "GGT2_AMB_RDocks_LOOP" },
		{ "ChillyCastlePack", "GGT2_AMB_Castle_LOOP" },
		{ "RoaringFallsPack", "GGT2_IG_Waterfall_LOOP" },
		{ "PercyPack", "GGT2_Whistle_Percy" },
		{ "JamesPack", "GGT2_Whistle_James" },
		{ "EmilyPack", "GGT2_Whistle_Emily" },
		{ "TobyPack", "GGT2_Whistle_Toby" },
		{ "NiaPack", "GGT2_Whistle_Nia" },
		{ "RebeccaPack", "GGT2_Whistle_Rebecca" },
		{ "GordonPack", "GGT2_Whistle_Gordon" },
		{ "SpencerPack", "GGT2_Whistle_Spencer" },
		{ "RosiePack", "GGT2_Whistle_Rosie" },
		{ "AshimaPack", "GGT2_Whistle_Ashima" },
		{ "YongBaoPack", "GGT2_Whistle_YongBao" },
		{ "DieselPack", "GGT2_Whistle_Diesel" },
		{ "Diesel10Pack", "GGT2_Whistle_Diesel10" },
		{ "FlynnPack", "GGT2_Whistle_Flynn" },
		{ "BellePack", "GGT2_Whistle_Belle" },
		{ "VictorPack", "GGT2_Whistle_Victor" },
		{ "RyanPack", "GGT2_Whistle_Ryan" },
		{ "EdwardPack", "GGT2_Whistle_Edward" },
		{ "StreamlinedLorvoliaPack", "GGT2_Whistle_Lorvolia" },
	};

	#endregion

	#region Audio

	// Cut-off frequencies of the music's low pass filter: open, during a jump, during the preview fly-by.
	public const float DEFAULT_LOW_PASS_FILTER_FREQUENCY = 22000f;
	public const float JUMP_LOW_PASS_FILTER_FREQUENCY = 1500f;
	public const float RF_FLY_BY_LOW_PASS_FILTER_FREQUENCY = 3000f;

	// Settings of a 3D sound effect whose caller gives none, and of a train's idle engine loop.
	public static readonly AudioManager.AudioSourceData DEFAULT_3D_AUDIO_SOURCE_DATA = new AudioManager.AudioSourceData(false, 1f, 1f, 1f, 350f, AudioRolloffMode.Logarithmic);
	public static readonly AudioManager.AudioSourceData TRAIN_IDLE_AUDIO_SOURCE_DATA = new AudioManager.AudioSourceData(true, 1f, 1f, 1f, 350f, AudioRolloffMode.Logarithmic);

	// A train's idle engine loop, from the race's start until it sets off.
	public static readonly AudioManager.LoopingSFXData TRAIN_IDLE_LOOPING_SFX = new AudioManager.LoopingSFXData("TrainIdleLoop", "GGT2_IG_IddleTrain_START", "GGT2_IG_IddleTrain_LOOP", "GGT2_IG_IddleTrain_END");

	// Ambience of the tracks that have one, during the preview fly-by.
	public static readonly Dictionary<GameEnums.eTrackTypes, AudioManager.LoopingSFXData> AMBIENT_LOOPING_SFX_FOR_TRACK = new Dictionary<GameEnums.eTrackTypes, AudioManager.LoopingSFXData>
	{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, new AudioManager.LoopingSFXData("AmbientLoop", "GGT2_AMB_FTunnels_START", "GGT2_AMB_FTunnels_LOOP", "GGT2_AMB_FTunnels_END") },
		{ GameEnums.eTrackTypes.DARING_DOCKS, new AudioManager.LoopingSFXData("AmbientLoop", "GGT2_AMB_RDocks_START", "GGT2_AMB_RDocks_LOOP", "GGT2_AMB_RDocks_END") },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, new AudioManager.LoopingSFXData("AmbientLoop", "GGT2_AMB_Castle_START", "GGT2_AMB_Castle_LOOP", "GGT2_AMB_Castle_END") },
	};

	// Voice-overs played once per saved game; each is its own save key.
	public static readonly List<string> VO_SAVE_KEYS = new List<string>
	{
		"INITIAL_BOOST",
	};

	#endregion

	#region Nested Classes

	public static class ColorRelated
	{
		public static readonly Color SCROLLER_ITEM_DISABLED_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	public static class LayerRelated
	{
		// The layer that only the payoff's train camera renders.
		public const int PAYOFF_TRAIN_LAYER = 8;
	}

	#endregion

	private static Dictionary<CharacterCard.eCharacterEvolution, int> LapsByEvolution(int copper, int silver, int gold, int foil)
	{
		return new Dictionary<CharacterCard.eCharacterEvolution, int>
		{
			{ CharacterCard.eCharacterEvolution.COPPER, copper },
			{ CharacterCard.eCharacterEvolution.SILVER, silver },
			{ CharacterCard.eCharacterEvolution.GOLD, gold },
			{ CharacterCard.eCharacterEvolution.FOIL, foil },
		};
	}
}
