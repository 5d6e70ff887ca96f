/*
 * Adjusts AI rival difficulty for each human-controlled train from a saved win/loss record. Each
 * train has two saved ints, a differential and a streak, stored under keys made from the id plus a
 * suffix. GetDifficultyLevelData adds the differential to the rival level before reading the
 * loaded difficulty asset. UpdateCampaignWinLossStreak moves the streak after each result and
 * turns a full streak into a one-step change of the differential. Init must run first, since both
 * lookups go through the asset it loads.
 */
using UnityEngine;

public class AIDifficultyService : GGTService
{
	private static class SaveManagerKeys
	{
		public const string CAMPAIGN_DIFFERENTIAL_SUFFIX = "CampaignDifferential";
		public const string CAMPAIGN_WIN_LOSS_STREAK_SUFFIX = "CampaignWinLossStreak";
	}

	private const string AI_DIFFICULTY_ASSET_PATH = "ScriptableObjects/AIDifficultyScriptableObject";

	private AIDifficultyScriptableObject m_AIDifficultyScriptableObject;

	public AIDifficultyScriptableObject AIDifficultyScriptableObject
	{
		get { return m_AIDifficultyScriptableObject; }
	}

	/// <summary>
	/// The asset is loaded before its own Init is called; in the other order Init would be called
	/// on an unset field.
	/// </summary>
	public override void Init()
	{
		base.Init();
		LoadAIDifficultyScriptableObject();
		m_AIDifficultyScriptableObject.Init();
	}

	public override void CleanUp()
	{
		base.CleanUp();

        m_AIDifficultyScriptableObject = null;
	}

	public AIDifficultyScriptableObject.DifficultyLevelData GetDifficultyLevelData(GameEnums.eTrainIDs humanTrainId, 
		int currentRivalLevel)
	{
		// The enum name is joined to the suffix, so each train keeps its own record. With no save
		// the differential is 0 and the rival level is used unchanged. Example: rival level 3 with
		// a saved differential of -1 asks the asset for level 2.
		string saveKey = humanTrainId + SaveManagerKeys.CAMPAIGN_DIFFERENTIAL_SUFFIX;
		int currCampaignDifferential = SaveManager.Instance.Load(saveKey, 0);
		int adjustedRivalLevel = currentRivalLevel + currCampaignDifferential;

		return m_AIDifficultyScriptableObject.GetDifficultyLevelData(adjustedRivalLevel);
	}

	public void UpdateCampaignWinLossStreak(GameEnums.eTrainIDs humanTrainId, bool isVictory, int currentRivalLevel)
	{
		string campaignDifferentialKey = humanTrainId + SaveManagerKeys.CAMPAIGN_DIFFERENTIAL_SUFFIX;
		string winLossStreakKey = humanTrainId + SaveManagerKeys.CAMPAIGN_WIN_LOSS_STREAK_SUFFIX;
		int currCampaignDifferential = SaveManager.Instance.Load(campaignDifferentialKey, 0);
		int currWinLossStreak = SaveManager.Instance.Load(winLossStreakKey, 0);

        if (ApplicationServices.Instance.ShowAiDebug)
        {
		    Debug.LogError("[AI debug] Loaded Differential : " + currCampaignDifferential);
		    Debug.LogError("[AI debug] Loaded Win Loss Streak : " + currWinLossStreak);
    		Debug.LogError("[AI debug] Current Rival Level : " + currentRivalLevel);
        }

		if (!CanUpdateCampaign(currentRivalLevel, currCampaignDifferential, currWinLossStreak, isVictory))
		{
            if (ApplicationServices.Instance.ShowAiDebug)
            {
			    Debug.LogError("[AI debug] Cannot update current campaign");
            }
			return;
		}

		// A win after losses only moves the streak back toward 0 instead of restarting it.
		// Reaching either threshold shifts the differential by one and clears the streak.
		currWinLossStreak += isVictory ? 1 : -1;

		if (currWinLossStreak >= PlayerEvaluationConfiguration.WINS_TO_DIFFICULT_ADJUSTMENT)
		{
			currCampaignDifferential++;
			currWinLossStreak = 0;
		}
		else if (currWinLossStreak <= -PlayerEvaluationConfiguration.LOSSES_TO_DIFFICULT_ADJUSTMENT)
		{
			currCampaignDifferential--;
			currWinLossStreak = 0;
		}
		// The differential never rises above 0, so the AI can only be eased below the rival level,
		// never made harder than it.
		currCampaignDifferential = Mathf.Clamp(currCampaignDifferential, 
			-PlayerEvaluationConfiguration.MAX_LOSSES_DIFFICULT_ADJUSTMENT, 0);

        if (ApplicationServices.Instance.ShowAiDebug)
        {
		    Debug.LogError("[AI debug] Saved Differential : " + currCampaignDifferential);
		    Debug.LogError("[AI debug] Saved Win Loss Streak : " + currWinLossStreak);
        }

		SaveManager.Instance.Save(campaignDifferentialKey, currCampaignDifferential);
		SaveManager.Instance.Save(winLossStreakKey, currWinLossStreak);
	}

	protected void LoadAIDifficultyScriptableObject()
	{
		m_AIDifficultyScriptableObject = Resources.Load<AIDifficultyScriptableObject>(AI_DIFFICULTY_ASSET_PATH);
	}

	/// <summary>
	/// Returns false, and nothing is saved, in two cases. The first is a win while the differential
	/// is already at its ceiling of 0 and the streak is not negative. The second is a loss while
	/// the effective level is at or below 1, or the differential is at its floor, and the streak is
	/// not positive. Example: rival level 1, differential 0, streak 0 blocks both outcomes, but a
	/// win with streak -1 still passes.
	/// </summary>
	private bool CanUpdateCampaign(float currentRivalLevel, float currentDifferential, int currentWinLossStreak, 
		bool isVictory)
	{
		bool isPlayerLosing = (currentRivalLevel + currentDifferential <= 1f) || 
						(currentDifferential <= -PlayerEvaluationConfiguration.MAX_LOSSES_DIFFICULT_ADJUSTMENT);
		bool isPlayerWinning = currentDifferential >= 0;
		bool canPlayerLose = isPlayerLosing && (currentWinLossStreak <= 0);
		bool canPlayerWin = isPlayerWinning && (currentWinLossStreak >= 0);
		bool canUpdateCampaignDiff = !(isVictory && canPlayerWin) && !(!isVictory && canPlayerLose);

		return canUpdateCampaignDiff;
	}
}
