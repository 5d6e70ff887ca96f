/*
 * Asset holding a list of AI difficulty levels. Each level gives ranges for a rival's tap
 * interval, boost delay, jump success chance and starting tachometer fill. GetDifficultyLevelData
 * maps a one-based rival level to an entry, clamping to the first and last entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAIDifficulty", menuName = "ScriptableObjects/AIDifficulty")]
public class AIDifficultyScriptableObject : ScriptableObject
{
    [SerializeField]
    private List<DifficultyLevelData> m_DifficultyLevelDatas = new List<DifficultyLevelData>();

    public List<DifficultyLevelData> DifficultyLevelDatas { get { return m_DifficultyLevelDatas; } }

    public void Init()
    { }

    /// <summary>
    /// Levels are one-based: level 1 gives index 0. Out-of-range levels clamp, so 0 gives the first
    /// entry and level 10 with four entries gives index 3. An empty list makes the indexer throw.
    /// </summary>
    public DifficultyLevelData GetDifficultyLevelData(int rivalLevel)
    {
        // The decrement changes only the local parameter, not the caller's value.
        int levelIndex = Mathf.Clamp(--rivalLevel, 0, m_DifficultyLevelDatas.Count - 1);
        return m_DifficultyLevelDatas[levelIndex];
    }

    /// <summary>
    /// Serializable so each level's settings can be edited inside the asset. The code does not
    /// check that a minimum is at most its maximum.
    /// </summary>
    [Serializable]
    public class DifficultyLevelData
    {
        /// <summary>
        /// Label shown for the level, for example in the inspector list.
        /// </summary>
        public string LevelName;

        #region PlayingSpeed

        [Tooltip("Minimum time interval between each ai simulated tap, in seconds")]
        [SerializeField]
        protected float m_MinIntervalBetweenTaps;

        [Tooltip("Maximum time interval between each ai simulated tap, in seconds")]
        [SerializeField]
        protected float m_MaxIntervalBetweenTaps;

        public float MinIntervalBetweenTaps { get { return m_MinIntervalBetweenTaps; } }
        public float MaxIntervalBetweenTaps { get { return m_MaxIntervalBetweenTaps; } }

        #endregion
        #region RandomBoostUsage

        [Tooltip("Minumum Delay in seconds for boost usage")]
        [SerializeField]
        protected float m_MinBoostDelay;

        [Tooltip("Maximum Delay in seconds for boost usage")]
        [SerializeField]
        protected float m_MaxBoostDelay;

        /// <summary>
        /// Fractions from 0 to 1, not percentages: 0.75 means three in four jumps succeed.
        /// </summary>
        [Tooltip("Minimum Percentage of success of jump events")]
        [Range(0, 1)]
        [SerializeField]
        protected float m_MinJumpSuccessPercentage;

        [Tooltip("Maximum Percentage of success of jump events")]
        [Range(0, 1)]
        [SerializeField]
        protected float m_MaxJumpSuccessPercentage;

        public float MinBoostDelay { get { return m_MinBoostDelay; } }
        public float MaxBoostDelay { get { return m_MaxBoostDelay; } }

        public float MinJumpSuccessPercentage { get { return m_MinJumpSuccessPercentage; } }
        public float MaxJumpSuccessPercentage { get { return m_MaxJumpSuccessPercentage; } }

        #endregion
        #region BoostCalibration

        /// <summary>
        /// Fraction of the tachometer filled at the initial boost, from 0 to 1.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        [Tooltip("Minimum Percentage of tachometer reached")]
        protected float m_MinInitialBoostPercentageReached;

        [Range(0f, 1f)]
        [SerializeField]
        [Tooltip("Maximum Percentage of tachometer reached")]
        protected float m_MaxInitialBoostPercentageReached;

        public float MinInitialBoostPercentageReached { get { return m_MinInitialBoostPercentageReached; } }
        public float MaxInitialBoostPercentageReached { get { return m_MaxInitialBoostPercentageReached; } }

        #endregion
    }
}
