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
		SetStateID(m_InitState, eTrainStateID.INIT);
		SetStateID(m_IdleState, eTrainStateID.IDLE);
		SetStateID(m_RaceStartState, eTrainStateID.RACE_START);
		SetStateID(m_InitialBoostState, eTrainStateID.INITIAL_BOOST);
		SetStateID(m_TapState, eTrainStateID.TAP);
		SetStateID(m_BoostState, eTrainStateID.BOOST);
		SetStateID(m_AutopilotState, eTrainStateID.AUTOPILOT);
		SetStateID(m_EndState, eTrainStateID.END);
		SetStateID(m_EndAutopilotState, eTrainStateID.END_AUTOPILOT);

		base.Awake();
	}

	protected static void SetStateID(BasicTrainState state, eTrainStateID stateID)
	{
		state.m_TrainStateID = stateID;
		state.StateId = stateID;
	}
}
