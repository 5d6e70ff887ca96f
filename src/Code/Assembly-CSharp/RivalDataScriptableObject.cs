/*
 * Holds per-character rival data as a Unity asset and answers stats and rival-pool lookups by
 * rival level. Init must run before any lookup, because lookups read the dictionary it builds;
 * CleanUp empties that dictionary and sets it to null. Pool lookups map a level through a static
 * table of 1-based pool numbers into the character's RivalPools. At the character's final level
 * they return every integrated train ID instead.
 */
using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

[CreateAssetMenu(fileName = "NewRivalDatas", menuName = "ScriptableObjects/RivalDatas")]
public class RivalDataScriptableObject : ScriptableObject {
	/// <summary>
	/// Keyed by CharacterID; null until Init runs and again after CleanUp.
	/// </summary>
	protected Dictionary<GameEnums.eTrainIDs, RivalData> m_CharacterIdToRivalData;

	[SerializeField]
	protected List<RivalData> m_RivalDatas = new List<RivalData>();

	// Private Static Fields
	private static readonly Dictionary<int, List<int>> RivalLevelToEntireRivalPool;

	// Private Static Constructors
	static RivalDataScriptableObject() {
		// Values are 1-based indexes into RivalData.RivalPools; for example, level 7 joins pools 1
		// through 7. A level outside 1 to 7 has no entry here, so the indexer throws
		// KeyNotFoundException.
		RivalLevelToEntireRivalPool = new Dictionary<int, List<int>>();
		RivalLevelToEntireRivalPool.Add(1, new List<int> {1});
		RivalLevelToEntireRivalPool.Add(2, new List<int> {2, 3});
		RivalLevelToEntireRivalPool.Add(3, new List<int> {2, 3});
		RivalLevelToEntireRivalPool.Add(4, new List<int> {4, 5, 6});
		RivalLevelToEntireRivalPool.Add(5, new List<int> {4, 5, 6});
		RivalLevelToEntireRivalPool.Add(6, new List<int> {4, 5, 6});
		RivalLevelToEntireRivalPool.Add(7, new List<int> {1, 2, 3, 4, 5, 6, 7});
	}

	// Public Methods
	public void Init() {
		m_CharacterIdToRivalData = new Dictionary<GameEnums.eTrainIDs, RivalData>(m_RivalDatas.Count);
		for (int i = 0; i < m_RivalDatas.Count; i++) {
			// Add throws on a repeated CharacterID, so every entry needs a distinct ID.
			m_CharacterIdToRivalData.Add(m_RivalDatas[i].CharacterID, m_RivalDatas[i]);
		}
	} // Init()

	public void CleanUp() {
		// Init must have run first, because Clear is called on the dictionary.
		m_CharacterIdToRivalData.Clear();
		m_CharacterIdToRivalData = null;
	} // CleanUp()

	public RivalStats GetRivalStats(GameEnums.eTrainIDs rivalId, int rivalLevel) {
		RivalData rivalData = m_CharacterIdToRivalData[rivalId];
		// Converts the level to a 0-based index clamped into range: with 3 stats, level 1 gives 0
		// and level 5 gives 2.
		int statsIndex = Mathf.Clamp(rivalLevel - 1, 0, rivalData.RivalStats.Count - 1);
		return rivalData.RivalStats[statsIndex];
	} // GetRivalStats()

	public List<GameEnums.eTrainIDs> GetPoolOfRivals(GameEnums.eTrainIDs rivalId, int rivalLevel) {
		RivalData rivalData = m_CharacterIdToRivalData[rivalId];
		// At the final level the static table is not used.
		if (IsFinalRivalLevel(rivalLevel, rivalData)) {
			List<GameEnums.eTrainIDs> allTrains = new List<GameEnums.eTrainIDs>();
			foreach (GameEnums.eTrainIDs trainId in GGTTrainCollectionData.s_IntegratedTrainIds) {
				allTrains.Add(trainId);
			}
			return allTrains;
		}
		List<GameEnums.eTrainIDs> pool = new List<GameEnums.eTrainIDs>();
		for (int i = 0; i < RivalLevelToEntireRivalPool[rivalLevel].Count; i++) {
			// For example, level 4 reads RivalPools[3], [4] and [5] and keeps duplicate IDs.
			// RivalPools must reach the highest pool number used.
			List<GameEnums.eTrainIDs> rivals = rivalData.RivalPools[RivalLevelToEntireRivalPool[rivalLevel][i] - 1].Rivals;
			for (int j = 0; j < rivals.Count; j++) {
				pool.Add(rivals[j]);
			}
		}
		return pool;
	} // GetPoolOfRivals()

	// Protected Methods
	protected List<GameEnums.eTrainIDs> GetRandomPoolOfRivals(GameEnums.eTrainIDs rivalIdToExclude) {
		List<GameEnums.eTrainIDs> rivals = new List<GameEnums.eTrainIDs>();
		rivals.Add(GameEnums.eTrainIDs.LORVOLIA);
		rivals.Add(GameEnums.eTrainIDs.SPENCER);
		// Remove drops only the first match and does nothing if the ID is absent.
		rivals.Remove(rivalIdToExclude);
		rivals.Shuffle();
		// With only two candidates, the cap of 6 never trims, so the result holds 1 or 2 IDs.
		return rivals.GetRange(0, Math.Min(6, rivals.Count));
	} // GetRandomPoolOfRivals()

	// Private Methods
	private bool IsFinalRivalLevel(int rivalLevel, RivalData rivalData) {
		// With 7 stats entries, level 7 is final.
		return rivalLevel == rivalData.RivalStats.Count;
	} // IsFinalRivalLevel()

	// Public Classes
	[Serializable]
	public class RivalData {
		// Public Fields
		public string RivalName;
		public GameEnums.eTrainIDs CharacterID;
		public List<RivalStats> RivalStats;
		public List<RivalPool> RivalPools;
	} // RivalData

	[Serializable]
	public class RivalStats {
		// Public Fields
		public string LevelName;
		public int AccelerationStat;
		public int InitialBoostStat;
		public int BoostStat;
	} // RivalStats

	[Serializable]
	public class RivalPool {
		// Public Fields
		public string LevelName;
		public List<GameEnums.eTrainIDs> Rivals;
	} // RivalPool
} // RivalDataScriptableObject
