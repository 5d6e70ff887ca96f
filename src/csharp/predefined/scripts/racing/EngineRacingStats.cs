/*
 * Holds one train's racing tuning values for tap acceleration, boost and initial boost. They start
 * from constants and shared configuration, then character or rival data fills them in. The
 * constructor refills the shared static tables and then runs SetupHuman or SetupAI. An AI instance
 * sets its tap, boost and jump behaviour by blending its difficulty range with the player's score,
 * and redoes this each time the score changes. TapMaxVelocity adds up its base, evolution and stat
 * bonuses on every read. ApplicationServices.Instance must exist when an instance is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EngineRacingStats
{
    public const float BASE_UNIT_VALUE = 50.0f;
    public const int INPUT_RATE_SAMPLE_SIZE = 5;

    /// <summary>
    /// Defaults for tap-driven movement, from which several of the public fields below start.
    /// </summary>
    public const float DEFAULT_TAP_MAX_VELOCITY = 4.0f;
    public const float DEFAULT_DECELERATION = -1.0f;
    public const float DEFAULT_DECELERATION_MULTIPLIER = 10.0f;
    public const float DEFAULT_FIRST_TIME_BOOST_DELAY = 5.0f;
    public const float DEFAULT_BOOST_BUTTON_COOLDOWN = 12.0f;
    public const float DEFAULT_BOOST_COOLDOWN_STAT_MULTIPLIER = 1.0f;
    public const float MINIMUM_BOOST_COOLDOWN_MULTIPLIER = 0.5f;
    public const float DEFAULT_TAP_ACCELERATION = 1.0f;
    public const float DEFAULT_TAP_DECELERATION_GRACE_PERIOD = 0.0f;
    public const float DEFAULT_TAP_MAX_VELOCITY_INCREASE_PER_STAT = 0.2f;
    public const float DEFAULT_BASE_ACCELERATION_STAT_MULTIPLIER = 1.0f;
    public const float DEFAULT_ACCELERATION_MULTIPLIER_INCREASE_PER_STAT = 0.2f;
    public const float DEFAULT_TIME_TO_REACH_TARGET_VELOCITY = 0.2f;
    public const float DEFAULT_TARGET_VELOCITY_CAP_MULTIPLIER = 1.3f;

    /// <summary>
    /// BOOST_BASELINE_VELOCITY also anchors the tachometer-zone table built in
    /// InitializeStaticDictionaries.
    /// </summary>
    public const float BOOST_BASELINE_VELOCITY = 6.0f;
    public const float DEFAULT_BASE_BOOST_DURATION = 2.0f;
    public const float DEFAULT_BOOST_DURATION_STAT_MULTIPLIER = 0.35f;
    public const float DEFAULT_BOOST_ACCELERATION_DURATION = 1.5f;
    public const float DEFAULT_BOOST_TARGET_ACCELERATION = 15.0f;
    public const float BOOST_IPAD_FOV_TARGET = 115.0f;
    public const float BOOST_IPHONE_FOV_TARGET = 85.0f;
    public const float BOOST_FOV_RESET_DURATION = 0.75f;
    public const float BOOST_TRANSITION_DURATION = 1.0f;

    public const float INITIAL_BOOST_BASELINE_VELOCITY = 6.0f;
    public const float DEFAULT_INITIAL_BOOST_MAX_VELOCITY_INCREASE_PER_STAT = 0.6f;
    public const float DEFAULT_INITIAL_BOOST_DURATION = 3.0f;
    public const float DEFAULT_LANDING_BOOST_DURATION = 1.0f;
    public const float DEFAULT_INITIAL_BOOST_METER_TAP_PERCENT = 0.2f;
    public const float DEFAULT_INITIAL_BOOST_BASE_METER_LOSS_PERCENT = 0.15f;
    public const float DEFAULT_INITIAL_BOOST_METER_LOSS_MULTIPLIER = 5.0f;
    public const float DEFAULT_INITIAL_BOOST_ACCELERATION_DURATION = 0.5f;

    public const float STUNT_DURATION_FOR_DEFAULT_MAX_VELOCITY = 0.6f;

    /// <summary>
    /// The three stats start at zero, and SetupHuman or SetupAI overwrites them.
    /// </summary>
    public int AccelerationStat = 0;
    public float TapDeceleration = DEFAULT_DECELERATION;
    public float TapDecelerationMultiplier = DEFAULT_DECELERATION_MULTIPLIER;
    public float TapDecelerationGracePeriod;
    public float BaseTapAcceleration = DEFAULT_TAP_ACCELERATION;
    public float BaseTapAccelerationStatMultiplier = DEFAULT_BASE_ACCELERATION_STAT_MULTIPLIER;
    public float TapAccelerationMultiplierIncreasePerStat = DEFAULT_ACCELERATION_MULTIPLIER_INCREASE_PER_STAT;
    public float BaseTapMaxVelocity = DEFAULT_TAP_MAX_VELOCITY;
    /// <summary>
    /// Seeded from TrainStatsConfiguration when the instance is created, not from the DEFAULT_
    /// constants above.
    /// </summary>
    public float TapMaxVelocityIncreasePerStat = TrainStatsConfiguration.TapMaxVelocityIncreasePerAccelerationStat;
    public float TimeToReachTargetVelocity = DEFAULT_TIME_TO_REACH_TARGET_VELOCITY;
    public float TargetVelocityCapMultiplier = DEFAULT_TARGET_VELOCITY_CAP_MULTIPLIER;

    public int BoostStat;
    public float BoostBaseMaxVelocity = BOOST_BASELINE_VELOCITY;
    public float BaseBoostDuration = DEFAULT_BASE_BOOST_DURATION;
    public float BoostDurationStatMultiplier = TrainStatsConfiguration.BoostDurationIncreasePerBoostStat;
    public float BaseBoostCooldownDurationMultiplier = TrainStatsConfiguration.BoostCooldownDecreasePerBoostStat;
    public float BoostAccelerationDuration = DEFAULT_BOOST_ACCELERATION_DURATION;
    public float BoostTargetAcceleration = DEFAULT_BOOST_TARGET_ACCELERATION;
    public float BoostDelay = DEFAULT_FIRST_TIME_BOOST_DELAY;
    public float BoostCooldown = DEFAULT_BOOST_BUTTON_COOLDOWN;

    public int InitialBoostStat = 0;
    public float InitialBoostBaseMaxVelocity = INITIAL_BOOST_BASELINE_VELOCITY;
    public float InitialBoostDuration = DEFAULT_INITIAL_BOOST_DURATION;
    public float LandingBoostBaseDuration = DEFAULT_LANDING_BOOST_DURATION;
    public float LandingBoostDurationIncreasePerStat = TrainStatsConfiguration.LandingBoostDurationIncreasePerStartingSpeedStat;
    public float InitialBoostMeterTapPercent = DEFAULT_INITIAL_BOOST_METER_TAP_PERCENT;
    public float InitialBoostBaseMeterLossPercent = DEFAULT_INITIAL_BOOST_BASE_METER_LOSS_PERCENT;
    public float InitialBoostMeterLossMultiplier = DEFAULT_INITIAL_BOOST_METER_LOSS_MULTIPLIER;
    public float InitialBoostAccelerationDuration = DEFAULT_INITIAL_BOOST_ACCELERATION_DURATION;
    public float InitialBoostResultDuration = DEFAULT_INITIAL_BOOST_DURATION;
    /// <summary>
    /// It has no initializer, so it stays 0 until something assigns it.
    /// </summary>
    public float InitialBoostResultVelocity;

    /// <summary>
    /// AI behaviour values. The defaults hold for humans, while an AI instance overwrites them in
    /// UpdateAI.
    /// </summary>
    public float AIntervalBetweenTaps = 0.5f;
    public float AIBoostDelay = 3f;
    public float AIJumpSuccessPercentage = 1f;
    public float AIInitialBoostSuccessPercentage = 1f;

    private AIDifficultyScriptableObject.DifficultyLevelData m_RivalLevelDifficulty;
    /// <summary>
    /// True only for a human in single-player mode, and exposed as UpdatePlayerEvaluation.
    /// </summary>
    private bool m_UpdatePlayerEvaluation;
    /// <summary>
    /// The autopilot values start at zero and nothing in this class changes them.
    /// </summary>
    public float AutopilotStateMinVelocity = 0;
    public float AutopilotStateMaxVelocity = 0;
    public float AutopilotStateDuration = 0f;
    public float AutopilotStateDistance = 0f;
    /// <summary>
    /// Nothing in this class sets it; it is only stored for others through AutoPilotType.
    /// </summary>
    private GameEnums.eAutoPilotTypes m_AutoPilotType;
    public CharacterCard.eCharacterEvolution m_CurrentEvolution;
    /// <summary>
    /// The integer form of the evolution, used as the key into the card-level tables. It stays 0
    /// when an AI finds no character data.
    /// </summary>
    public int m_CurrentEvolutionIndex = 0;
    public float BoostDelayTimeElapsed = 0f;

    /// <summary>
    /// isHuman picks the setup path. Humans read their own character's current stats, while AI
    /// instances read the rival's difficulty and stats.
    /// </summary>
    public EngineRacingStats(GameEnums.eTrainIDs characterId, bool isHuman)
    {
        // This must run before TapMaxVelocity is read, because that property indexes these tables.
        InitializeStaticDictionaries();
        m_UpdatePlayerEvaluation = isHuman && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER;

        if (isHuman)
        {
            SetupHuman(characterId);
        }
        else
        {
            SetupAI(characterId);
        }
    }

    public bool UpdatePlayerEvaluation { get { return m_UpdatePlayerEvaluation; } }
    public CharacterCard.eCharacterEvolution CurrentEvolution { get { return m_CurrentEvolution; } }
    public int CurrentEvolutionIndex { get { return m_CurrentEvolutionIndex; } }
    public float TapMaxVelocity
    {
        get
        {
            // Throws KeyNotFoundException for an evolution index outside 0 to 3, because those are
            // the only keys the table holds.
            float cardLevelModifier = s_CardLevelToTapMaxVelocityIncrease[m_CurrentEvolutionIndex];
            float accelerationModifier = AccelerationStat * TapMaxVelocityIncreasePerStat;
            // Example with assumed values: evolution index 2 at 0.5 per evolution, plus
            // AccelerationStat 3 at 0.2 per stat, gives 4 + 1.0 + 0.6 = 5.6 with the default base.
            float totalValue = BaseTapMaxVelocity + cardLevelModifier + accelerationModifier;

            return totalValue;
        }
    }

    /// <summary>
    /// SetupAI fills this for AI instances. Humans keep it null unless it is assigned here.
    /// </summary>
    public AIDifficultyScriptableObject.DifficultyLevelData RivalLevelDifficulty { get { return m_RivalLevelDifficulty; } set { m_RivalLevelDifficulty = value; } }
    public GameEnums.eAutoPilotTypes AutoPilotType { get { return m_AutoPilotType; } set { m_AutoPilotType = value; } }

    #region External Methods

    ~EngineRacingStats()
    {
        m_RivalLevelDifficulty = null;
    }

    /// <summary>
    /// Only the boost delay timer is cleared; stats and AI values are kept.
    /// </summary>
    public void Reset()
    {
        BoostDelayTimeElapsed = 0;
    }

    /// <summary>
    /// Re-reads the current player score from the scene services. m_RivalLevelDifficulty must
    /// already be set, either by SetupAI or by the setter.
    /// </summary>
    public void RefreshAI()
    {
        UpdateAI(m_RivalLevelDifficulty, GameSceneServices.Instance.PlayerEvaluationService.CurrentPlayerScore);
    }
    #endregion
    #region Setup Functions

    /// <summary>
    /// These are static, so every instance shares the tables, and each constructor clears and
    /// refills them.
    /// </summary>
    public static Dictionary<int, float> s_CardLevelToTapMaxVelocityIncrease = new Dictionary<int, float>();
    public static Dictionary<int, float> s_CardLevelToBoostMaxVelocityIncrease = new Dictionary<int, float>();
    public static Dictionary<int, float> s_CardLevelToLandingBoostDurationIncrease = new Dictionary<int, float>();
    public static Dictionary<int, float> s_TachometerZonesToInitialBoostVelocity = new Dictionary<int, float>();

    public static void InitializeStaticDictionaries()
    {
        // Clear comes first because Dictionary.Add throws on an existing key, so a second
        // construction would otherwise fail.
        s_CardLevelToTapMaxVelocityIncrease.Clear();
        // Evolution index n maps to n times the per-evolution increase.
        s_CardLevelToTapMaxVelocityIncrease.Add(0, 0.0f);
        s_CardLevelToTapMaxVelocityIncrease.Add(1, TrainStatsConfiguration.TapMaxVelocityIncreasePerCardEvolution * 1.0f);
        s_CardLevelToTapMaxVelocityIncrease.Add(2, TrainStatsConfiguration.TapMaxVelocityIncreasePerCardEvolution * 2.0f);
        s_CardLevelToTapMaxVelocityIncrease.Add(3, TrainStatsConfiguration.TapMaxVelocityIncreasePerCardEvolution * 3.0f);

        s_CardLevelToBoostMaxVelocityIncrease.Clear();
        s_CardLevelToBoostMaxVelocityIncrease.Add(0, 0.0f);
        s_CardLevelToBoostMaxVelocityIncrease.Add(1, TrainStatsConfiguration.BoostMaxVelocityIncreasePerCardEvolution * 1.0f);
        s_CardLevelToBoostMaxVelocityIncrease.Add(2, TrainStatsConfiguration.BoostMaxVelocityIncreasePerCardEvolution * 2.0f);
        s_CardLevelToBoostMaxVelocityIncrease.Add(3, TrainStatsConfiguration.BoostMaxVelocityIncreasePerCardEvolution * 3.0f);

        s_CardLevelToLandingBoostDurationIncrease.Clear();
        s_CardLevelToLandingBoostDurationIncrease.Add(0, 0.0f);
        s_CardLevelToLandingBoostDurationIncrease.Add(1, TrainStatsConfiguration.LandingBoostDurationIncreasePerCardEvolution * 1.0f);
        s_CardLevelToLandingBoostDurationIncrease.Add(2, TrainStatsConfiguration.LandingBoostDurationIncreasePerCardEvolution * 2.0f);
        s_CardLevelToLandingBoostDurationIncrease.Add(3, TrainStatsConfiguration.LandingBoostDurationIncreasePerCardEvolution * 3.0f);

        s_TachometerZonesToInitialBoostVelocity.Clear();
        // Zone -1 gives no boost. Zones 0, 1 and 2 give 2, 4 and 6, and zones 3 to 7 add one to
        // five per-stat increases on top of 6.
        s_TachometerZonesToInitialBoostVelocity.Add(-1, 0.0f);
        s_TachometerZonesToInitialBoostVelocity.Add(0, BOOST_BASELINE_VELOCITY - 4.0f);
        s_TachometerZonesToInitialBoostVelocity.Add(1, BOOST_BASELINE_VELOCITY - 2.0f);
        s_TachometerZonesToInitialBoostVelocity.Add(2, BOOST_BASELINE_VELOCITY);
        s_TachometerZonesToInitialBoostVelocity.Add(3, BOOST_BASELINE_VELOCITY + (TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat * 1.0f));
        s_TachometerZonesToInitialBoostVelocity.Add(4, BOOST_BASELINE_VELOCITY + (TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat * 2.0f));
        s_TachometerZonesToInitialBoostVelocity.Add(5, BOOST_BASELINE_VELOCITY + (TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat * 3.0f));
        s_TachometerZonesToInitialBoostVelocity.Add(6, BOOST_BASELINE_VELOCITY + (TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat * 4.0f));
        s_TachometerZonesToInitialBoostVelocity.Add(7, BOOST_BASELINE_VELOCITY + (TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat * 5.0f));
    }

    /// <summary>
    /// GetData is used without a null check, so the character must have data.
    /// </summary>
    protected void SetupHuman(GameEnums.eTrainIDs characterId)
    {
        CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(characterId);
        // The evolution is stored both as the enum and as its integer index.
        m_CurrentEvolution = characterData.GetCurrentCharacterEvolution();
        m_CurrentEvolutionIndex = (int)m_CurrentEvolution;
        AccelerationStat = characterData.CurrentAccelerationStat;
        BoostStat = characterData.CurrentBoostStat;
        InitialBoostStat = characterData.CurrentStartingSpeedStat;
    }

    protected void SetupAI(GameEnums.eTrainIDs characterId)
    {
        int currentLevel = ApplicationServices.Instance.GameStatusService.RivalLevel;
        // The rival is whichever of the two race trains is not characterId. When TrainData1
        // matches, TrainData2's train is used.
        GameEnums.eTrainIDs rivalTrainId = ApplicationServices.Instance.GameStatusService.TrainData1.TrainID != characterId ? ApplicationServices.Instance.GameStatusService.TrainData1.TrainID : ApplicationServices.Instance.GameStatusService.TrainData2.TrainID;
        // Difficulty and character data come from rivalTrainId, while the rival stats further down
        // are looked up by characterId.
        m_RivalLevelDifficulty = ApplicationServices.Instance.AIDifficultyService.GetDifficultyLevelData(rivalTrainId, currentLevel);

        CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(rivalTrainId);
        // With no data, the evolution stays at its default and the index stays 0.
        if (characterData != null)
        {
            m_CurrentEvolution = characterData.GetCurrentCharacterEvolution();
            m_CurrentEvolutionIndex = (int)m_CurrentEvolution;
        }

        // Sets the AI values from the current score, then subscribes so that later score changes
        // re-run UpdateAI through OnPlayerScoreUpdated.
        UpdateAI(m_RivalLevelDifficulty, GameSceneServices.Instance.PlayerEvaluationService.CurrentPlayerScore);

        GameSceneServices.Instance.PlayerEvaluationService.m_OnPlayerScoreUpdated += OnPlayerScoreUpdated;

        // These table stats are kept only when character data is missing, when ApplicationServices
        // reports a null instance, or when video recording mode is on. Otherwise the block below
        // replaces them with the character's current stats.
        RivalDataScriptableObject.RivalStats rivalStats = ApplicationServices.Instance.RivalDataService.RivalDataScriptableObject.GetRivalStats(characterId, currentLevel);
        AccelerationStat = rivalStats.AccelerationStat;
        BoostStat = rivalStats.BoostStat;
        InitialBoostStat = rivalStats.InitialBoostStat;

        if (characterData != null && !ApplicationServices.IsInstanceNull && !ApplicationServices.Instance.VideoRecordingMode)
        {
            AccelerationStat = characterData.CurrentAccelerationStat;
            BoostStat = characterData.CurrentBoostStat;
            InitialBoostStat = characterData.CurrentStartingSpeedStat;
        }

    }

    /// <summary>
    /// Each value is a linear blend from the level's minimum toward its maximum by the matching
    /// score. For example, MinIntervalBetweenTaps 0.3, MaxIntervalBetweenTaps 0.7 and m_TapScore
    /// 0.5 make AIntervalBetweenTaps 0.5. Scores are not clamped here, so a score outside 0 to 1
    /// gives a value outside the range.
    /// </summary>
    protected void UpdateAI(AIDifficultyScriptableObject.DifficultyLevelData rivalLevelDifficulty, PlayerEvaluationService.PlayerScore playerScore)
    {
        AIntervalBetweenTaps = rivalLevelDifficulty.MinIntervalBetweenTaps + (playerScore.m_TapScore * (rivalLevelDifficulty.MaxIntervalBetweenTaps - rivalLevelDifficulty.MinIntervalBetweenTaps));
        AIBoostDelay = rivalLevelDifficulty.MinBoostDelay + (playerScore.m_BoostScore * (rivalLevelDifficulty.MaxBoostDelay - rivalLevelDifficulty.MinBoostDelay));
        AIInitialBoostSuccessPercentage = rivalLevelDifficulty.MinInitialBoostPercentageReached + (playerScore.m_InitialBoostScore *
            (rivalLevelDifficulty.MaxInitialBoostPercentageReached - rivalLevelDifficulty.MinInitialBoostPercentageReached));
        AIJumpSuccessPercentage = rivalLevelDifficulty.MinJumpSuccessPercentage + (playerScore.m_JumpScore * (rivalLevelDifficulty.MaxJumpSuccessPercentage - rivalLevelDifficulty.MinJumpSuccessPercentage));
    }
    #endregion
    #region Events And Callbacks
    /// <summary>
    /// Keeps the AI values in step with the player. It uses the stored difficulty, so that must
    /// already be set.
    /// </summary>
    protected void OnPlayerScoreUpdated(PlayerEvaluationService.PlayerScore playerScore)
    {
        UpdateAI(m_RivalLevelDifficulty, playerScore);
    }
    #endregion
}
