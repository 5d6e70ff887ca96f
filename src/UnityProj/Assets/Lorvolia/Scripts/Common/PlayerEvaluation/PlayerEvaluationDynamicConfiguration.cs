/*
 * Copies the PlayerEvaluationConfiguration object from a JSON configuration into the static fields
 * of PlayerEvaluationConfiguration. Key returns the same root name that LoadFromJsonFile looks up.
 */
using System.Collections;
using TelraTia;
using TelraTia.Configurations;
using TelraTia.JsonUtilities;
using UnityEngine;

public class PlayerEvaluationDynamicConfiguration : SwrveDynamicConfiguration
{
	protected override string Key
	{
		get
		{
			return "PlayerEvaluationConfiguration";
		}
	}

	protected override void LoadFromJsonFile(JSONFile configuration)
	{
		// A null configuration, a missing root key, or a root that is not a Hashtable leaves every
		// static field as it was.
		if (!(configuration == null) && configuration.ContainsKey("PlayerEvaluationConfiguration"))
		{
			Hashtable objectValue = configuration.GetObjectValue("PlayerEvaluationConfiguration", null) as Hashtable;
			if (objectValue != null)
			{
				// Once the root exists, each field is read with 0 or 0f passed to GetValue as its
				// default, not the class's initial value, which is 0.5 for DefaultTapPercentage.
				PlayerEvaluationConfiguration.DEFAULT_TAP_SCORE = objectValue.GetValue("DefaultTapPercentage", 0f);
				PlayerEvaluationConfiguration.DEFAULT_BOOST_SCORE = objectValue.GetValue("DefaultBoostPercentage", 0f);
				PlayerEvaluationConfiguration.DEFAULT_JUMP_SCORE = objectValue.GetValue("DefaultJumpPercentage", 0f);
				PlayerEvaluationConfiguration.DEFAULT_INITIAL_BOOST_SCORE = objectValue.GetValue("DefaultInitialBoostPercentage", 0f);
				PlayerEvaluationConfiguration.TAPS_PER_SECOND_SAMPLE_TIME = objectValue.GetValue("TapSampleTime", 0f);
				PlayerEvaluationConfiguration.TAPS_PER_SECOND_COMPARISON_RATE = objectValue.GetValue("TapsPerSecondComparisonRate", 0f);
				PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME = objectValue.GetValue("BoostDelayComparisonTime", 0f);
				PlayerEvaluationConfiguration.WINS_TO_DIFFICULT_ADJUSTMENT = objectValue.GetValue("WinsToDifficultyAdjustment", 0);
				PlayerEvaluationConfiguration.LOSSES_TO_DIFFICULT_ADJUSTMENT = objectValue.GetValue("LossesToDifficultyAdjustment", 0);
				PlayerEvaluationConfiguration.MAX_LOSSES_DIFFICULT_ADJUSTMENT = objectValue.GetValue("MaxLossesDifficultyAdjustment", 0);
			}
		}
	}

	/// <summary>
	/// Holds the root key name, the same string that Key and LoadFromJsonFile use.
	/// </summary>
	private static class Keys
	{
		public const string ROOT = "PlayerEvaluationConfiguration";
	}
}
