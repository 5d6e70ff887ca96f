/*
 * Initializes every listed optional effect in order, then the lens flare controller if one is
 * assigned. CleanUp goes only to the optional effects, so the controller gets no clean-up call
 * from here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unified script used to handle all optional effects per track
/// </summary>
public class TrackVFXHandler : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    protected LensFlareController m_LensFlareController;

    [SerializeField]
    protected List<OptionalVFX> m_OptionalVFX = new List<OptionalVFX>();
    #endregion

    #region Properties

    #endregion

    #region External Methods

    public void Initialize()
    {
        for (int i = 0; i < m_OptionalVFX.Count; i++)
        {
            // Each entry decides on its own whether it activates or deactivates.
            m_OptionalVFX[i].Initialize();
        }

        if (m_LensFlareController != null)
        {
            m_LensFlareController.Init();
        }
    }

    public void CleanUp()
    {
        for (int i = 0; i < m_OptionalVFX.Count; i++)
        {
            m_OptionalVFX[i].CleanUp();
        }
    }
    #endregion
    #region Internal Methods

    #endregion
    #region Events And Callbacks

    #endregion
}
