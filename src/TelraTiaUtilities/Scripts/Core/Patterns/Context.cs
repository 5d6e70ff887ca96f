using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state machine: holds the State components under it, keyed by their string ids, and runs the
/// current one. When the current state is done, the context moves to the state it names next.
/// </summary>
public class Context : MonoBehaviour
{
	#region Members

	protected List<State> m_States;
	protected State m_CurrentState;

	#endregion

	#region Properties

	public State CurrentState
	{
		get { return m_CurrentState; }
	}

	#endregion

	#region Unity Interface

	protected virtual void Awake()
	{
		m_States = new List<State>(GetComponentsInChildren<State>(true));
		for (int i = 0; i < m_States.Count; i++)
		{
			m_States[i].m_CurrentContext = this;
		}
	}

	protected virtual void Update()
	{
		if (m_CurrentState == null)
		{
			return;
		}

		m_CurrentState.UpdateState();

		if (m_CurrentState != null && m_CurrentState.m_IsDone)
		{
			string nextStateId = m_CurrentState.GetNextStateId();
			if (!string.IsNullOrEmpty(nextStateId))
			{
				SetCurrentState(nextStateId);
			}
		}
	}

	protected virtual void LateUpdate()
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.LateUpdateState();
		}
	}

	protected virtual void OnDestroy()
	{
	}

	#endregion

	#region Methods

	/// <summary>
	/// Ends the current state and begins the one with the given id.
	/// </summary>
	public void SetCurrentState(string stateId)
	{
		State nextState = GetState(stateId);
		if (nextState == null)
		{
			Debug.LogWarning(name + ": no state with the id '" + stateId + "'");
			return;
		}

		if (m_CurrentState != null)
		{
			m_CurrentState.OnEnd();
		}

		m_CurrentState = nextState;
		m_CurrentState.OnBegin();
	}

	public State GetState(string stateId)
	{
		if (m_States != null)
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				if (m_States[i] != null && m_States[i].StateId == stateId)
				{
					return m_States[i];
				}
			}
		}
		return null;
	}

	#endregion
}
