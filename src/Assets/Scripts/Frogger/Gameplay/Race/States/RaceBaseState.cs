/*
 * Base for race states: it copies its inspector-chosen race state IDs into the generic state
 * machine when it wakes, and it gives empty Pause/Resume hooks for subclasses to override.
 */
using UnityEngine;

public class RaceBaseState : State {
    [TypeSafeEnumAttribute(typeof(eRaceStateId))] public string m_RaceStateId;
    [TypeSafeEnumAttribute(typeof(eRaceStateId))] public string m_NextRaceStateId;

    /// <summary>
    /// Returns null when the current context is not a RaceContext.
    /// </summary>
    public virtual RaceContext RaceContext { get { return m_CurrentContext as RaceContext; } }

    protected virtual void Awake() {
        // Both IDs are strings limited to eRaceStateId names; copying them in Awake sets them
        // before the context uses them.
        StateId = m_RaceStateId;
        m_NextStateID = m_NextRaceStateId;
    }

    public virtual void Pause() { }

    public virtual void Resume() { }
}
