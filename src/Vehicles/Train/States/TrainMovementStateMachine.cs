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
		SetStateIDs(m_InitState, m_IdleState, m_RaceStartState, m_InitialBoostState, m_TapState, m_BoostState, m_AutopilotState, m_EndState, m_EndAutopilotState);

		base.Awake();
	}

	/// <summary>
	/// Gives each state its id; the states come in the ids' order.
	/// </summary>
	internal static void SetStateIDs(params BasicTrainState[] states)
	{
		eTrainStateID[] stateIDs = { eTrainStateID.INIT, eTrainStateID.IDLE, eTrainStateID.RACE_START, eTrainStateID.INITIAL_BOOST, eTrainStateID.TAP,
			eTrainStateID.BOOST, eTrainStateID.AUTOPILOT, eTrainStateID.END, eTrainStateID.END_AUTOPILOT };
		for (int i = 0; i < stateIDs.Length; i++)
		{
			states[i].m_TrainStateID = stateIDs[i];
			states[i].StateId = stateIDs[i];
		}
	}
}
