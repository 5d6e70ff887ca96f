/*
 * Holds player-evaluation tuning values as public static fields with built-in defaults. Initialize
 * creates a PlayerEvaluationDynamicConfiguration and calls Load on it, and its JSON handling
 * writes new values into these fields. Readers see the defaults until that load assigns them.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlayerEvaluationConfiguration : Singleton<PlayerEvaluationConfiguration>
{
	private static PlayerEvaluationDynamicConfiguration m_PlayerEvaluationDynamicConfiguration;

	public static float DEFAULT_TAP_SCORE = 0.5f;

	public static float DEFAULT_BOOST_SCORE = 0.5f;

	public static float DEFAULT_JUMP_SCORE = 0.5f;

	public static float DEFAULT_INITIAL_BOOST_SCORE = 0.5f;

	public static float TAPS_PER_SECOND_SAMPLE_TIME = 5f;

	public static float TAPS_PER_SECOND_COMPARISON_RATE = 2f;

	public static float BOOST_DELAY_COMPARISON_TIME = 3f;

	public static int WINS_TO_DIFFICULT_ADJUSTMENT = 2;

	public static int LOSSES_TO_DIFFICULT_ADJUSTMENT = 2;

	public static int MAX_LOSSES_DIFFICULT_ADJUSTMENT = 2;

	protected override void Initialize()
	{
		m_PlayerEvaluationDynamicConfiguration = ScriptableObject.CreateInstance<PlayerEvaluationDynamicConfiguration>();
		m_PlayerEvaluationDynamicConfiguration.Load();
	}
}
