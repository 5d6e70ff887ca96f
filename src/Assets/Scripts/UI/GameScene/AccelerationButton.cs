/*
 * Drives the acceleration gauge. Init labels the button with a level, sets up a dial whose needle
 * can only reach the end of the zone matching the max acceleration stat, and hides that zone's
 * notches. UpdateVelocity then moves the needle within that cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccelerationButton : MonoBehaviour
{
    #region Hardcoded Values
    private const string ICON_BUTTON_LVL_TEMPLATE = "LV{0}";
    /// <summary>
    /// Rotation range passed to m_Dial.Init, from 0 to 154.
    /// </summary>
    private const float START_RATIO_ROTATION = 0.0f;
    private const float END_RATIO_ROTATION = 154.0f;
    #endregion

    #region Nested Classes

    [System.Serializable]
    protected class GoMeterZone
    {
        public Transform ZoneStartAnchor;
        public Transform ZoneEndAnchor;
        public List<GameObject> NotchesToHide;
    }

    #endregion

    #region Inspector Properties

    [SerializeField]
    protected List<GoMeterZone> m_GoMeterZones;

    [SerializeField]
    protected DialController m_Dial;

    [SerializeField]
    protected AlriLix m_ButtonIconSprite;

    protected int m_MaxAccelStat;
    #endregion

    #region MonoBehaviour Methods

    #endregion

    #region Public Methods

    /// <summary>
    /// maxAccelStat is a zero-based index into m_GoMeterZones, so it must be below the zone count;
    /// the icon label adds one, e.g. stat 2 gives LV3. The notches are hidden even when there is no
    /// dial.
    /// </summary>
    public void Init(int maxAccelStat)
    {
        m_MaxAccelStat = maxAccelStat;

        m_ButtonIconSprite.SwitchSprite(string.Format(ICON_BUTTON_LVL_TEMPLATE, m_MaxAccelStat + 1));

        if (m_Dial != null)
        {
            m_Dial.Init(m_GoMeterZones[0].ZoneStartAnchor.position, START_RATIO_ROTATION, END_RATIO_ROTATION);
            m_Dial.RatioCap = m_Dial.CalculateRatioCap(m_GoMeterZones[m_MaxAccelStat].ZoneEndAnchor);
        }

        for (int i = 0; i < m_GoMeterZones[maxAccelStat].NotchesToHide.Count; i++)
        {
            m_GoMeterZones[maxAccelStat].NotchesToHide[i].SetActive(false);
        }
    }

    /// <summary>
    /// Scales a 0-1 ratio into the dial's capped range and clamps it. Example: with cap 0.6, ratio
    /// 0.5 gives 0.3, ratio 2 gives 1.2 clamped to 0.6, and negatives become 0.
    /// </summary>
    public void UpdateVelocity(float ratio)
    {
        if (m_Dial != null)
        {
            ratio *= m_Dial.RatioCap;
            ratio = Mathf.Clamp(ratio, 0.0f, m_Dial.RatioCap);
            m_Dial.UpdateNeedleRatio(ratio);
        }
    }

    public void Reset()
    {
        if (m_Dial != null)
        {
            m_Dial.UpdateNeedleRatio(0f);
        }
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }
    #endregion
}
