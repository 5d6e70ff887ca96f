/*
 * Holds train stat tuning values as public static fields with built-in defaults. Initialize
 * creates a TrainStatsDynamicConfiguration and calls Load on it, and its JSON handling overwrites
 * these fields. Readers see the defaults until that load assigns them.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class TrainStatsConfiguration : Singleton<TrainStatsConfiguration>
{
	private static TrainStatsDynamicConfiguration m_TrainStatsDynamicConfiguration;

	public static float TapMaxVelocityIncreasePerCardEvolution = 0.33f;

	public static float BoostMaxVelocityIncreasePerCardEvolution = 0.5f;

	public static float LandingBoostDurationIncreasePerCardEvolution = 0.33f;

	public static float TapMaxVelocityIncreasePerAccelerationStat = 0.2f;

	public static float InitialBoostMaxVelocityIncreasePerStartingSpeedStat = 0.6f;

	public static float LandingBoostDurationIncreasePerStartingSpeedStat = 0.2f;

	public static float BoostDurationIncreasePerBoostStat = 0.35f;

	public static float BoostCooldownDecreasePerBoostStat = 1f;

	protected override void Initialize()
	{
		m_TrainStatsDynamicConfiguration = ScriptableObject.CreateInstance<TrainStatsDynamicConfiguration>();
		m_TrainStatsDynamicConfiguration.Load();
	}
}
