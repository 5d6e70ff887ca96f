using UnityEngine;
using System.Collections.Generic;

// A point where paths meet. The paths that leave it from the same tip are its branches: the anchor
// stays on its branch while that branch is active, and moves on to the next active one when cycling.
public class TrackAnchor : MonoBehaviour
{
    // Public
    public TrackPath GetTrackPath(TrackPath trackPath, bool doCycle)
    {
        if (!doCycle || !m_Paths.Contains(trackPath))
        {
            return trackPath;
        }

        m_PreviousPathIndex = m_CurrentPathIndex;
        for (int i = 0; i < m_Paths.Count; i++)
        {
            int index = (m_CurrentPathIndex + i) % m_Paths.Count;
            TrackPath branch = m_Paths[index];
            if (IsBranchOf(branch, trackPath) && branch.IsPathActive)
            {
                m_CurrentPathIndex = index;
                return branch;
            }
        }

        return trackPath;
    }

    public void RevertToPreviousPath()
    {
        m_CurrentPathIndex = m_PreviousPathIndex;
    }

    // Private
    private bool IsBranchOf(TrackPath path, TrackPath trackPath)
    {
        return path != null && (path.m_StartAnchor == this) == (trackPath.m_StartAnchor == this);
    }

    // Members
    public List<TrackPath> m_Paths = new List<TrackPath>();
    public Transform m_AnchorPosition;

    protected int m_CurrentPathIndex;
    protected int m_PreviousPathIndex;
}
