/*
 * Drives a set of aerial path followers from the optional-effect lifecycle. Activation loads and
 * starts each follower, deactivation stops each one, and clean-up is passed on to every follower.
 * The base class chooses between Activate and Deactivate, so these overrides run the base step
 * first and then fan the call out to the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionalAerialVFX : OptionalVFX
{
    #region Parameters
    [SerializeField]
    protected List<AerialPathFollower> m_AerialObjects;
    #endregion

    #region Properties

    #endregion

    #region External Methods
    #endregion

    #region Internal Methods

    protected override void Activate()
    {
        base.Activate();

        for (int i = 0; i < m_AerialObjects.Count; i++)
        {
            m_AerialObjects[i].Load();
            m_AerialObjects[i].Activate();
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        for (int i = 0; i < m_AerialObjects.Count; i++)
        {
            m_AerialObjects[i].Deactivate();
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();

        for (int i = 0; i < m_AerialObjects.Count; i++)
        {
            m_AerialObjects[i].CleanUp();
        }
    }
    #endregion
    #region Events And Callbacks

    #endregion
}
