using UnityEngine;

/// <summary>
/// The prefab "Prefabs/Trains/AIMovementStateMachine": the movement states of the AI's train, each under its id.
/// </summary>
public class AIMovementStateMachine : TrainMovementContext
{
	[SerializeField]
	protected TrainInitState m_InitState;
	[SerializeField]
	protected AIIdleState m_IdleState;
	[SerializeField]
	protected AIRaceStartState m_RaceStartState;
	[SerializeField]
	protected AIInitialBoostState m_InitialBoostState;
	[SerializeField]
	protected AITapState m_TapState;
	[SerializeField]
	protected AIBoostState m_BoostState;
	[SerializeField]
	protected AIAutopilotState m_AutopilotState;
	[SerializeField]
	protected AIEndState m_EndState;
	[SerializeField]
	protected TrainEndAutopilotState m_EndAutopilotState;

	protected override void Awake()
	{
		TrainMovementStateMachine.SetStateIDs(m_InitState, m_IdleState, m_RaceStartState, m_InitialBoostState, m_TapState, m_BoostState, m_AutopilotState, m_EndState, m_EndAutopilotState);

		base.Awake();
	}
}
