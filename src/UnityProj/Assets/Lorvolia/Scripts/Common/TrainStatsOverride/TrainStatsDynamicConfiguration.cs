/*
 * Copies the TrainStatsConfiguration object from a JSON configuration into the matching static
 * fields of TrainStatsConfiguration. Key returns the same root name that LoadFromJsonFile looks
 * up.
 */
using System.Collections;
using TelraTia;
using TelraTia.Configurations;
using TelraTia.JsonUtilities;
using UnityEngine;

public class TrainStatsDynamicConfiguration : SwrveDynamicConfiguration
{
	protected override string Key
	{
		get
		{
			return "TrainStatsConfiguration";
		}
	}

	protected override void LoadFromJsonFile(JSONFile configuration)
	{
		// A null configuration, a missing root key, or a root that is not a Hashtable leaves every
		// static field unchanged.
		if (!(configuration == null) && configuration.ContainsKey("TrainStatsConfiguration"))
		{
			Hashtable objectValue = configuration.GetObjectValue("TrainStatsConfiguration", null) as Hashtable;
			if (objectValue != null)
			{
				// Once the root exists, each field is read with 0f passed to GetValue as its
				// default, not the class's initial value, which is 0.33 for this first field.
				TrainStatsConfiguration.TapMaxVelocityIncreasePerCardEvolution = objectValue.GetValue("TapMaxVelocityIncreasePerCardEvolution", 0f);
				TrainStatsConfiguration.BoostMaxVelocityIncreasePerCardEvolution = objectValue.GetValue("BoostMaxVelocityIncreasePerCardEvolution", 0f);
				TrainStatsConfiguration.LandingBoostDurationIncreasePerCardEvolution = objectValue.GetValue("LandingBoostDurationIncreasePerCardEvolution", 0f);
				TrainStatsConfiguration.TapMaxVelocityIncreasePerAccelerationStat = objectValue.GetValue("TapMaxVelocityIncreasePerAccelerationStat", 0f);
				TrainStatsConfiguration.InitialBoostMaxVelocityIncreasePerStartingSpeedStat = objectValue.GetValue("InitialBoostMaxVelocityIncreasePerStartingSpeedStat", 0f);
				TrainStatsConfiguration.LandingBoostDurationIncreasePerStartingSpeedStat = objectValue.GetValue("LandingBoostDurationIncreasePerStartingSpeedStat", 0f);
				TrainStatsConfiguration.BoostDurationIncreasePerBoostStat = objectValue.GetValue("BoostDurationIncreasePerBoostStat", 0f);
				TrainStatsConfiguration.BoostCooldownDecreasePerBoostStat = objectValue.GetValue("BoostCooldownDecreasePerBoostStat", 0f);
			}
		}
	}

	/// <summary>
	/// Holds the root key name, the same string that Key and LoadFromJsonFile use.
	/// </summary>
	private static class Keys
	{
		public const string ROOT = "TrainStatsConfiguration";
	}
}
