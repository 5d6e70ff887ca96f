/*
 * Drives a train's wheel animators. Init copies the serialized animators into a working list,
 * StartWheelAnimation plays the wheel state on each, and UpdateSpeedMultiplier writes the speed
 * parameter to each. Calls made before Init act on an empty list and do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainWheelAnimationController : MonoBehaviour
{
    private const string WHEEL_ANIMATION_NAME = "WheelAnimation";
    private const string SPEED_MULTIPLIER_PARAMETER_NAME = "SpeedMultiplier";

    [SerializeField] protected List<Animator> m_WheelAnimators;

    protected List<Animator> m_WheelAnimatorList = new List<Animator>();
    public List<Animator> WheelAnimatorList { get { return m_WheelAnimatorList; } }

    /// <summary>
    /// int.MaxValue marks the hash as not yet computed. Awake fills it, and the getter computes it
    /// on demand if it is read before Awake.
    /// </summary>
    protected int m_WheelAnimStateId = int.MaxValue;
    protected int WheelAnimStateId
    {
        get
        {
            if (m_WheelAnimStateId == int.MaxValue)
            {
                m_WheelAnimStateId = Animator.StringToHash(WHEEL_ANIMATION_NAME);
            }

            return m_WheelAnimStateId;
        }
    }

    protected int m_SpeedMultiplierParameterId = int.MaxValue;
    protected int SpeedMultiplierParameterId
    {
        get
        {
            if (m_SpeedMultiplierParameterId == int.MaxValue)
            {
                m_SpeedMultiplierParameterId = Animator.StringToHash(SPEED_MULTIPLIER_PARAMETER_NAME);
            }

            return m_SpeedMultiplierParameterId;
        }
    }

    protected void Awake()
    {
        m_WheelAnimStateId = Animator.StringToHash(WHEEL_ANIMATION_NAME);
        m_SpeedMultiplierParameterId = Animator.StringToHash(SPEED_MULTIPLIER_PARAMETER_NAME);
    }

    protected void OnDestroy()
    {
        if (m_WheelAnimatorList != null)
        {
            m_WheelAnimatorList.Clear();
        }
    }

    public void Init()
    {
        // Appends to the working list, which OnDestroy clears.
        m_WheelAnimatorList.AddRange(m_WheelAnimators);
    }

    public void Reset()
    {
        // This stops the wheels visually by setting the multiplier to zero, while the animation
        // state itself keeps playing.
        UpdateSpeedMultiplier(0.0f);
    }

    public void StartWheelAnimation()
    {
        for (int i = 0; i < m_WheelAnimatorList.Count; ++i)
        {
            m_WheelAnimatorList[i].Play(WheelAnimStateId);
        }
    }

    public void UpdateSpeedMultiplier(float multiplier)
    {
        for (int i = 0; i < m_WheelAnimatorList.Count; ++i)
        {
            m_WheelAnimatorList[i].SetFloat(SpeedMultiplierParameterId, multiplier);
        }
    }
}
