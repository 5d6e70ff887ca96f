/*
 * Calls Init on each MultiLoopingSFXController in list order when the track starts, and End on
 * each in the same order during cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackSFXHandler : MonoBehaviour
{
    [SerializeField] protected List<MultiLoopingSFXController> m_SFX = new List<MultiLoopingSFXController>();

    public void Initialize()
    {
        for (var i = 0; i < m_SFX.Count; i++)
        {
            m_SFX[i].Init();
        }
    }
    
    public void CleanUp()
    {
        for (var i = 0; i < m_SFX.Count; i++)
        {
            m_SFX[i].End();
        }
    }
}
