using UnityEngine;

/// <summary>
/// One state of a Context's state machine, found by its string id.
/// The context calls OnBegin when the state becomes current, UpdateState and LateUpdateState every
/// frame while it is, and OnEnd when it leaves. A state that sets m_IsDone hands over to the state
/// GetNextStateId names (m_NextStateID unless overridden).
/// </summary>
public class State : MonoBehaviour
{
	#region Members

	// Set by the context that owns this state.
	protected internal Context m_CurrentContext;

	protected string m_StateId;
	protected string m_NextStateID;

	// Set by the state when it has finished; the context then moves on to the next state.
	protected internal bool m_IsDone;
	protected bool m_IsRunning;

	#endregion

	#region Properties

	public string StateId
	{
		get { return m_StateId; }
		set { m_StateId = value; }
	}

	public string NextStateID
	{
		get { return m_NextStateID; }
		set { m_NextStateID = value; }
	}

	#endregion

	#region Unity Interface

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	#endregion

	#region State Lifecycle

	public virtual void OnBegin()
	{
		m_IsDone = false;
		m_IsRunning = true;
	}

	public virtual void UpdateState()
	{
	}

	public virtual void LateUpdateState()
	{
	}

	public virtual void OnEnd()
	{
		m_IsRunning = false;
	}

	public virtual string GetNextStateId()
	{
		return m_NextStateID;
	}

	#endregion
}
