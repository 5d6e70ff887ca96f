/*
 * An event that, on each trigger, first runs the normal TrackAttachedEvent trigger and then moves
 * activation along m_TrackAttachedEvents. The event at m_CurrentIndex is switched off and the next
 * one on, and the mode decides what happens past the end. The alternation runs even while this
 * event is inactive, because only base.Trigger checks m_IsEventActive. m_CurrentIndex starts at 0,
 * this class never activates the first entry, and Reset does not rewind the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackAttachedEventAlternator : TrackAttachedEvent {
    protected int m_CurrentIndex = 0;

    public enum eTrackAlternatorMode {
        NONE,
        LOOP,
        REPEAT_LAST
    }
    [SerializeField]
    protected List<TrackAttachedEvent> m_TrackAttachedEvents = new List<TrackAttachedEvent>();
    [SerializeField]
    protected eTrackAlternatorMode m_AlternatorMode = eTrackAlternatorMode.LOOP;

    public override void Trigger(VehicleBase vehicleBase, bool triggerComponents = true) {
        base.Trigger(vehicleBase, triggerComponents);
        if (m_TrackAttachedEvents != null && m_TrackAttachedEvents.Count > 0) {
            switch (m_AlternatorMode) {
                // With 3 events, successive triggers move the index 0 to 1 to 2. The fourth
                // trigger switches index 2 off and parks the index at 3, after which triggers
                // change nothing.
                case eTrackAlternatorMode.NONE:
                    if (m_CurrentIndex < m_TrackAttachedEvents.Count) {
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = false;
                    }
                    if (m_CurrentIndex + 1 < m_TrackAttachedEvents.Count) {
                        m_CurrentIndex++;
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = true;
                    } else {
                        m_CurrentIndex = m_TrackAttachedEvents.Count;
                    }
                    break;
                // With 3 events the index cycles 0, 1, 2, 0. With a single event, that event is
                // switched off and straight back on.
                case eTrackAlternatorMode.LOOP:
                    if (m_CurrentIndex < m_TrackAttachedEvents.Count) {
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = false;
                    }
                    m_CurrentIndex++;
                    if (m_CurrentIndex >= m_TrackAttachedEvents.Count) {
                        m_CurrentIndex = 0;
                    }
                    if (m_CurrentIndex < m_TrackAttachedEvents.Count) {
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = true;
                    }
                    break;
                // Advances until the last entry. After that nothing changes and the last event
                // stays active. A single-entry list never changes.
                case eTrackAlternatorMode.REPEAT_LAST:
                    if (m_CurrentIndex < m_TrackAttachedEvents.Count - 1) {
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = false;
                        m_CurrentIndex++;
                        m_TrackAttachedEvents[m_CurrentIndex].IsEventActive = true;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
