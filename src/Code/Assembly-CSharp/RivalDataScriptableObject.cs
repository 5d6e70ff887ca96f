using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

[CreateAssetMenu(fileName = "NewRivalDatas", menuName = "ScriptableObjects/RivalDatas")]
public class RivalDataScriptableObject : ScriptableObject {
	protected Dictionary<GameEnums.eTrainIDs, RivalData> m_CharacterIdToRivalData;

	[SerializeField]
	protected List<RivalData> m_RivalDatas = new List<RivalData>();

	// Private Static Fields
	private static readonly Dictionary<int, List<int>> RivalLevelToEntireRivalPool;

	// Private Static Constructors
	static RivalDataScriptableObject() {
		var dictionary = new Dictionary<int, List<int>>();
		dictionary.Add(1, new List<int> {1});
		dictionary.Add(2, new List<int> {2, 3});
		dictionary.Add(3, new List<int> {2, 3});
		dictionary.Add(4, new List<int> {4, 5, 6});
		dictionary.Add(5, new List<int> {4, 5, 6});
		dictionary.Add(6, new List<int> {4, 5, 6});
		dictionary.Add(7, new List<int> {1, 2, 3, 4, 5, 6, 7});
		RivalLevelToEntireRivalPool = dictionary;
	}

	// Public Methods
	public void Init() {
		m_CharacterIdToRivalData = new Dictionary<GameEnums.eTrainIDs, RivalData>(m_RivalDatas.Count);
		for (int i = 0; i < m_RivalDatas.Count; i++) {
			m_CharacterIdToRivalData.Add(m_RivalDatas[i].CharacterID, m_RivalDatas[i]);
		}
	} // Init()

	public void CleanUp() {
		m_CharacterIdToRivalData.Clear();
		m_CharacterIdToRivalData = null;
	} // CleanUp()

	public RivalStats GetRivalStats(GameEnums.eTrainIDs rivalId, int rivalLevel) {
		RivalData rivalData = m_CharacterIdToRivalData[rivalId];
		int num = Mathf.Clamp(rivalLevel - 1, 0, rivalData.RivalStats.Count - 1);
		return rivalData.RivalStats[num];
	} // GetRivalStats()

	public List<GameEnums.eTrainIDs> GetPoolOfRivals(GameEnums.eTrainIDs rivalId, int rivalLevel) {
		RivalData rivalData = m_CharacterIdToRivalData[rivalId];
		if (IsFinalRivalLevel(rivalLevel, rivalData)) {
			List<GameEnums.eTrainIDs> list = new List<GameEnums.eTrainIDs>();
			foreach (GameEnums.eTrainIDs item in GGTTrainCollectionData.s_IntegratedTrainIds) {
				list.Add(item);
			}
			return list;
		}
		List<GameEnums.eTrainIDs> list2 = new List<GameEnums.eTrainIDs>();
		for (int i = 0; i < RivalLevelToEntireRivalPool[rivalLevel].Count; i++) {
			List<GameEnums.eTrainIDs> rivals = rivalData.RivalPools[RivalLevelToEntireRivalPool[rivalLevel][i] - 1].Rivals;
			for (int j = 0; j < rivals.Count; j++) {
				list2.Add(rivals[j]);
			}
		}
		return list2;
	} // GetPoolOfRivals()

	// Protected Methods
	protected List<GameEnums.eTrainIDs> GetRandomPoolOfRivals(GameEnums.eTrainIDs rivalIdToExclude) {
		List<GameEnums.eTrainIDs> list = new List<GameEnums.eTrainIDs>();
		list.Add(GameEnums.eTrainIDs.LORVOLIA);
		list.Add(GameEnums.eTrainIDs.SPENCER);
		list.Remove(rivalIdToExclude);
		list.Shuffle();
		return list.GetRange(0, Math.Min(6, list.Count));
	} // GetRandomPoolOfRivals()

	// Private Methods
	private bool IsFinalRivalLevel(int rivalLevel, RivalData rivalData) {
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
