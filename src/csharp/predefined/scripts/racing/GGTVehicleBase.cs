/*
 * Adds train-specific lookups and path handling on top of VehicleBase. It finds and caches its
 * TrainController and RaceLane lazily, works out its travel direction on the current track path,
 * and samples points behind itself. Track events come from the race lane and are fired through the
 * train controller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for any GGT vehicle movers
/// </summary>
public class GGTVehicleBase : VehicleBase
{
    protected TrainController m_TrainController;
    protected RaceLane m_RaceLane;

    /// <summary>
    /// A null result is not cached, so the lookup repeats on each read until the race controller
    /// returns one. The setter overrides the lookup.
    /// </summary>
    public virtual TrainController TrainController
    {
        get
        {
            if (m_TrainController != null)
            {
                return m_TrainController;
            }

            m_TrainController = GameSceneServices.Instance.RaceController.GetTrainController(this);

            if (m_TrainController != null)
            {
                return m_TrainController;
            }

            return null;
        }

        set { m_TrainController = value; }
    }

    public virtual RaceLane RaceLane
    {
        get
        {
            if (m_RaceLane != null)
            {
                return m_RaceLane;
            }

            if (TrainController != null)
            {
                m_RaceLane = TrainController.RaceLane;
                if (m_RaceLane != null)
                {
                    return m_RaceLane;
                }
            }

            return null;
        }

        set { m_RaceLane = value; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_TrainController = null;
        m_RaceLane = null;
    }

    /// <summary>
    /// Detaches first so the old path, previous path and distance do not carry over. It then places
    /// the vehicle on the anchor before the position-only overload runs.
    /// </summary>
    public virtual void InitPosition(TrackPath trackPath, Transform anchor)
    {
        DetachFromTrackPath();

        transform.position = anchor.position;
        transform.eulerAngles = anchor.eulerAngles;

        InitPosition(trackPath, anchor.position);
    }

    public virtual void DetachFromTrackPath()
    {
        m_CurrentTrackPath = null;
        m_PreviousMoveByTrackPath = null;
        m_CurrentDistance = 0;
    }

    /// <summary>
    /// Requires a current track path. If a point 1.5 units ahead has a higher nearest-point ratio,
    /// the vehicle is moving toward the end; if lower, toward the start.
    /// </summary>
    public override void UpdatePathDirectionNormal()
    {
        float ratio = m_CurrentTrackPath.GetNearestPoint(transform.position, 0.001f, Space.World);
        Vector3 ahead = transform.position + transform.forward * 1.5f;
        float aheadRatio = m_CurrentTrackPath.GetNearestPoint(ahead, 0.001f, Space.World);

        if (aheadRatio > ratio)
        {
            m_IsTowardEnd = true;
        }
        else if (aheadRatio < ratio)
        {
            m_IsTowardEnd = false;
        }
        else if (ratio < 0.05f)
        {
            // Equal ratios fall back to anchor facing. Near the start, facing along the start
            // anchor (dot above 0.3) means moving toward the start.
            float dot = Vector3.Dot(transform.forward, m_CurrentTrackPath.m_StartAnchor.transform.forward);
            if (dot > 0.3f)
            {
                m_IsTowardEnd = false;
            }
            else
            {
                m_IsTowardEnd = true;
            }
        }
        else if (ratio > 0.95f)
        {
            // Near the end the rule is mirrored. Between 0.05 and 0.95, equal ratios leave the
            // flag unchanged.
            float dot = Vector3.Dot(transform.forward, m_CurrentTrackPath.m_EndAnchor.transform.forward);
            if (dot > 0.3f)
            {
                m_IsTowardEnd = true;
            }
            else
            {
                m_IsTowardEnd = false;
            }
        }
    }

    /// <summary>
    /// Works on local copies, so the vehicle's own state stays the same. Example: distance 3 at
    /// current distance 10 on a 20-unit path gives 7 / 20 = 0.35.
    /// </summary>
    public virtual Vector3 GetBehindPosition(float distance)
    {
        TrackPath trackPath = m_CurrentTrackPath;
        float currentDistance = m_CurrentDistance;
        bool isTowardEnd = m_IsTowardEnd;

        if (trackPath != null)
        {
            float behindDistance = currentDistance - distance;
            float behindLocRatio = Mathf.Clamp01(behindDistance / trackPath.Length);

            // At 0 or below, it switches to the path from GetNextTrackPath and measures back from
            // that path's far end. Current distance 2 and distance 5 on a 30-unit path give 27,
            // which is ratio 0.9.
            if (behindLocRatio <= 0)
            {
                trackPath = GetNextTrackPath();

                if (trackPath != null)
                {
                    isTowardEnd = UpdatePathDirection(trackPath);
                    currentDistance = trackPath.Length - (distance - currentDistance);

                    behindLocRatio = Mathf.Clamp01(currentDistance / trackPath.Length);
                }
            }

            if (trackPath != null)
            {
                if (isTowardEnd)
                {
                    return trackPath.GetPointOnPath(behindLocRatio, Space.World);
                }
                else
                {
                    // The ratio counts from the start only when moving toward the end, so it is
                    // mirrored otherwise.
                    return trackPath.GetPointOnPath(1f - behindLocRatio, Space.World);
                }
            }
        }

        return INVALID_VECTOR3;
    }

    protected override void SnapVehicleToPosition(Vector3 positionToSnap, TrackPath path, float incrementRatio = 0.1f)
    {
        // A caller passing INCREMENT_RATIO gets the finer 0.001 step instead, and any other value
        // passes through.
        if (incrementRatio == INCREMENT_RATIO)
        {
            incrementRatio = 0.001f;
        }
        base.SnapVehicleToPosition(positionToSnap, path, incrementRatio);
    }

    protected override List<TrackAttachedEvent> GetAllTrackAttachedEventBetweenRatios(TrackPath startTrackPath, float ratioOnStartTrackPath, bool isMovingPositivelyOnStartPath, TrackPath endTrackPath, float ratioOnEndTrackPath, bool isMovingPositivelyOnEndPath)
    {
        // With no race lane this returns null rather than an empty list.
        if (RaceLane != null)
        {
            return TrackAttachedEventController.Instance.GetAllTrackAttachedEventBetweenRatios(RaceLane.AllTrackEvents, startTrackPath, ratioOnStartTrackPath, isMovingPositivelyOnStartPath, endTrackPath, ratioOnEndTrackPath, isMovingPositivelyOnEndPath);
        }
        return null;
    }

    protected override void TriggerAllTrackAttachedEvents(List<TrackAttachedEvent> trackAttachedEvents)
    {
        // Looks the train controller up again instead of using the cached property, and a null
        // result throws here.
        GameSceneServices.Instance.RaceController.GetTrainController(this).TriggerTrackAttachedEvents(trackAttachedEvents);
    }
}
