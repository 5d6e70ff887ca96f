/*
 * Breaks a glass pane when a vehicle triggers the event. The intact pane is hidden, the broken
 * pane and its loose pieces are shown, and a timer starts. While the timer runs, Update ticks it
 * and its update callback moves, spins, slows, drops and finally shrinks every piece, and its done
 * callback hides them. Per-piece push forces are computed once in Init, one set for an impact at
 * the left anchor and one for the right, and the lane side of the triggering train picks the set.
 * The chosen set is changed in place during the explosion, so Reset copies the original forces
 * back along with each piece's starting transform.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using DG.Tweening.Core.Easing;

public class GlassExplosionTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Constants
    protected const float EXPLOSION_DURATION = 1f;
    protected static EaseFunction Z_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(Z_EASE_TYPE);
    protected static Ease Z_EASE_TYPE = Ease.OutQuad;
    protected static EaseFunction XY_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(XY_EASE_TYPE);
    protected static Ease XY_EASE_TYPE = Ease.OutQuad;
    protected static EaseFunction FORCE_REDUCTION_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(FORCE_REDUCTION_EASE_TYPE);
    protected static Ease FORCE_REDUCTION_EASE_TYPE = Ease.OutQuad;
    protected const float GRAVITY = -9.8f;
    protected const float GRAVITY_MULTIPLIER = 6.5f;
    protected const float MAX_Z_FORCE = 250f;
    protected const float MIN_Z_FORCE = 10f;
    protected const float DISTANCE_FOR_MIN_Z_FORCE = 40f;
    protected const float MAX_RADIUS_FORCE = 100f;
    protected const float FORCE_REDUCTION = 10f;
    protected const float MAX_ROTATION_FORCE = 200f;
    protected const float MIN_ROTATION_FORCE = 50f;
    protected const float TIMER_RATIO_TO_START_SCALING_DOWN = 0.75f;
    #endregion

    #region Fields
    /// <summary>
    /// Parallel to m_GlassPieceRotationAnchors: every loop reads both lists with the same index,
    /// moving and scaling the container while rotating the anchor.
    /// </summary>
    [SerializeField]
    protected List<Transform> m_GlassPieceContainers = new List<Transform>();
    [SerializeField]
    protected List<Transform> m_GlassPieceRotationAnchors = new List<Transform>();
    [SerializeField]
    protected float m_ExplosionDuration = EXPLOSION_DURATION;
    [SerializeField]
    protected float m_MaxZForce = MAX_Z_FORCE;
    [SerializeField]
    protected float m_MinZForce = MIN_Z_FORCE;
    /// <summary>
    /// Shared by the Z and the X/Y force calculations as the distance at which a piece's distance
    /// factor stops changing.
    /// </summary>
    [SerializeField]
    protected float m_DistanceForMinZForce = DISTANCE_FOR_MIN_Z_FORCE;
    [SerializeField]
    protected float m_MaxRadiusForce = MAX_RADIUS_FORCE;
    [SerializeField]
    protected GameObject m_CompleteGlassObject;
    [SerializeField]
    protected GameObject m_CompleteBrokenGlassObject;
    [SerializeField]
    protected ParticleSystem m_SmallGlassParticles;
    [SerializeField]
    protected Transform m_ReversedSmallGlassParticlesAnchor;
    [SerializeField]
    protected Transform m_LeftImpactAnchor;
    [SerializeField]
    protected Transform m_RightImpactAnchor;
    [SerializeField]
    protected bool m_ShowDebugButtons = false;
    #endregion

    #region Non Serializable
    /// <summary>
    /// m_IsInit lets Init run its setup only once. m_IsDirty is set by Trigger and cleared by
    /// Reset.
    /// </summary>
    protected bool m_IsInit;
    protected bool m_IsDirty;
    protected List<Vector3> m_InitialGlassPieceLocalPosition;
    protected List<Vector3> m_InitialGlassPieceLocalEulerAngle;
    protected List<Vector3> m_InitialGlassPieceLocalScale;
    /// <summary>
    /// Refers to one of the two working lists rather than a copy, so the per-frame decay edits that
    /// list directly.
    /// </summary>
    protected List<Vector3> m_CurrentGlassPieceForces;
    protected List<Vector3> m_GlassPieceLeftForces;
    protected List<Vector3> m_GlassPieceRightForces;
    protected List<Vector3> m_WorkingGlassPieceLeftForces;
    protected List<Vector3> m_WorkingGlassPieceRightForces;
    protected List<Vector3> m_GlassPieceRotationForces;
    protected Vector3 m_ImpactPosition;
    /// <summary>
    /// Replaced in Init by a timer that uses the serialized m_ExplosionDuration and has the
    /// callbacks attached.
    /// </summary>
    protected Timer m_ExplosionTimer = new Timer(EXPLOSION_DURATION, false);
    protected bool m_IsExploding;
    #endregion

    #region Monobehaviour
    protected void Update()
    {
        // The timer is ticked only while exploding, and Reset clears the flag and stops it.
        if (m_IsExploding)
        {
            if (m_ExplosionTimer != null)
            {
                m_ExplosionTimer.Update();
            }
        }
    }
    #endregion

    #region Event Overrides 
    public override void Init(TrackAttachedEvent trackAttachedEvent)
    {
        base.Init(trackAttachedEvent);

        // The setup runs once. A second pass would record moved transforms as starting ones and
        // would append a second set of rotation forces.
        if (!m_IsInit)
        {
            m_CompleteBrokenGlassObject.SetActive(false);

            int pieceCount = m_GlassPieceContainers.Count;
            m_InitialGlassPieceLocalPosition = new List<Vector3>(pieceCount);
            m_InitialGlassPieceLocalEulerAngle = new List<Vector3>(pieceCount);
            m_InitialGlassPieceLocalScale = new List<Vector3>(pieceCount);
            m_GlassPieceRotationForces = new List<Vector3>(pieceCount);
            for (int i = 0; i < pieceCount; i++)
            {
                m_GlassPieceContainers[i].gameObject.SetActive(false);
                // Starting transforms are captured here so Reset can restore each piece after an
                // explosion.
                m_InitialGlassPieceLocalPosition.Add(m_GlassPieceContainers[i].transform.localPosition);
                m_InitialGlassPieceLocalEulerAngle.Add(m_GlassPieceRotationAnchors[i].transform.localEulerAngles);
                m_InitialGlassPieceLocalScale.Add(m_GlassPieceContainers[i].transform.localScale);
            }

            m_ExplosionTimer = new Timer(m_ExplosionDuration, false);
            m_ExplosionTimer.IsHandlingPauseManager = true;

            // The timer calls OnExplosionUpdate while it runs and OnExplosionDone when it
            // finishes.
            m_ExplosionTimer.m_OnUpdate = OnExplosionUpdate;
            m_ExplosionTimer.m_OnDone = OnExplosionDone;

            // Left Impact
            m_GlassPieceLeftForces = CalculatePushForces(m_LeftImpactAnchor.localPosition, pieceCount);

            // Save a working copy of the forces so it can be modified
            m_WorkingGlassPieceLeftForces = new List<Vector3>(m_GlassPieceLeftForces);

            // Right Impact
            m_GlassPieceRightForces = CalculatePushForces(m_RightImpactAnchor.localPosition, pieceCount);

            // Save a working copy of the forces so it can be modified
            m_WorkingGlassPieceRightForces = new List<Vector3>(m_GlassPieceRightForces);

            CalculateRotationForces();

            // Move the small glass particles to their reversed position
            if (m_SmallGlassParticles != null)
            {
                if(m_ReversedSmallGlassParticlesAnchor != null)
                {
                    // In reversed mode the particles move to the mirrored anchor, matching the
                    // flipped Z push in CalculatePushForces.
                    if(ApplicationServices.Instance.GameStatusService.IsReversed)
                    {
                        m_SmallGlassParticles.transform.position = m_ReversedSmallGlassParticlesAnchor.position;
                        m_SmallGlassParticles.transform.eulerAngles = m_ReversedSmallGlassParticlesAnchor.eulerAngles;
                    }
                }
            }

            m_IsInit = true;
        }
    }
    public override void Reset()
    {
        base.Reset();

        // There is nothing to restore unless Trigger has run since the last Reset.
        if (m_IsDirty)
        {
            m_IsDirty = false;

            m_IsExploding = false;
            m_ExplosionTimer.Stop();

            m_CompleteGlassObject.SetActive(true);
            m_CompleteBrokenGlassObject.SetActive(false);

            for (int i = 0; i < m_GlassPieceContainers.Count; i++)
            {
                m_GlassPieceContainers[i].gameObject.SetActive(false);
                m_GlassPieceContainers[i].transform.localPosition = m_InitialGlassPieceLocalPosition[i];
                m_GlassPieceRotationAnchors[i].transform.localEulerAngles = m_InitialGlassPieceLocalEulerAngle[i];
                m_GlassPieceContainers[i].transform.localScale = m_InitialGlassPieceLocalScale[i];
                // The working forces are restored from the untouched originals because
                // OnExplosionUpdate decays them in place.
                m_WorkingGlassPieceLeftForces[i] = m_GlassPieceLeftForces[i];
                m_WorkingGlassPieceRightForces[i] = m_GlassPieceRightForces[i];
            }

            // Clear removes particles that were already emitted, not only future emission.
            if (m_SmallGlassParticles != null) { m_SmallGlassParticles.Stop(); m_SmallGlassParticles.Clear(); }
        }
    }
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        // Only the first trigger after a Reset breaks the glass, and later triggers do nothing
        // here.
        if (m_IsDirty)
        {
            return;
        }

        m_IsDirty = true;

        m_IsExploding = true;

        m_CompleteGlassObject.gameObject.SetActive(false);
        m_CompleteBrokenGlassObject.SetActive(true);

        if (m_SmallGlassParticles != null) { m_SmallGlassParticles.Play(); }

        // The train's lane picks the force set, and any side other than LEFT uses the right-impact
        // set.
        if (GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).RaceLane.TrackSide == RaceLane.eTrackSide.LEFT)
        {
            // Use the left push forces
            m_CurrentGlassPieceForces = m_WorkingGlassPieceLeftForces;
        }
        else
        {
            // Use the right push forces
            m_CurrentGlassPieceForces = m_WorkingGlassPieceRightForces;
        }

        for (int i = 0; i < m_GlassPieceContainers.Count; i++)
        {
            m_GlassPieceContainers[i].gameObject.SetActive(true);
        }

        // From here Update ticks the timer every frame until it finishes after
        // m_ExplosionDuration.
        m_ExplosionTimer.Start();
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Integrates each piece once per frame using the current force as a velocity, then weakens
    /// that force. The reduction strength is FORCE_REDUCTION scaled by the OutQuad-eased timer
    /// ratio, so it climbs quickly from 0 and levels off near 10.
    /// </summary>
    protected void OnExplosionUpdate()
    {
        // Update glass piece positions
        for (int i = 0; i < m_GlassPieceContainers.Count; i++)
        {
            // Increment Position
            m_GlassPieceContainers[i].localPosition += m_CurrentGlassPieceForces[i] * Time.deltaTime;

            // Increment Rotation
            m_GlassPieceRotationAnchors[i].Rotate(m_GlassPieceRotationForces[i] * Time.deltaTime);

            // Decrement forces
            float forceReduction = FORCE_REDUCTION * EaseManager.Evaluate(FORCE_REDUCTION_EASE_TYPE, FORCE_REDUCTION_EASE_FUNCTION, m_ExplosionTimer.Ratio, 1f, 0f, 0f);

            // X and Z each move toward zero by the reduction times the frame time. The clamps stop
            // a value at zero instead of letting it change sign, so an x of 0.05 reduced by 0.1
            // becomes 0, not -0.05.
            float xForce = m_CurrentGlassPieceForces[i].x;
            if (xForce > 0f)
            {
                xForce -= forceReduction * Time.deltaTime;
                xForce = Mathf.Clamp(xForce, 0f, xForce);
            }
            else
            {
                xForce += forceReduction * Time.deltaTime;
                xForce = Mathf.Clamp(xForce, xForce, 0f);
            }

            float zForce = m_CurrentGlassPieceForces[i].z;
            if (zForce > 0f)
            {
                zForce -= forceReduction * Time.deltaTime;
                zForce = Mathf.Clamp(zForce, 0f, zForce);
            }
            else
            {
                zForce += forceReduction * Time.deltaTime;
                zForce = Mathf.Clamp(zForce, zForce, 0f);
            }

            // Y is not decayed. Gravity lowers it by 9.8 * 6.5 = 63.7 units per second every
            // second, so the pieces arc downward.
            m_CurrentGlassPieceForces[i] = new Vector3(xForce, m_CurrentGlassPieceForces[i].y + GRAVITY * GRAVITY_MULTIPLIER * Time.deltaTime, zForce);

            // Final bit of animation
            if (m_ExplosionTimer.Ratio >= TIMER_RATIO_TO_START_SCALING_DOWN)
            {
                // Over the last quarter of the timer the scale falls linearly from 1 to 0. At
                // ratio 0.875 it is 1 - 0.125 / 0.25 = 0.5.
                float scale = 1f - ((m_ExplosionTimer.Ratio - TIMER_RATIO_TO_START_SCALING_DOWN) / (1f - TIMER_RATIO_TO_START_SCALING_DOWN));
                m_GlassPieceContainers[i].localScale = new Vector3(scale, scale, scale);
            }
        }
    }
    protected void OnExplosionDone()
    {
        // Hide glass pieces
        for (int i = 0; i < m_GlassPieceContainers.Count; i++)
        {
            // By now the pieces have shrunk to zero. Reset restores their scale and position for
            // the next explosion.
            m_GlassPieceContainers[i].gameObject.SetActive(false);
        }
    }
    #endregion

    #region Force Calculations
    /// <summary>
    /// Builds one force per piece for an impact at impactPosition, measuring distances in local X
    /// and Y only. X and Y push away from the impact and grow with distance, while Z is strongest
    /// near the impact.
    /// </summary>
    protected List<Vector3> CalculatePushForces(Vector3 impactPosition, int forcesCount)
    {
        List<Vector3> forces = new List<Vector3>(forcesCount);

        Vector2 impactPosition2D = new Vector2(impactPosition.x, impactPosition.y);

        for (int i = 0; i < m_GlassPieceContainers.Count; i++)
        {
            // Activate the glass before doing the calculations
            m_GlassPieceContainers[i].gameObject.SetActive(true);

            Vector2 glassPosition2D = new Vector2(m_GlassPieceContainers[i].transform.localPosition.x, m_GlassPieceContainers[i].transform.localPosition.y);

            float xForce = CalculateXYForce(glassPosition2D.x, impactPosition2D.x);
            float yForce = CalculateXYForce(glassPosition2D.y, impactPosition2D.y);

            // Z axis
            float distance = Vector2.Distance(glassPosition2D, impactPosition2D);
            distance = Mathf.Clamp(distance, 0f, m_DistanceForMinZForce);

            // Closer pieces get a larger t. With the defaults, a distance of 10 against a limit of
            // 40 gives t = 0.75 and OutQuad 1 - 0.25² = 0.9375, so z = lerp(10, 250, 0.9375) =
            // 235. Anything at 40 or beyond gets the minimum of 10.
            float t = 1f - (distance / m_DistanceForMinZForce);
            float zEasedT = EaseManager.Evaluate(Z_EASE_TYPE, Z_EASE_FUNCTION, t, 1f, 0f, 0f);

            float zForce = Mathf.Lerp(m_MinZForce, m_MaxZForce, zEasedT);

            if(ApplicationServices.Instance.GameStatusService.IsReversed)
            {
                // In reversed mode the depth push points the opposite way.
                zForce *= -1f;
            }

            forces.Add(new Vector3(xForce, yForce, zForce));
        }

        return forces;
    }
    protected float CalculateXYForce(float glassPiece2DLocalAxisPosition, float impact2DLocalAxisPosition)
    {
        // distance is the absolute gap on this axis. directionTo is +1 when the piece lies at or
        // past the impact and -1 otherwise, so each axis pushes away from the impact.
        float distance = ((glassPiece2DLocalAxisPosition >= impact2DLocalAxisPosition) ? Mathf.Abs(glassPiece2DLocalAxisPosition - impact2DLocalAxisPosition) : Mathf.Abs(impact2DLocalAxisPosition - glassPiece2DLocalAxisPosition));
        float directionTo = ((glassPiece2DLocalAxisPosition >= impact2DLocalAxisPosition) ? 1f : -1f);
        distance = Mathf.Clamp(distance, 0f, m_DistanceForMinZForce);

        // Farther pieces get a larger push. A gap of 20 against 40 gives t = 0.5 and OutQuad 0.75,
        // which is 75 with the default maximum of 100, and a piece level with the impact gets 0.
        float t = distance / m_DistanceForMinZForce;
        float easedT = EaseManager.Evaluate(XY_EASE_TYPE, XY_EASE_FUNCTION, t, 1f, 0f, 0f);

        return Mathf.Lerp(0f, directionTo * m_MaxRadiusForce, easedT);
    }
    protected void CalculateRotationForces()
    {
        // Appends one random spin per piece. Init calls this once, and every explosion reuses the
        // same spins.
        for (int i = 0; i < m_GlassPieceContainers.Count; i++)
        {
            // Integer Random.Range(0, 2) returns 0 or 1, which picks the sign. The magnitude is a
            // float between 50 and 200.
            float xDirection = (UnityEngine.Random.Range(0, 2) == 0 ? -1f : 1f);
            float xForce = xDirection * UnityEngine.Random.Range(MIN_ROTATION_FORCE, MAX_ROTATION_FORCE);

            float yDirection = (UnityEngine.Random.Range(0, 2) == 0 ? -1f : 1f);
            float yForce = yDirection * UnityEngine.Random.Range(MIN_ROTATION_FORCE, MAX_ROTATION_FORCE);

            float zDirection = (UnityEngine.Random.Range(0, 2) == 0 ? -1f : 1f);
            float zForce = zDirection * UnityEngine.Random.Range(MIN_ROTATION_FORCE, MAX_ROTATION_FORCE);

            m_GlassPieceRotationForces.Add(new Vector3(xForce, yForce, zForce));
        }
    }
    #endregion
}
