/*
 * Groups the wheel and body animation controllers so that a train can initialize or reset both
 * with one call. Each call goes to whichever controllers are assigned, wheel first and then body,
 * and skips any that are missing.
 */
using UnityEngine;

/// <summary>
/// Component that ties all train animation controllers together
/// </summary>
public class TrainAnimationController : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    protected TrainWheelAnimationController m_TrainWheelAnimationController;

    [SerializeField]
    protected TrainBodyAnimationController m_TrainBodyAnimationController;
    #endregion

    #region Properties
    public TrainWheelAnimationController WheelController { get { return m_TrainWheelAnimationController; } }
    public TrainBodyAnimationController BodyAnimationController { get { return m_TrainBodyAnimationController; } }
    #endregion

    #region External Methods
    /// <summary>
    /// Either field may be left unassigned, and Init then touches only the other one.
    /// </summary>
    public void Init()
    {
        if (m_TrainWheelAnimationController != null)
        {
            m_TrainWheelAnimationController.Init();
        }

        if (m_TrainBodyAnimationController != null)
        {
            m_TrainBodyAnimationController.Init();
        }
    }

    /// <summary>
    /// Follows the same order and null checks as Init.
    /// </summary>
    public void Reset()
    {
        if (m_TrainWheelAnimationController != null)
        {
            m_TrainWheelAnimationController.Reset();
        }

        if (m_TrainBodyAnimationController != null)
        {
            m_TrainBodyAnimationController.Reset();
        }
    }
    #endregion

    #region Internal Methods
    #endregion
}
