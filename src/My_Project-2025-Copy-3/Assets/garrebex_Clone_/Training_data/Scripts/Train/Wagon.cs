using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wagon pulled by a train: a vehicle of its own on the rails, moved by its train and kept behind it
/// </summary>
public class Wagon : GGTVehicleBase
{
    #region Parameters
    [SerializeField]
    protected Transform m_TrainVisualAnchor;
    #endregion

    #region Members
    protected TrainVisual m_TrainVisual;
    #endregion

    #region Properties
    public Transform TrainVisualAnchor { get { return m_TrainVisualAnchor; } }

    public TrainVisual TrainVisual
    {
        get { return m_TrainVisual; }
        set
        {
            m_TrainVisual = value;
            if (m_TrainVisual != null)
            {
                m_TrainVisual.Init(null);
            }
        }
    }
    #endregion

    #region External Methods
    public void Init()
    {
        if (m_TrainVisual != null)
        {
            m_TrainVisual.TrainAnimationController.WheelController.StartWheelAnimation();
            m_TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(0.0f);
        }
    }

    public void Reset()
    {
        if (m_TrainVisual != null)
        {
            m_TrainVisual.Reset();
        }
    }

    public void CleanUp()
    {
        DetachFromTrackPath();

        m_TrainController = null;
        m_RaceLane = null;
    }

    public void Pause()
    {
        UpdateWheelAnimationSpeed(0.0f);
    }

    public void Resume()
    {
        // The wheels take the train's speed again on its next update
    }

    public void UpdateWheelAnimationSpeed(float wheelSpeedMultiplier)
    {
        if (m_TrainVisual != null)
        {
            m_TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(wheelSpeedMultiplier);
        }
    }

    /// <summary>
    /// Places the wagon on the rails right behind the given visual, its front touching the back of it
    /// </summary>
    public void SnapBehindParent(TrainVisual parentVisual, VehicleBase parentVehicle)
    {
        GGTVehicleBase parent = parentVehicle as GGTVehicleBase;
        if (parent == null || parentVehicle.CurrentTrackPath == null)
        {
            return;
        }

        float parentBackDistance = Vector3.Distance(parentVehicle.transform.position, parentVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BACK].position);
        float frontDistance = 0.0f;
        if (m_TrainVisual != null)
        {
            frontDistance = Vector3.Distance(transform.position, m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT].position);
        }

        Vector3 behindPosition = parent.GetBehindPosition(parentBackDistance + frontDistance);
        if (behindPosition == INVALID_VECTOR3)
        {
            return;
        }

        // The rails under that point: the parent's path or one it connects to
        List<string> trackPathIds = new List<string>(parentVehicle.CurrentTrackPath.m_ConnectingPaths);
        trackPathIds.Add(parentVehicle.CurrentTrackPath.m_Id);

        TrackPath nearestTrackPath = null;
        float minDistance = float.MaxValue;
        foreach (string trackPathId in trackPathIds)
        {
            TrackPath trackPath = TrackController.Instance.GetTrackPath(trackPathId);
            if (trackPath != null && TrackController.IsPointOnPath(trackPath, behindPosition))
            {
                float distance = Vector3.Distance(trackPath.GetPointOnPath(trackPath.GetNearestPoint(behindPosition)), behindPosition);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestTrackPath = trackPath;
                }
            }
        }

        if (nearestTrackPath == null)
        {
            return;
        }

        DetachFromTrackPath();
        transform.position = behindPosition;
        transform.rotation = parentVehicle.transform.rotation;
        InitPosition(nearestTrackPath, behindPosition);
    }
    #endregion
}
