/*
 * Loads rival data from a Resources asset at Init and releases it at CleanUp. It also maps each
 * rival level to the cogs rewarded per win and to the cumulative cog pieces required, and together
 * these tables turn a cog total into a count of rivals defeated.
 */
using UnityEngine;
using System.Collections.Generic;

public class RivalDataService : GGTService
{
	private const string RIVAL_DATA_ASSET_PATH = "ScriptableObjects/RivalDataScriptableObject";

	/// <summary>
	/// Cogs granted per win at each level; level 7 grants none.
	/// </summary>
	public static readonly Dictionary<int, int> RIVAL_LEVEL_TO_REWARDED_COGS = new Dictionary<int, int>{
		{ 1, 2 },
		{ 2, 2 },
		{ 3, 2 },
		{ 4, 2 },
		{ 5, 2 },
		{ 6, 2 },
		{ 7, 0 }
	};

	/// <summary>
	/// Cog pieces that must already be collected when a rival level starts, rising by 12 per level.
	/// </summary>
	public static readonly Dictionary<int, int> RIVAL_LEVEL_TO_COG_PIECES_REQUIRED = new Dictionary<int, int>{
		{ 1, 0 },
		{ 2, 12 },
		{ 3, 24 },
		{ 4, 36 },
		{ 5, 48 },
		{ 6, 60 },
        { 7, 72 }
    };

	private RivalDataScriptableObject m_RivalDataScriptableObject;
	public RivalDataScriptableObject RivalDataScriptableObject
	{
		get
		{
			return m_RivalDataScriptableObject;
		}
	}

	public override void Init()
	{
		base.Init();

		LoadRivalDataScriptableObject();
		m_RivalDataScriptableObject.Init();
	}

	public override void CleanUp()
	{
		base.CleanUp();

		m_RivalDataScriptableObject.CleanUp();
		m_RivalDataScriptableObject = null;
	}

	/// <summary>
	/// Subtracts the level's starting requirement, then divides by the per-win reward with integer
	/// division. Level 3 with 30 pieces gives (30 - 24) / 2 = 3, and 29 pieces gives 2. Level 7
	/// returns 0 instead of dividing by zero, and levels outside 1 to 7 throw KeyNotFoundException.
	/// </summary>
	public static int CalculateRivalsDefeatedFromCogPiecesCollected(int rivalLevel, int cogPiecesCollected)
	{
		int cogPiecesRequired = RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[rivalLevel];
		int rewardedCogs = RIVAL_LEVEL_TO_REWARDED_COGS[rivalLevel];

		if(rewardedCogs == 0)
			return 0;

		int extrapolatedCogPiecesCollectedForThisRivalLevel = cogPiecesCollected - cogPiecesRequired;
		return (extrapolatedCogPiecesCollectedForThisRivalLevel / rewardedCogs);
	}

	protected void LoadRivalDataScriptableObject()
	{
		m_RivalDataScriptableObject = Resources.Load<RivalDataScriptableObject>(RIVAL_DATA_ASSET_PATH);
	}
}
