/*
 * Registry of TrackAttachedAnchors, reached through a static Instance that finds an existing
 * controller or creates one. Anchors add themselves in Awake and remove themselves in OnDestroy.
 * GetAllTrackAttachedEventBetweenRatios keeps only TrackAttachedEvents lying on the start or end
 * path within the span travelled. It returns one shared list that the next call overwrites, so
 * callers must copy it if they need to keep it. After OnDestroy both lists are null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackAttachedEventController : MonoBehaviour {
    /// <summary>
    /// Mirrors the list size after each register or remove. ClearTrackAttachedAnchors does not
    /// update it.
    /// </summary>
    public int Count;
    protected List<TrackAttachedAnchor> m_TrackAttachedAnchors = new List<TrackAttachedAnchor>();
    /// <summary>
    /// Result buffer reused by every query, with an initial capacity of 10.
    /// </summary>
    protected List<TrackAttachedEvent> m_AttachedTrackEventsAtCurrentRatio = new List<TrackAttachedEvent>(10);

    private static TrackAttachedEventController m_Instance;

    public List<TrackAttachedAnchor> TrackAttachedAnchors {
        get {
            return m_TrackAttachedAnchors;
        }
    }

    /// <summary>
    /// Searches the scene first. Only if no controller exists does it make a GameObject flagged
    /// HideAndDontSave, which keeps it out of the hierarchy and out of saved scenes.
    /// </summary>
    public static TrackAttachedEventController Instance {
        get {
            if (m_Instance == null) {
                TrackAttachedEventController trackAttachedEventController = GameObject.FindObjectOfType<TrackAttachedEventController>();
                if (trackAttachedEventController == null) {
                    GameObject controller = new GameObject("TrackAttachedEventController");
                    controller.hideFlags = HideFlags.HideAndDontSave;
                    m_Instance = controller.AddComponent<TrackAttachedEventController>();
                } else {
                    m_Instance = trackAttachedEventController;
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Reads the field directly, so checking it never finds or creates a controller.
    /// </summary>
    public static bool IsInstanceNull {
        get {
            return m_Instance == null;
        }
    }

    protected virtual void OnDestroy() {
        ClearTrackAttachedAnchors();
    }

    public virtual void RegisterTrackAttachedAnchor(TrackAttachedAnchor trackAttachedAnchor) {
        // Registering the same anchor twice adds it once.
        if (!m_TrackAttachedAnchors.Contains(trackAttachedAnchor)) {
            m_TrackAttachedAnchors.Add(trackAttachedAnchor);
        }
        Count = m_TrackAttachedAnchors.Count;
    }

    public virtual void RemoveTrackAttachedAnchor(TrackAttachedAnchor trackAttachedAnchor) {
        m_TrackAttachedAnchors.Remove(trackAttachedAnchor);
        Count = m_TrackAttachedAnchors.Count;
    }

    public virtual List<T> GetTrackAttachedEventComponent<T>() where T : TrackAttachedEventComponent {
        List<T> components = new List<T>();
        for (int i = 0; i < m_TrackAttachedAnchors.Count; i++) {
            TrackAttachedEvent trackAttachedEvent = m_TrackAttachedAnchors[i] as TrackAttachedEvent;
            if (trackAttachedEvent != null) {
                T component = trackAttachedEvent.GetTrackAttachedEventComponent<T>();
                if (component != null) {
                    components.Add(component);
                }
            }
        }
        return components;
    }

    public virtual bool ContainsTrackAttachedAnchor (TrackAttachedAnchor trackAttachedAnchor) {
        return m_TrackAttachedAnchors.Contains(trackAttachedAnchor);
    }

    public virtual void ClearTrackAttachedAnchors() {
        if (m_TrackAttachedAnchors != null) {
            m_TrackAttachedAnchors.Clear();
            m_TrackAttachedAnchors = null;
        }
        if (m_AttachedTrackEventsAtCurrentRatio != null) {
            m_AttachedTrackEventsAtCurrentRatio.Clear();
            m_AttachedTrackEventsAtCurrentRatio = null;
        }
    }

    /// <summary>
    /// On one path, the travel direction comes from the order of the two ratios. Across two paths,
    /// it returns events at or past the start ratio on the start path and events short of the end
    /// ratio on the end path, following each path's direction flag. Example: moving positively from
    /// 0.8 on A to 0.1 on B returns events on A at 0.8 or above and on B below 0.1. Events on other
    /// paths are skipped.
    /// </summary>
    public virtual List<TrackAttachedEvent> GetAllTrackAttachedEventBetweenRatios(List<TrackAttachedAnchor> eventsPossible, TrackPath startTrackPath, float ratioOnStartTrackPath, bool isMovingPositivelyOnStartPath, TrackPath endTrackPath, float ratioOnEndTrackPath, bool isMovingPositivelyOnEndPath) {
        m_AttachedTrackEventsAtCurrentRatio.Clear();
        for (int i = 0; i < eventsPossible.Count; i++) {
            if (eventsPossible[i] is TrackAttachedEvent) {
                TrackAttachedEvent currentEvent = eventsPossible[i] as TrackAttachedEvent;
                if (currentEvent.TrackPath == startTrackPath || currentEvent.TrackPath == endTrackPath) {
                    // The span includes the start and excludes the end. With start 0.2 and end
                    // 0.5, an event at 0.2 is kept and one at 0.5 is not; reversed, 0.5 is kept
                    // and 0.2 is not. Equal ratios return nothing. If the next query starts where
                    // this one ended, a boundary event is counted once.
                    if (startTrackPath == endTrackPath) {
                        if (IsFloatBetweenTwoFloat(currentEvent.RatioOnPath, ratioOnStartTrackPath, ratioOnEndTrackPath)) {
                            m_AttachedTrackEventsAtCurrentRatio.Add(currentEvent);
                        }
                    } else if (currentEvent.TrackPath == startTrackPath) {
                        if ((isMovingPositivelyOnStartPath && currentEvent.RatioOnPath >= ratioOnStartTrackPath) || (!isMovingPositivelyOnStartPath && currentEvent.RatioOnPath <= ratioOnStartTrackPath)) {
                            m_AttachedTrackEventsAtCurrentRatio.Add(currentEvent);
                        }
                    } else if (currentEvent.TrackPath == endTrackPath) {
                        if ((isMovingPositivelyOnEndPath && currentEvent.RatioOnPath < ratioOnEndTrackPath) || (!isMovingPositivelyOnEndPath && currentEvent.RatioOnPath > ratioOnEndTrackPath)) {
                            m_AttachedTrackEventsAtCurrentRatio.Add(currentEvent);
                        }
                    }
                }
            }
        }
        return m_AttachedTrackEventsAtCurrentRatio;
    }

    public virtual List<TrackAttachedEvent> GetAllTrackAttachedEventBetweenRatios(TrackPath startTrackPath, float ratioOnStartTrackPath, bool isMovingPositivelyOnStartPath, TrackPath endTrackPath, float ratioOnEndTrackPath, bool isMovingPositivelyOnEndPath) {
        return GetAllTrackAttachedEventBetweenRatios(m_TrackAttachedAnchors, startTrackPath, ratioOnStartTrackPath, isMovingPositivelyOnStartPath, endTrackPath, ratioOnEndTrackPath, isMovingPositivelyOnEndPath);
    }

    /// <summary>
    /// b1 &lt;= b2 tests [b1, b2), and otherwise (b2, b1]. In both cases boundary1 is included.
    /// </summary>
    protected virtual bool IsFloatBetweenTwoFloat(float value, float boundary1, float boundary2) {
        if (boundary1 <= boundary2) {
            if (value >= boundary1 && value < boundary2) {
                return true;
            }
        } else {
            if (value <= boundary1 && value > boundary2) {
                return true;
            }
        }
        return false;
    }
}
