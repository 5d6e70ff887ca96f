/*
 * An anchor that a vehicle triggers. When active, it forwards the trigger to its components,
 * switches the listed events off and on, and then invokes m_OnTriggered. Init sets the active flag
 * from m_IsEventActiveOnRaceStart and gives each component its owning event. It also subscribes to
 * an optional end event and tells that event which event started it. When the end event fires
 * while this one is still active, the components receive OnEndTrackAttachedEventTriggered. Reset
 * restores the start flag and drops the end-event subscription, so listening again needs another
 * Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TrackAttachedEvent : TrackAttachedAnchor {
    public Action<TrackAttachedEvent, VehicleBase> m_OnTriggered;

    [SerializeField]
    protected bool m_IsEventActiveOnRaceStart = true;
    /// <summary>
    /// Starts false, so Trigger does nothing until Init or Reset sets the flag.
    /// </summary>
    protected bool m_IsEventActive = false;

    [SerializeField]
    protected List<TrackAttachedEventComponent> m_TrackAttachedEventComponents = new List<TrackAttachedEventComponent>();

    [HeaderAttribute("End Track Event")]
    [SerializeField]
    protected TrackAttachedEvent m_EndTrackAttachedEvent;
    protected TrackAttachedEvent m_StartTrackAttachedEvent;
    /// <summary>
    /// Set true by Trigger when an end event exists, and cleared when that end event fires.
    /// </summary>
    protected bool m_IsListeningToEndTrackAttachedEvent = false;

    [HeaderAttribute("Activation/Deactivation")]
    [SerializeField]
    protected List<TrackAttachedEvent> m_TrackAttachedEventToDisableOnTrigger = new List<TrackAttachedEvent>();
    [SerializeField]
    protected List<TrackAttachedEvent> m_TrackAttachedEventToEnableOnTrigger = new List<TrackAttachedEvent>();

    [HeaderAttribute("Gizmo")]
    [SerializeField]
    protected bool m_ShowGizmo = true;
    [SerializeField]
    protected string m_GizmoText = string.Empty;
    [SerializeField]
    protected Color m_GizmoColor = Color.red;
    [SerializeField]
    protected float m_CircleSize = 7;

    public bool IsEventActive {
        get {
            return m_IsEventActive;
        }
        set {
            m_IsEventActive = value;
        }
    }

    public TrackAttachedEvent EndTrackAttachedEvent {
        get {
            return m_EndTrackAttachedEvent;
        }
    }

    public List<TrackAttachedEventComponent> TrackAttachedEventComponents {
        get {
            return m_TrackAttachedEventComponents;
        }
    }

    public TrackAttachedEvent StartTrackAttachedEvent {
        get {
            return m_StartTrackAttachedEvent;
        }
        set {
            m_StartTrackAttachedEvent = value;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Nulling the delegate removes every subscriber. This includes events that use this one as
        // their end event.
        if (m_OnTriggered != null) {
            m_OnTriggered = null;
        }
        if (m_EndTrackAttachedEvent != null) {
            m_EndTrackAttachedEvent.m_OnTriggered -= OnEndTrackAttachedEventTriggered;
        }
    }

    public virtual void Init() {
        IsEventActive = m_IsEventActiveOnRaceStart;
        for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
            m_TrackAttachedEventComponents[i].Init(this);
        }
        if (m_EndTrackAttachedEvent != null) {
            m_EndTrackAttachedEvent.m_OnTriggered -= OnEndTrackAttachedEventTriggered;
            m_EndTrackAttachedEvent.m_OnTriggered += OnEndTrackAttachedEventTriggered;
            // Back-link, so the end event can reach the event that started it.
            m_EndTrackAttachedEvent.StartTrackAttachedEvent = this;
        }
    }

    public virtual void Load() {
        for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
            if (m_TrackAttachedEventComponents[i] != null) {
                m_TrackAttachedEventComponents[i].Load();
            }
        }
    }

    public void Reset() {
        IsEventActive = m_IsEventActiveOnRaceStart;
        if (m_EndTrackAttachedEvent != null) {
            m_EndTrackAttachedEvent.m_OnTriggered -= OnEndTrackAttachedEventTriggered;
        }
        for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
            m_TrackAttachedEventComponents[i].Reset();
        }
    }

    /// <summary>
    /// The order is components first, then the disable list, then the enable list, then the
    /// callback. An event listed in both lists therefore ends up active. With triggerComponents
    /// false, the lists and the callback still run.
    /// </summary>
    public virtual void Trigger(VehicleBase vehicleBase, bool triggerComponents = true) {
        if (m_IsEventActive) {
            if (m_EndTrackAttachedEvent != null) {
                m_IsListeningToEndTrackAttachedEvent = true;
            }
            if (triggerComponents) {
                for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
                    m_TrackAttachedEventComponents[i].Trigger(vehicleBase);
                }
            }
            for (int i = 0; i < m_TrackAttachedEventToDisableOnTrigger.Count; i++) {
                m_TrackAttachedEventToDisableOnTrigger[i].IsEventActive = false;
            }
            for (int i = 0; i < m_TrackAttachedEventToEnableOnTrigger.Count; i++) {
                m_TrackAttachedEventToEnableOnTrigger[i].IsEventActive = true;
            }
            if (m_OnTriggered != null) {
                m_OnTriggered(this, vehicleBase);
            }
        }
    }

    /// <summary>
    /// Returns the first component whose type is T or derives from it, or null when none matches.
    /// </summary>
    public T GetTrackAttachedEventComponent<T>() where T : TrackAttachedEventComponent {
        for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
            T componentFound = m_TrackAttachedEventComponents[i] as T;
            if (componentFound != null) {
                return componentFound;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Ignored if this event was deactivated after it triggered. Components receive the end event,
    /// not this one.
    /// </summary>
    protected void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase) {
        if (m_IsEventActive) {
            m_IsListeningToEndTrackAttachedEvent = false;
            for (int i = 0; i < m_TrackAttachedEventComponents.Count; i++) {
                m_TrackAttachedEventComponents[i].OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
            }
        }
    }
}
