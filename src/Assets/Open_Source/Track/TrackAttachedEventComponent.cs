/*
 * Base class for behaviours attached to a TrackAttachedEvent. Its hooks do nothing except Init,
 * which stores the owning event. Subclasses override the hooks that the owner forwards to them.
 */
using System;
using UnityEngine;

public class TrackAttachedEventComponent : MonoBehaviour {
    protected TrackAttachedEvent m_TrackAttachedEvent;
    protected Type m_Type;

    public TrackAttachedEvent TrackAttachedEvent {
        get {
            return m_TrackAttachedEvent;
        }
    }

    /// <summary>
    /// Cached on first read. GetType returns the runtime subclass, not this base type.
    /// </summary>
    public Type ComponentType {
        get {
            if (m_Type == null) {
                m_Type = GetType();
            }
            return m_Type;
        }
    }

    public virtual void Init(TrackAttachedEvent trackAttachedEvent) {
        m_TrackAttachedEvent = trackAttachedEvent;
    }

    public virtual void Load() {

    }

    public virtual void Reset() {

    }

    public virtual void Trigger(VehicleBase vehicleBase) {

    }

    public virtual void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase) {

    }
}
