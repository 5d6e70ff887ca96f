/*
 * State-machine context for the race: it starts in the NONE race state and passes pause and resume
 * on to the current state when that state is a RaceBaseState.
 */
using UnityEngine;

public class RaceContext : Context {
    public RaceBaseState CurrentRaceState { get { return m_CurrentState as RaceBaseState; } }

    /// <summary>
    /// Drops the state list and the current state after base teardown so no state is reached after
    /// destruction.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        if(m_States != null) {
            m_States.Clear();
            m_States = null;
        }

        m_CurrentState = null;
    }

    #region Functions
    public virtual void Init() {
        // Init puts the machine in the NONE race state.
        SetCurrentState(eRaceStateId.NONE);
    }

    public void Pause() {
        if (CurrentRaceState != null) {
            CurrentRaceState.Pause();
        }
    }

    public void Resume() {
        if (CurrentRaceState != null) {
            CurrentRaceState.Resume();
        }
    }
    #endregion
}
