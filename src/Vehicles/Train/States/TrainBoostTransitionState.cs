using DG.Tweening;

/// <summary>
/// Transition state to avoid animation hitching when entering Boost state from Tap state.
/// </summary>
public class TrainBoostTransitionState : BasicTrainState 
{
	/// <summary>
	/// One-second transition; when it ends, OnTransitionTimerDone moves the train on to BOOST.
	/// </summary>
	private Timer m_TransitionTimer = new Timer(1f, false);
	
	/// <summary>
	/// Called when the instance is being destroyed.
	/// </summary>
	protected override void OnDestroy() 
	{
		base.OnDestroy();
		// Stop the timer and drop the handler so a destroyed state can't be called back into.
		m_TransitionTimer.Stop();
		m_TransitionTimer.m_OnDone -= OnTransitionTimerDone;
	}

	/// <summary>
	/// Initializes the state.
	/// </summary>
	public override void InitializeState()
	{
		base.InitializeState();

		m_TransitionTimer.IsHandlingPauseManager = true;
		// Assigned with = rather than +=, so calling InitializeState again replaces the handler
		// instead of adding a second one.
		m_TransitionTimer.m_OnDone = OnTransitionTimerDone;
	}

	/// <summary>
	/// Called when the state has begun.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();
		// Only human trains with a camera controller get the FOV change. AI trains go straight to
		// the timer.
		if (TrainMovementContext.TrainController.IsHuman &&  !GameSceneServices.IsInstanceNull)
		{
			PlayerCamerasController playerCamerasController = GameSceneServices.Instance.GameCamerasController.GetPlayerCamerasController(TrainMovementContext.TrainController.Vehicle);
			if (playerCamerasController != null)
			{
				playerCamerasController.CameraStateMachine.CameraFovController.StartFovTransition(1f, Ease.OutCubic, 164f, 165f);
			}
		}
		m_TransitionTimer.Start();
	}

	/// <summary>
	/// Updates the state.
	/// </summary>
	public override void UpdateState()
	{
		base.UpdateState();

		m_TransitionTimer.Update();
	}

	/// <summary>
	/// Called when the state has ended.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		if (TrainMovementContext.TrainController.IsHuman &&  !GameSceneServices.IsInstanceNull)
		{
			PlayerCamerasController playerCamerasController = GameSceneServices.Instance.GameCamerasController.GetPlayerCamerasController(TrainMovementContext.TrainController.Vehicle);
			if (playerCamerasController != null)
			{
				playerCamerasController.CameraStateMachine.CameraFovController.StartFovTransition(0.5f, Ease.InOutCubic, 119f, 120f);
			}
		}
	}
	
	/// <summary>
	/// Called when the transition timer has finished.
	/// </summary>
	protected void OnTransitionTimerDone()
	{
		// This is the same call TrainTapState.OnBoost uses to enter BOOST.
		CancelState(eTrainStateID.BOOST);
	}
}
