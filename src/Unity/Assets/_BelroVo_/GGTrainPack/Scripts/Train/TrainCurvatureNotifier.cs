/*
 * Polls the track shape around a train at a fixed interval and raises an event when the curve
 * category changes. Init binds the train controller and hooks the timer. It starts polling only if
 * the device tier enables track curve detection. LateUpdate ticks the timer, and each completed
 * tick samples track points behind and ahead, classifies the bend and restarts the timer. A single
 * CurveData instance holds the latest type and signed angle and is handed to listeners by
 * reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------------------------
///  TrainCurvatureNotifier is responsible for sending update messages about the curvature detected by the train attached
///  events.
//----------------------------------------------------------------------------------------------
public class TrainCurvatureNotifier : MonoBehaviour
{
    //------------------------------------------------------------------
    #region Data Classes

    public class CurveData
    {
        /// <summary>
        /// Last reported category; the event fires only when a new sample classifies differently
        /// from this value.
        /// </summary>
        public eCurveType m_CurveType = eCurveType.NONE;
        public float      m_Angle     = 0.0f;

        public void Reset()
        {
            m_CurveType = eCurveType.NONE;
            m_Angle     = 0.0f;
        }
    }
    #endregion

    private TrainController m_TrainController;
    /// <summary>
    /// Set in Init from the device tier; Start resumes polling only when it is true.
    /// </summary>
    private bool            m_IsEnabled;

    //------------------------------------------------------------------
    #region Public Static

    public enum eCurveType
    {
        NONE,
        SLIGHT_CURVE,
        MEDIUM_CURVE,
        STEEP_CURVE
    }
    #endregion

    //------------------------------------------------------------------
    #region Public Members

    public Action<CurveData> m_OnCurveStatusChanged;

    #endregion

    //------------------------------------------------------------------
    #region Private Static

    private static readonly List<KeyValuePair<float, eCurveType>> DOT_THRESHHOLD_TO_CURVE_MAP =
        new List<KeyValuePair<float, eCurveType>>
        {
            new KeyValuePair<float, eCurveType>(0.90f, eCurveType.SLIGHT_CURVE),
            new KeyValuePair<float, eCurveType>(0.75f, eCurveType.MEDIUM_CURVE),
            new KeyValuePair<float, eCurveType>(0.50f, eCurveType.STEEP_CURVE)
        };
    #endregion

    //------------------------------------------------------------------
    #region Serialized Private Members

    [SerializeField] protected float m_DistanceForCurveCheck  = 125.0f;
    /// <summary>
    /// Interval handed to the timer before each check; every completed check restarts the timer
    /// with it, so this is the polling period.
    /// </summary>
    [SerializeField] protected float m_TimerUpdateFrequency = 0.2f;
    #endregion

    //------------------------------------------------------------------
    #region Private Members

    private Timer     m_UpdateTimer     = new Timer(0.0f, false);
    /// <summary>
    /// The same object is passed to every notification, so a listener that keeps it sees its angle
    /// change on later checks even without a new event.
    /// </summary>
    private CurveData m_CurrentCurveData = new CurveData();

    #endregion

    protected void LateUpdate()
    {
        m_UpdateTimer.Update();
    }

    public void Init(TrainController trainController)
    {
        m_TrainController                          = trainController;
        m_UpdateTimer.IsHandlingPauseManager       = true;
        // Subscribed with +=, so each Init needs one CleanUp to remove it again.
        m_UpdateTimer.m_OnDone                     += OnTimerDone;
        TierService.eDeviceTier trackDetectionTier =
            ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.TRACK_CURVE_DETECTION);
        // Any tier above NONE enables polling; at NONE the timer is never started and Start does
        // nothing.
        m_IsEnabled = trackDetectionTier > TierService.eDeviceTier.NONE;

        if (m_IsEnabled)
        {
            m_UpdateTimer.Start(m_TimerUpdateFrequency);
        }
    }

    public void CleanUp()
    {
        m_TrainController       = null;
        m_OnCurveStatusChanged = null;
        Stop();
        m_UpdateTimer.m_OnDone -= OnTimerDone;
    }

    /// <summary>
    /// Unity also calls a public Start once before the component's first frame; it only starts the
    /// timer if Init has already enabled the feature.
    /// </summary>
    public void Start()
    {
        if (m_IsEnabled)
        {
            m_UpdateTimer.Start(m_TimerUpdateFrequency);
        }
    }

    public void Reset()
    {
        // Clearing the type to NONE makes the next non-NONE sample notify listeners again.
        m_CurrentCurveData.Reset();
    }

    public void Stop()
    {
        m_UpdateTimer.Stop();
    }

    protected void OnTimerDone()
    {
        Vector3 trackBehindPosition                      = (m_TrainController.Vehicle as GGTVehicleBase)
                                                           .GetBehindPosition(m_DistanceForCurveCheck);
        Vector3 trackAheadPosition = m_TrainController.Vehicle.GetAheadPosition(m_DistanceForCurveCheck);

        // If either lookup returns the invalid marker, the sample is skipped but the timer is
        // still restarted below.
        if (trackBehindPosition != VehicleBase.INVALID_VECTOR3 && trackAheadPosition != VehicleBase.INVALID_VECTOR3)
        {
            Vector3 trackBehindToCurrentPositionDirection = (m_TrainController.transform.position - trackBehindPosition).normalized;
            Vector3 currentPositionToTrackAheadDirection  = (trackAheadPosition - m_TrainController.transform.position).normalized;
            // The dot of the two unit directions is the cosine of the turn: 1 on a straight, 0 at
            // a right angle.
            float   dot                                   = Vector3.Dot(trackBehindToCurrentPositionDirection, currentPositionToTrackAheadDirection);
            float   curveAngle                            = Vector3.Angle(trackBehindToCurrentPositionDirection, currentPositionToTrackAheadDirection);
            // Vector3.Angle is unsigned, from 0 to 180 degrees. The y of the cross product tells
            // which side the track turns around the vertical axis, so the stored angle is negative
            // for one side and positive for the other.
            curveAngle = Vector3.Cross(trackBehindToCurrentPositionDirection, currentPositionToTrackAheadDirection).y < 0.0f ? -curveAngle : curveAngle;
            // The angle is refreshed on every valid sample, even when no event fires.
            m_CurrentCurveData.m_Angle            = curveAngle;

            eCurveType currentCurveType = GetCurrentCurveType(dot);

            if (currentCurveType != m_CurrentCurveData.m_CurveType)
            {
                m_CurrentCurveData.m_CurveType = currentCurveType;

                if (m_OnCurveStatusChanged != null)
                {
                    m_OnCurveStatusChanged(m_CurrentCurveData);
                }
            }
        }

        m_UpdateTimer.Start(m_TimerUpdateFrequency);
    }

    private eCurveType GetCurrentCurveType(float dot)
    {
        eCurveType curveType = eCurveType.NONE;

        // Relies on the thresholds being in descending order: each threshold the dot falls below
        // upgrades the type, and the first one it meets ends the scan. Example: dot 0.8 is below
        // 0.90, giving SLIGHT_CURVE, then meets 0.75 and stops; dot 0.95 stays NONE; dot 0.3 falls
        // below all three and yields STEEP_CURVE.
        for (int i = 0; i < DOT_THRESHHOLD_TO_CURVE_MAP.Count; i++)
        {
            KeyValuePair<float, eCurveType> DOT_THRESHOLD_TO_CURVE = DOT_THRESHHOLD_TO_CURVE_MAP[i];

            if (dot >= DOT_THRESHOLD_TO_CURVE.Key)
            {
                break;
            }

            curveType = DOT_THRESHOLD_TO_CURVE.Value;
        }

        return curveType;
    }
}
