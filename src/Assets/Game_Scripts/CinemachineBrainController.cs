/*
 * Exposes the vehicle it is assigned to and switches cameras by playing states on the linked
 * state-machine animator.
 */
using UnityEngine;
using Cinemachine;

public class CinemachineBrainController : MonoBehaviour
{
    #region Enums
    #endregion

    #region Structs And Classes
    #endregion

    #region Delegates
    #endregion


    #region Constants
    #endregion

    #region Unity Inspector Variables
    [SerializeField] protected VehicleBase m_VehicleBase = null;
    [SerializeField] protected CinemachineBrain m_CinemachineBrain = null;
    [SerializeField] protected Animator m_CinemachineStateMachineAnimator = null;
    #endregion

    #region Static Readonly Variables
    #endregion

    #region Public Variables
    #endregion

    #region Protected Variables
    #endregion

    #region Private Variables
    #endregion

    #region Getters & Setters
    public VehicleBase VehicleBase { get { return m_VehicleBase; } }
    #endregion

    #region Unity Methods
    #endregion

    #region Public Methods
    /// <summary>
    /// Jumps the animator to the state with the given hash, as produced by Animator.StringToHash.
    /// The animator must be assigned.
    /// </summary>
    public void PlayState(int stateId)
    {
        m_CinemachineStateMachineAnimator.Play(stateId);
    }
    #endregion

    #region Protected Methods
    #endregion

    #region Private Methods
    #endregion
}
