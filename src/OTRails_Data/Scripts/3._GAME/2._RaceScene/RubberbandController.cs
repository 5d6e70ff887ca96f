/*
 * Narrows the gap between two trains by shortening the trailing train's boost cooldown. After Init
 * has wired the timer callbacks and Activate has started it, a two-second check timer measures the
 * distance gap. A large enough gap cuts the trailer's cooldown and starts a cooldown timer that
 * lasts as long as the boost, after which checking resumes; otherwise the check timer simply
 * restarts. The timers tick only while the controller is active.
 */
using UnityEngine;

public class RubberbandController : MonoBehaviour
{
	#region Constants
	protected const float DISTANCE_CHECK_DELAY = 2f;
	protected const float DISTANCE_FOR_REDUCTION = 200f;
	protected const float REDUCTION_IN_SECONDS_PER_DISTANCE = 2f;
	#endregion

	#region Members
	protected bool m_IsActive;
	protected bool m_IsInit;
	protected Timer m_CheckDistanceTimer = new Timer( DISTANCE_CHECK_DELAY );
	protected Timer m_CooldownTimer = new Timer( 0f );
	#endregion

	#region Unity Interface
	protected void Update()
	{
		if (m_IsActive)
		{
			m_CheckDistanceTimer.Update();
			m_CooldownTimer.Update();
		}
	}

	protected void OnDestroy()
	{
		CleanUp();
	}
	#endregion

	#region Interface
	public void Init()
	{
		// This must run before Activate, or the timers have no done callbacks to call. The flag
		// stops repeat calls from assigning them again.
		if (!m_IsInit)
		{
			m_CheckDistanceTimer.IsHandlingPauseManager = true;
			m_CheckDistanceTimer.m_OnDone = CheckDistance;
			
			m_CooldownTimer.IsHandlingPauseManager = true;
			m_CooldownTimer.m_OnDone = OnCooldownTimerDone;

			m_IsInit = true;
		}
	}

	public void Reset()
	{
		m_IsActive = false;
		m_CheckDistanceTimer.Stop();
		m_CooldownTimer.Stop();
	}

	public void CleanUp()
	{
		if (m_CheckDistanceTimer != null)
		{
			m_CheckDistanceTimer.Stop();
		}

		if (m_CooldownTimer != null)
		{
			m_CooldownTimer.Stop();
		}
	}

	public void Pause()
	{
		if (m_IsActive)
		{
			m_CheckDistanceTimer.Pause();
			m_CooldownTimer.Pause();
		}

	}
	
	public void Resume()
	{
		if (m_IsActive)
		{
			m_CheckDistanceTimer.Resume();
			m_CooldownTimer.Resume();
		}
	}

	public void Activate()
	{
		m_IsActive = true;
		m_CheckDistanceTimer.Start();
	}

	public void Deactivate()
	{
		m_IsActive = false;		
		m_CheckDistanceTimer.Stop();
		m_CooldownTimer.Stop();		
	}
	#endregion

	#region Implementations
	protected void CheckDistance()
	{
		TrainController trainLeft = GameSceneServices.Instance.RaceController.TrainControllerLeft;
		TrainController trainRight = GameSceneServices.Instance.RaceController.TrainControllerRight;

		float trainLeftDistance = trainLeft.TotalDistance;
		float trainRightDistance = trainRight.TotalDistance;

		// On equal distances the right train counts as the trailer, but a zero gap skips the
		// reduction below anyway.
		TrainController trailingTrain = trainLeftDistance >= trainRightDistance? trainRight : trainLeft;
		float deltaDistance = trainLeftDistance >= trainRightDistance? trainLeftDistance - trainRightDistance : trainRightDistance - trainLeftDistance;

		if (deltaDistance != 0f)
		{
			float reductionInSeconds = GetBoostCooldownReduction(deltaDistance);
			if (reductionInSeconds > 0f)
			{
				ReduceBoostDelay(trailingTrain, reductionInSeconds);
			}
			else
			{
				m_CheckDistanceTimer.Start();
			}
		}
		else
		{
			m_CheckDistanceTimer.Start();
		}
	}

	protected float GetBoostCooldownReduction(float deltaDistance)
	{
		// Each full 200 units of gap buys 2 seconds. A gap of 450 gives floor(2.25) = 2
		// increments, so 4 seconds; any gap under 200 gives 0, and the check just restarts.
		float increments = Mathf.Floor(deltaDistance / DISTANCE_FOR_REDUCTION);
		return increments * REDUCTION_IN_SECONDS_PER_DISTANCE;
	}

	protected void ReduceBoostDelay(TrainController trainController, float reduction)
	{
		bool isSuccessful = trainController.PlayerRaceUI.PlayerControls.TryReduceBoostCooldown(reduction);

		if (isSuccessful)
		{
			// Checks pause during the trailer's boost: the cooldown timer runs for the boost
			// duration, and its callback restarts the check timer.
			m_CooldownTimer.Start((trainController.TrainMovementContext.GetState(eTrainStateID.BOOST) as TrainBoostState).BoostDuration);
		}
		else
		{
			m_CheckDistanceTimer.Start();
		}
	}

	protected void OnCooldownTimerDone()
	{
		m_CheckDistanceTimer.Start();
	}
	#endregion
}
