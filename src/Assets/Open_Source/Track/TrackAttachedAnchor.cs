/*
 * Keeps a scene object pinned to a point on a TrackPath, given as a 0 to 1 ratio along the path,
 * and moves it back onto the path whenever that path raises m_OnBezierUpdated. Awake registers the
 * anchor with the shared TrackAttachedEventController and subscribes to the path. OnDestroy undoes
 * both, and skips the controller when no instance exists, so teardown never creates one. Every
 * snap takes its position from the path point and its rotation from the path's local forward and
 * up, with forward flipped when m_IsReversed is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackAttachedAnchor : MonoBehaviour {
    public TrackPath m_TrackPath;

    [Range(0, 1)]
    public float m_RatioOnPath;

    [SerializeField]
    protected bool m_IsReversed;
    protected Vector3 m_PreviousPosition;

    /// <summary>
    /// Candidate snap target. SnapAnchorToClosestTrackPath reads only m_TrackPath and
    /// m_TrackPathPointPosition from it.
    /// </summary>
    public class TrackAttachedAnchorPosition {
        public TrackPath m_TrackPath;
        public Vector3 m_TrackPathPointPosition;
        public Vector2 m_TrackPathPointGUIPosition;
        public float m_DistanceFromMouse;

        public TrackAttachedAnchorPosition(TrackPath trackPath, Vector3 trackPathPointPosition, Vector2 trackPathPointGUIPosition, float distanceFromMouse) {
            m_TrackPath = trackPath;
            m_TrackPathPointPosition = trackPathPointPosition;
            m_TrackPathPointGUIPosition = trackPathPointGUIPosition;
            m_DistanceFromMouse = distanceFromMouse;
        }
    }

    protected virtual void Awake() {
        m_PreviousPosition = transform.position;
        TrackAttachedEventController.Instance.RegisterTrackAttachedAnchor(this);
        if (m_TrackPath != null) {
            // Removing before adding leaves at most one subscription from this anchor, because
            // removing a handler that is not subscribed does nothing.
            m_TrackPath.m_OnBezierUpdated -= OnBezierPathUpdated;
            m_TrackPath.m_OnBezierUpdated += OnBezierPathUpdated;
        }
    }

    protected virtual void OnDestroy() {
        if (!TrackAttachedEventController.IsInstanceNull) {
            TrackAttachedEventController.Instance.RemoveTrackAttachedAnchor(this);
        }
        if (m_TrackPath != null) {
            m_TrackPath.m_OnBezierUpdated -= OnBezierPathUpdated;
        }
    }

    /// <summary>
    /// Last ratio applied by OnValidate or set through RatioOnPath. Example: applied 0.3, then the
    /// inspector slider moves to 0.5, so the two differ, the anchor snaps, and both become 0.5.
    /// Edits to other fields leave them equal and do not snap.
    /// </summary>
    private float m_RatioOnPathForEditor;
    public float RatioOnPathForEditor {
        get {
            return m_RatioOnPathForEditor;
        }
    }

    protected void OnValidate() {
        if (RatioOnPath != RatioOnPathForEditor) {
            SnapToCurrentRatio();
            m_RatioOnPathForEditor = m_RatioOnPath;
        }
    }

    /// <summary>
    /// Places the anchor on the given point and assigns the path through the TrackPath setter, so
    /// the bezier subscription moves to the new path. It then recovers the ratio from the world
    /// point, so later re-snaps land on the same spot. A null target, or one with no path, unsnaps
    /// instead.
    /// </summary>
    public void SnapAnchorToClosestTrackPath(TrackAttachedAnchorPosition closestTrackAttachedAnchorPosition) {
        if (closestTrackAttachedAnchorPosition != null && closestTrackAttachedAnchorPosition.m_TrackPath != null) {
            transform.position = closestTrackAttachedAnchorPosition.m_TrackPathPointPosition;
            m_PreviousPosition = transform.position;
            TrackPath = closestTrackAttachedAnchorPosition.m_TrackPath;
            m_RatioOnPath = closestTrackAttachedAnchorPosition.m_TrackPath.GetNearestPoint(closestTrackAttachedAnchorPosition.m_TrackPathPointPosition, 0.01f, Space.World);
            Vector3 localForward = closestTrackAttachedAnchorPosition.m_TrackPath.GetLocalForward(m_RatioOnPath);
            Vector3 up = closestTrackAttachedAnchorPosition.m_TrackPath.GetUp(m_RatioOnPath);
            if (m_IsReversed) {
                localForward *= -1f;
            }
            transform.rotation = Quaternion.LookRotation(localForward, up);
        } else {
            Unsnap();
        }
    }

    public void Resnap() {
        SnapToCurrentRatio();
    }

    /// <summary>
    /// Clears the path and sets the ratio to 0. It resets the local rotation to identity and leaves
    /// the position where it is.
    /// </summary>
    public void Unsnap() {
        m_TrackPath = null;
        m_RatioOnPath = 0f;
        this.transform.localEulerAngles = Vector3.zero;
    }

    protected void OnBezierPathUpdated() {
        SnapToCurrentRatio();
    }

    /// <summary>
    /// Does nothing when there is no path. It also sets m_PreviousPosition to the snapped point, so
    /// the previous and current positions match right after a snap.
    /// </summary>
    protected void SnapToCurrentRatio() {
        if (m_TrackPath != null) {
            transform.position = m_TrackPath.GetPointOnPath(m_RatioOnPath, Space.World);
            m_PreviousPosition = transform.position;
            Vector3 localForward = m_TrackPath.GetLocalForward(m_RatioOnPath);
            Vector3 up = m_TrackPath.GetUp(m_RatioOnPath);
            if (m_IsReversed) {
                localForward *= -1f;
            }
            transform.rotation = Quaternion.LookRotation(localForward, up);
        }
    }

    public TrackPath TrackPath {
        get {
            return m_TrackPath;
        }
        set {
            if (m_TrackPath != null) {
                m_TrackPath.m_OnBezierUpdated -= OnBezierPathUpdated;
            }
            m_TrackPath = value;
            if (m_TrackPath != null) {
                m_TrackPath.m_OnBezierUpdated += OnBezierPathUpdated;
            }
        }
    }

    /// <summary>
    /// The setter also updates the editor copy, so OnValidate does not snap again. It does not move
    /// the transform; Resnap applies the new ratio.
    /// </summary>
    public float RatioOnPath {
        get {
            return m_RatioOnPath;
        }
        set {
            m_RatioOnPath = value;
            m_RatioOnPathForEditor = value;
        }
    }

    public bool IsReversed {
        get {
            return m_IsReversed;
        }
        set {
            m_IsReversed = value;
        }
    }

    public Vector3 PreviousPosition {
        get {
            return m_PreviousPosition;
        }
        set {
            m_PreviousPosition = value;
        }
    }
}
