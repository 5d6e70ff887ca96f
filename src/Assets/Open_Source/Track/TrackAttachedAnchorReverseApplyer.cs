/*
 * Marks every active TrackAttachedAnchor under this object as reversed, without re-snapping any of
 * them.
 */
using UnityEngine;

public class TrackAttachedAnchorReverseApplyer : MonoBehaviour {
    public void ReverseChildren() {
        TrackAttachedAnchor[] anchors = GetComponentsInChildren<TrackAttachedAnchor>();
        for (int i = 0; i < anchors.Length; i++) {
            anchors[i].IsReversed = true;
        }
    }
}
