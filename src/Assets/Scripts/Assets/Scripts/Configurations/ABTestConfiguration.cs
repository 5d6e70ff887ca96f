/*
 * Holds A/B test switches and progression-block state as static fields, which
 * ABTestDynamicConfiguration fills from a remote JSON object before re-checking progression.
 * CheckProgressionValidation compares the block value computed from the current flags with the one
 * last saved, and flags a gain or loss until ValidateProgression stores the new value. The trial
 * helpers walk TRIAL_TRAINS in list order, only as far as TWO_PLAYERS_TRIAL_COUNT allows, and skip
 * trains that are already unlocked or whose used-flag is saved. Until the configuration loads,
 * every flag is false and the trial count is 0.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia;
using TelraTia.Configurations;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// ABTestConfiguration. Contains in game AB Tests and restricted Progression Values.
/// </summary>
public class ABTestConfiguration : Singleton<ABTestConfiguration>
{
	//---MEMBERS---
	#region Public Members

	public enum eProgressionValidation
	{
		/// <summary>
		/// No saved block, or the saved block matches the current one.
		/// </summary>
		NONE,
		GAINED_PROGRESSION,
		LOST_PROGRESSION
	}

	public static class SaveManagerKeys
	{
		public const string TRIAL_TRAIN_USED_PREFIX = "TrialTrainUsed_";
	}
	
	/// <summary>
	/// Save key under which the last accepted result of GetRivalLevelProgressionBlock is stored.
	/// </summary>
	public const string SAVED_PROGRESSION_BLOCK_KEY = "ProgressionBlock";

	public static bool TWO_PLAYERS_LOCKED;
	public static bool TWO_PLAYERS_LOCK_DUPLICATE_TRAIN;
	public static int TWO_PLAYERS_TRIAL_COUNT;

	public static bool BLOCK_PROGRESSION_AT_SILVER;
	public static bool BLOCK_PROGRESSION_AT_GOLD;
	public static bool BLOCK_PROGRESSION_AT_FOIL;

	#endregion //Public Members

	//===================================

	#region Private Members

	private static ABTestDynamicConfiguration m_Configuration;
	/// <summary>
	/// Set by CheckProgressionValidation and cleared only by ValidateProgression, so a detected
	/// change stays reported until it is accepted.
	/// </summary>
	private static eProgressionValidation m_ProgressionBlockChange = eProgressionValidation.NONE;

	/// <summary>
	/// Order matters: with TWO_PLAYERS_TRIAL_COUNT = 2, only GORDON and YONG_BAO can be offered.
	/// </summary>
	private static readonly List<GameEnums.eTrainIDs> TRIAL_TRAINS = new List<GameEnums.eTrainIDs>
	{
		GameEnums.eTrainIDs.GORDON,
		GameEnums.eTrainIDs.YONG_BAO,
		GameEnums.eTrainIDs.FLYNN,
		GameEnums.eTrainIDs.TOBY,
		GameEnums.eTrainIDs.ASHIMA
	};

	//---METHODS---
	#region Getters / Setters

	public static eProgressionValidation ProgressionBlockChange {
		get { return m_ProgressionBlockChange; }
		set { m_ProgressionBlockChange = value; }
	}

	/// <summary>
	/// Reads 0 when nothing has been saved yet.
	/// </summary>
	public static int SavedRivalLevelProgressionBlock => SaveManager.Instance.Load(SAVED_PROGRESSION_BLOCK_KEY, 0);

	#endregion //GETTERS / SETTERS

	//===================================

	protected override void Initialize()
	{
		// The static fields above are set in ABTestDynamicConfiguration.LoadFromJsonFile, not
		// here.
		m_Configuration = ScriptableObject.CreateInstance<ABTestDynamicConfiguration>();
		m_Configuration.Load();
	}

	public static int GetRivalLevelProgressionBlock()
	{
		// Silver is checked first, so if both silver and gold flags are set the result is 2.
		if(BLOCK_PROGRESSION_AT_SILVER)
		{
			return 2;
		}
		
		if(BLOCK_PROGRESSION_AT_GOLD)
		{
			return 4;
		}
		
		return 7;
	}

	public static eProgressionValidation CheckProgressionValidation()
	{
		int savedRivalProgressionBlock = 0;

		savedRivalProgressionBlock = SavedRivalLevelProgressionBlock;

		// Example: saved 4, and now the silver flag is on, so 2 < 4 gives LOST_PROGRESSION. The
		// saved value is left as it is here, so the same result comes back on every later check.
		if(SaveManager.Instance.ContainsKey(SAVED_PROGRESSION_BLOCK_KEY) && GetRivalLevelProgressionBlock() != savedRivalProgressionBlock)
		{
			m_ProgressionBlockChange = GetRivalLevelProgressionBlock() < savedRivalProgressionBlock ? eProgressionValidation.LOST_PROGRESSION : eProgressionValidation.GAINED_PROGRESSION;
		}
		else
		{
			// This covers a first run with no saved key, where the current value is stored and
			// NONE is returned.
			ValidateProgression();
		}

		return m_ProgressionBlockChange;
	}

	public static void ValidateProgression()
	{
		m_ProgressionBlockChange = eProgressionValidation.NONE;

		SaveManager.Instance.Save(SAVED_PROGRESSION_BLOCK_KEY, GetRivalLevelProgressionBlock());
	}
	
	// ======================================================================
	// Trial Per Character Logic :
	// ======================================================================
	public static bool IsAnyTrainAvailableForTrial()
	{
		if (TWO_PLAYERS_TRIAL_COUNT > 0)
		{
			// Count > i keeps a count larger than the list's five entries from indexing past its
			// end.
			for (int i = 0; i < TWO_PLAYERS_TRIAL_COUNT; i++)
			{
				if (TRIAL_TRAINS.Count > i && IsTrainAvailableForTrial(TRIAL_TRAINS[i]))
				{
					return true;
				}
			}
		}
			
		return false;
	}

	public static bool IsTrialOver()
	{
		// A count of 0 means trials are off, so this returns false rather than reporting the trial
		// as over.
		return TWO_PLAYERS_TRIAL_COUNT > 0 && !IsAnyTrainAvailableForTrial();
	}

	public static bool IsTrainAvailableForTrial(GameEnums.eTrainIDs trainId)
	{
		// IndexOf returns -1 when the train is missing, but Contains already rules that out.
		return TRIAL_TRAINS.Contains(trainId) 
		       && !CharactersService.IsCharacterUnlocked(trainId)
		       && TWO_PLAYERS_TRIAL_COUNT > TRIAL_TRAINS.IndexOf(trainId)
		       && !SaveManager.Instance.Load(SaveManagerKeys.TRIAL_TRAIN_USED_PREFIX + trainId, false);
	}

	/// <summary>
	/// Returns the first eligible train in list order, or NONE.
	/// </summary>
	public static GameEnums.eTrainIDs GetNextAvailableTrainForTrial()
	{
		if(TWO_PLAYERS_TRIAL_COUNT > 0)
		{
			for(int i = 0; i < TWO_PLAYERS_TRIAL_COUNT; i++)
			{
				if(TRIAL_TRAINS.Count > i && IsTrainAvailableForTrial(TRIAL_TRAINS[i]))
				{
					return TRIAL_TRAINS[i];
				}
			}
		}
		
		return GameEnums.eTrainIDs.NONE;
	}

	public static void SaveTrialUsed(GameEnums.eTrainIDs trainId)
	{
		// Once this is saved, IsTrainAvailableForTrial returns false for the train.
		SaveManager.Instance.Save(SaveManagerKeys.TRIAL_TRAIN_USED_PREFIX + trainId, true);
	}

	//===================================
	#endregion //Private Members
}

public class ABTestDynamicConfiguration : SwrveDynamicConfiguration
{
	private static class Keys
	{
		public const string ROOT = "ABTestConfiguration";
	}

	/// <summary>
	/// The same name also picks the root object out of the loaded JSON.
	/// </summary>
	protected override string Key { get { return Keys.ROOT; } }

	protected override void LoadFromJsonFile(JSONFile configuration)
	{
		if (configuration != null && configuration.ContainsKey(Keys.ROOT))
		{
			var root = configuration.GetObjectValue(Keys.ROOT, null) as Hashtable;
			
			if(root != null)
			{
				// The five flags are cast directly from the table, so each must be present as a
				// boolean. Only the trial amount has a fallback of 0.
				ABTestConfiguration.TWO_PLAYERS_LOCKED = (bool)root["TwoPlayersLocked"];
				ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN = (bool)root["TwoPlayersLockDuplicateTrain"];
				ABTestConfiguration.TWO_PLAYERS_TRIAL_COUNT = root.GetValue("TwoPlayersTrialAmount", 0);

				ABTestConfiguration.BLOCK_PROGRESSION_AT_SILVER = (bool)root["BlockProgressionAtSilver"];
				ABTestConfiguration.BLOCK_PROGRESSION_AT_GOLD = (bool)root["BlockProgressionAtGold"];
				ABTestConfiguration.BLOCK_PROGRESSION_AT_FOIL = (bool)root["BlockProgressionAtFoil"];

				// Runs after all flags are assigned, so the block comparison uses the new values.
				ABTestConfiguration.CheckProgressionValidation();
			}
		}
	}
}
