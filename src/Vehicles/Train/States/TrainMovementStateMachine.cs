using UnityEngine;

/// <summary>
/// The prefab "Prefabs/Trains/TrainMovementStateMachine": the movement states of a human's train, each under its id.
/// </summary>
public class TrainMovementStateMachine : TrainMovementContext
{
	[SerializeField]
	protected TrainInitState m_InitState;
	[SerializeField]
	protected TrainIdleState m_IdleState;
	[SerializeField]
	protected TrainRaceStartState m_RaceStartState;
	[SerializeField]
	protected TrainInitialBoostState m_InitialBoostState;
	[SerializeField]
	protected TrainTapState m_TapState;
	[SerializeField]
	protected TrainBoostState m_BoostState;
	[SerializeField]
	protected TrainAutopilotState m_AutopilotState;
	[SerializeField]
	protected TrainEndState m_EndState;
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
