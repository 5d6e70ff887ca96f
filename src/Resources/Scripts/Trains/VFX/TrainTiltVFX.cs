/*
 * Leans the train body into curves. Curve events from the train's curvature notifier set the
 * current curve type and direction. Update then rotates the body animation anchor around its local
 * z axis toward a tilt angle. That angle comes from a per-train-size table and is scaled by
 * current velocity. Tilting switches off when no curve is active or when a boost that overrides
 * tilting is running, and each switch also starts or stops grinding sparks on the wheel side
 * picked by the curve direction. StartVFX subscribes to the curve and boost-start events, StopVFX
 * unsubscribes them, and Reset snaps the anchor back to level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script that handles the VFX logic for the train tilting
/// </summary>
public class TrainTiltVFX : TrainVFX
{
    /// <summary>
    /// Default tilting
    /// </summary>
    private static readonly CurveTiltData DEFAULT_CURVE_TILT_DATA = new CurveTiltData(TrainCurvatureNotifier.eCurveType.NONE, 0f, 0f, 0f);

    /// <summary>
    /// Small and medium trains tilt up to 10, 20 or 30 degrees for slight, medium and steep curves,
    /// reaching full tilt as velocity rises from 4 to 6.
    /// </summary>
    private static readonly TrainTiltData SMALL_TRAIN_TILT_DATA = new TrainTiltData(
        new CurveTiltData(TrainCurvatureNotifier.eCurveType.SLIGHT_CURVE, 10f, 4f, 6f),
        new CurveTiltData(TrainCurvatureNotifier.eCurveType.MEDIUM_CURVE, 20f, 4f, 6f),
        new CurveTiltData(TrainCurvatureNotifier.eCurveType.STEEP_CURVE, 30f, 4f, 6f));

    /// <summary>
    /// Large trains tilt only in steep curves, up to 10 degrees; slight and medium curves fall back
    /// to the default with zero tilt.
    /// </summary>
    private static readonly TrainTiltData LONG_TRAIN_TILT_DATA = new TrainTiltData(
        new CurveTiltData(TrainCurvatureNotifier.eCurveType.STEEP_CURVE, 10f, 4f, 6f));

    /// <summary>
    /// Keyed by the train size cast to int; a size not listed here throws on lookup in Update and
    /// SetGrindingSparks.
    /// </summary>
    private static readonly Dictionary<int, TrainTiltData> TRAIN_SIZE_TO_TILT_DATA = new Dictionary<int, TrainTiltData>
    {
        { (int)TrainController.eTrainSize.SMALL, SMALL_TRAIN_TILT_DATA },
        { (int)TrainController.eTrainSize.MEDIUM, SMALL_TRAIN_TILT_DATA },
        { (int)TrainController.eTrainSize.LARGE, LONG_TRAIN_TILT_DATA },
    };

    /// <summary>
    /// Rotation speed, in degrees per second, towards the tilt target
    /// </summary>
    [SerializeField]
    protected float m_TimeToReachTiltTarget = 50f;

    /// <summary>
    /// Largest angle in degrees between the body anchor's up axis and world up at which tilting
    /// still applies; beyond it the target tilt is zero, so the body eases back to level.
    /// </summary>
    [SerializeField]
    protected float m_ValidWorldRotationBounds = 15f;

    [SerializeField]
    protected ParticleSystem m_LeftWheelGrindingSparks;

    [SerializeField]
    protected ParticleSystem m_RightWheelGrindingSparks;

    private TrainCurvatureNotifier.eCurveType m_CurrentCurve;

    private bool m_TiltingEnabled;
    /// <summary>
    /// Setting this always also starts or stops the grinding sparks, so m_CurrentCurve and
    /// m_CurveSign must be updated before it.
    /// </summary>
    private bool TiltingEnabled
    {
        get
        {
            return m_TiltingEnabled;
        }
        set
        {
            m_TiltingEnabled = value;

            SetGrindingSparks(m_TiltingEnabled);
        }
    }

    /// <summary>
    /// Sign of the last curve angle, -1 or 1 (Mathf.Sign gives 1 for zero); it sets the tilt
    /// direction and selects the right-wheel sparks when -1.
    /// </summary>
    private float m_CurveSign;

    public override TrainVFXController.eTrainVFX Type { get { return TrainVFXController.eTrainVFX.TILT; } }

    protected override void Update()
    {
        base.Update();

        float tiltAngle = 0f;

        if (m_TrainVisual == null || m_IsPaused)
        {
            return;
        }

        // The anchor that gets rotated; its world up vector also decides whether tilting is
        // allowed this frame.
        Transform effectAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];

        float upDegreesFromStright = Vector3.Angle(effectAnchor.up, Vector3.up);

        bool canTilt = upDegreesFromStright <= m_ValidWorldRotationBounds;

        if (TiltingEnabled && canTilt)
        {
            CurveTiltData curveTiltData = TRAIN_SIZE_TO_TILT_DATA[(int)m_TrainVisual.TrainSize].GetCurveTiltData(m_CurrentCurve);
			// Example: a small train in a medium curve at velocity 5 gives (5 - 4) / (6 - 4) =
			// 0.5, so the tilt is 0.5 * 20 = 10 degrees times the curve sign; at or below 4 it is
			// 0, at 6 or more the full 20.
			float velocityRatio = Mathf.Clamp01((m_TrainController.CurrentVelocity - curveTiltData.m_MinVelocityForTilt) / (curveTiltData.m_MaxVelocityForTilt - curveTiltData.m_MinVelocityForTilt));

            tiltAngle = velocityRatio * curveTiltData.m_MaxTiltDegree * m_CurveSign;
        }

        // Negative angles are mapped into 0..360, so -10 becomes 350; Mathf.Sign(0) is 1, so zero
        // stays 0. A NaN ratio stays NaN here and is filtered next.
        tiltAngle = Mathf.Sign(tiltAngle) == -1 ? 360f - Mathf.Abs(tiltAngle) : tiltAngle;

        if (!float.IsNaN(tiltAngle))
        {
            // The x and y angles come from this component's own transform and only z is the tilt,
            // so only roll is driven.
            Quaternion targetRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, tiltAngle);

            // Used as a rate: at 50 and 60 fps the anchor turns at most about 0.83 degrees per
            // frame, so reaching 20 degrees takes 0.4 seconds.
            float maxDeltaDegrees = m_TimeToReachTiltTarget * Time.deltaTime;
            effectAnchor.localRotation = Quaternion.RotateTowards(effectAnchor.localRotation, targetRotation, maxDeltaDegrees);
        }
    }

    public override void StartVFX(float duration)
    {
        base.StartVFX(duration);

        if (m_TrainController != null)
        {
            // Removing before adding keeps a repeated StartVFX from registering a handler twice.
            m_TrainController.TrainCurvatureNotifier.m_OnCurveStatusChanged -= OnCurveStatusChanged;
            m_TrainController.TrainCurvatureNotifier.m_OnCurveStatusChanged += OnCurveStatusChanged;

            m_TrainVisual.TrainVFXController.m_OnBoostVfxStarted -= OnBoostStarted;
            m_TrainVisual.TrainVFXController.m_OnBoostVfxStarted += OnBoostStarted;
        }
    }

    public override void Reset()
    {
        base.Reset();

        // The property setter stops both spark systems; the anchor rotation is then zeroed at once
        // rather than eased.
        TiltingEnabled = false;
        m_CurrentCurve = TrainCurvatureNotifier.eCurveType.NONE;
        m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR].localEulerAngles = Vector3.zero;
    }

    public override void StopVFX()
    {
        base.StopVFX();

        if (m_TrainController != null)
        {
            m_TrainController.TrainCurvatureNotifier.m_OnCurveStatusChanged -= OnCurveStatusChanged;

            m_TrainVisual.TrainVFXController.m_OnBoostVfxStarted -= OnBoostStarted;
        }

        // The anchor rotation is not reset here, unlike in Reset.
        TiltingEnabled = false;
        m_CurrentCurve = TrainCurvatureNotifier.eCurveType.NONE;
    }

    public override void CleanUp()
    {
        base.CleanUp();

        if (m_LeftWheelGrindingSparks != null)
        {
            // StopEmittingAndClear also removes particles already alive, unlike SetGrindingSparks,
            // which only stops emission.
            m_LeftWheelGrindingSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        if (m_RightWheelGrindingSparks != null)
        {
            m_RightWheelGrindingSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    /// <summary>
    /// Stores the new curve and direction before setting TiltingEnabled, because its setter reads
    /// them to choose the sparks. Tilting turns on for any curve other than NONE unless the current
    /// boost is active and overrides tilting.
    /// </summary>
    protected void OnCurveStatusChanged(TrainCurvatureNotifier.CurveData curveData)
    {
        m_CurrentCurve = curveData.m_CurveType;
		
        m_CurveSign = Mathf.Sign(curveData.m_Angle);

        TiltingEnabled = m_CurrentCurve != TrainCurvatureNotifier.eCurveType.NONE &&
            (m_TrainVisual.TrainVFXController.CurrentBoostVFX == null ||
            !m_TrainVisual.TrainVFXController.CurrentBoostVFX.IsActive ||
            !m_TrainVisual.TrainVFXController.CurrentBoostVFX.OverrideTiltInCurves);
    }

    /// <summary>
    /// Turns tilting off when a tilt-overriding boost starts mid-curve; it stays off until the next
    /// curve status change.
    /// </summary>
    protected void OnBoostStarted(TrainBoostVFX boostVFX)
    {
        if (TiltingEnabled && boostVFX.OverrideTiltInCurves)
        {
            TiltingEnabled = false;
        }
    }

    /// <summary>
    /// Sparks start only if velocity already exceeds the curve's minimum tilt velocity at the
    /// moment tilting is switched on; velocity is not checked again later. Switching off stops
    /// emission on both wheels and leaves existing particles to finish.
    /// </summary>
    private void SetGrindingSparks(bool playParticles)
    {
        CurveTiltData curveTiltData = TRAIN_SIZE_TO_TILT_DATA[(int)m_TrainVisual.TrainSize].GetCurveTiltData(m_CurrentCurve);

        if (playParticles && m_TrainController.CurrentVelocity > curveTiltData.m_MinVelocityForTilt)
        {
            ParticleSystem sparksToUse = m_CurveSign == -1 ? m_RightWheelGrindingSparks : m_LeftWheelGrindingSparks;

            if (sparksToUse != null)
            {
                sparksToUse.Play();
            }
        }
        else
        {
            if (m_LeftWheelGrindingSparks)
            {
                m_LeftWheelGrindingSparks.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }

            if (m_RightWheelGrindingSparks)
            {
                m_RightWheelGrindingSparks.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }
    /// <summary>
    /// Per-size lookup from curve type to tilt settings.
    /// </summary>
    protected class TrainTiltData
    {
        private Dictionary<TrainCurvatureNotifier.eCurveType, CurveTiltData> m_CurveDatas;

        /// <summary>
        /// Dictionary.Add throws if two entries share a curve type.
        /// </summary>
        public TrainTiltData(params CurveTiltData[] list)
        {
            m_CurveDatas = new Dictionary<TrainCurvatureNotifier.eCurveType, CurveTiltData>();

            for (int iCurveTiltData = 0; iCurveTiltData < list.Length; iCurveTiltData++)
            {
                CurveTiltData curveTiltData = list[iCurveTiltData];
                m_CurveDatas.Add(curveTiltData.m_CurveType, curveTiltData);
            }
        }

        public CurveTiltData GetCurveTiltData(TrainCurvatureNotifier.eCurveType curveType)
        {
            // Curve types without an entry, including NONE in the tables above, get the default
            // zero tilt.
            return m_CurveDatas != null && m_CurveDatas.ContainsKey(curveType) ? m_CurveDatas[curveType] : DEFAULT_CURVE_TILT_DATA;
        }
    }

    /// <summary>
    /// Maximum tilt in degrees and the velocity range over which the tilt grows linearly from zero
    /// to that maximum.
    /// </summary>
    protected class CurveTiltData
    {
        public TrainCurvatureNotifier.eCurveType m_CurveType;

        public float m_MaxTiltDegree;
        public float m_MinVelocityForTilt;
        public float m_MaxVelocityForTilt;

        public CurveTiltData(TrainCurvatureNotifier.eCurveType curveType, float maxTilt, float minVelocity, float maxVelocity)
        {
            m_CurveType = curveType;
            m_MaxTiltDegree = maxTilt;
            m_MinVelocityForTilt = minVelocity;
            m_MaxVelocityForTilt = maxVelocity;
        }
    }
}
