/*
 * Moves a Cinemachine tracked dolly's path position to follow a vehicle's progress along its track
 * path, between a start event and its paired end event. Init caches the dolly, its path length and
 * the path ratios of both events, then builds the reset timer. Trigger stores the vehicle and
 * turns tracking on. Each Update then maps the vehicle's ratio into the start-to-end span and
 * scales it by the dolly length. The end event turns tracking off and starts the timer, which puts
 * the path position back to 0 once the delay runs out.
 */
using Cinemachine;
using UnityEngine;

/// <summary>
/// Manual Dolly Camera: This script will only works well if the Start and the End Events are on the same TrackPath
/// </summary>
public class ManualDollyCameraTrackAttachedComponent : CameraTrackAttachedEventComponent
{
    [Header("Watch Out! This component will only works well if the Start and the End Events are on the same TrackPath")]

    [SerializeField] protected CinemachineVirtualCamera m_CinemachineVirtualCamera;
    [Tooltip("If this value is 0, the blend between this camera and the next one might look weird. Use 0 only if the blend is a cut, otherwise, make sure this number is higher than the blend duration")]
    [SerializeField] protected float m_DelayToResetCameraPosition = 0.5f;

    /// <summary>
    /// Fetched in Init. It stays null until then, so Update skips the tracking step.
    /// </summary>
    protected CinemachineTrackedDolly m_CinemachineTrackedDolly;
    protected VehicleBase m_VehicleBase;

    /// <summary>
    /// Dolly path length cached in Init. It is multiplied by the 0..1 span ratio to get the path
    /// position.
    /// </summary>
    protected float m_DollyTrackLenght;
    /// <summary>
    /// Path ratios of the start and end events, read once in Init.
    /// </summary>
    protected float m_StartTrackPathRatio;
    protected float m_EndTrackPathRatio;

    /// <summary>
    /// A zero-length placeholder, so Update can tick it before Init builds the real timer.
    /// </summary>
    protected Timer m_ResetCameraDelayTimer = new Timer(0.0f);
    /// <summary>
    /// Tracking runs only between Trigger and the end event.
    /// </summary>
    protected bool m_IsActive;


    #region MonoBehaviour functions
    protected void OnDestroy()
    {
        m_CinemachineTrackedDolly = null;
        m_VehicleBase = null;
        
        if (m_ResetCameraDelayTimer != null)
        {
            m_ResetCameraDelayTimer.Stop();
            m_ResetCameraDelayTimer = null;
        }
    }

    protected void Update()
    {
        if (m_CinemachineTrackedDolly != null &&
            m_VehicleBase != null &&
            m_IsActive)
        {
            // Compute the ratio between start and end events pathRatio, and cinemachine Dolly Track Length
            float vehicleRatioOnTrack = m_VehicleBase.CurrentDistance / m_VehicleBase.CurrentTrackPath.Length;
            // The result is not clamped. A vehicle before the start ratio gives a negative value,
            // and one past the end ratio gives a value above 1.
            float dollyRatio = GetDollyCameraRatio(vehicleRatioOnTrack);

            // Set new Cinemachine SPline position
            m_CinemachineTrackedDolly.m_PathPosition = m_DollyTrackLenght * dollyRatio;
        }
        
        // Ticked every frame, even when tracking is off, so the reset delay keeps counting after
        // the end event.
        m_ResetCameraDelayTimer.Update();
    }
    #endregion

    #region CameraTrackAttachedEventComponent functions
    public override void Init(TrackAttachedEvent trackAttachedEvent)
    {
        base.Init(trackAttachedEvent);
        
        // Get CinemachineTrackedDolly
        m_CinemachineTrackedDolly = m_CinemachineVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>();

        // Get Dolly Track Lenght, and Start/End event ratio 
        m_DollyTrackLenght = m_CinemachineTrackedDolly.m_Path.PathLength;
        // Both ratios must lie on the same track path as the vehicle, since Update compares them
        // with its distance on CurrentTrackPath.
        m_StartTrackPathRatio = m_TrackAttachedEvent.RatioOnPath;
        m_EndTrackPathRatio = m_TrackAttachedEvent.EndTrackAttachedEvent.RatioOnPath;

        // Replaces the placeholder timer. When it finishes it calls ResetCameraPosition, and it
        // respects pausing.
        m_ResetCameraDelayTimer = new Timer(m_DelayToResetCameraPosition);
        m_ResetCameraDelayTimer.IsHandlingPauseManager = true;
        m_ResetCameraDelayTimer.m_OnDone = ResetCameraPosition;
    }

    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        m_VehicleBase = vehicleBase;
        m_IsActive = true;
    }

    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
        m_IsActive = false;
        // The dolly holds its last position until the timer fires and resets it to 0.
        m_ResetCameraDelayTimer.Start();
    }
    #endregion

    #region Manual Dolly Camera Functions
    protected float GetDollyCameraRatio(float vehicleRatioOnTrack)
    {
        float dollyCameraRatio = 0.0f;

        // Worked example: start 0.2, end 0.6 and vehicle 0.4 give (0.4 - 0.2) / 0.4 = 0.5.
        if (m_StartTrackPathRatio < m_EndTrackPathRatio)
        {
            dollyCameraRatio = (vehicleRatioOnTrack - m_StartTrackPathRatio) / (m_EndTrackPathRatio - m_StartTrackPathRatio);
        }
        else
        {
            // Both ratios are mirrored around 1 before the same formula is applied. For example,
            // start 0.7 and end 0.3 become 0.3 and 0.7, so vehicle 0.5 gives (0.5 - 0.3) / 0.4 =
            // 0.5.
            float tempVehicleRatioOnTrack = 1.0f - m_StartTrackPathRatio;
            float tempEndTrackPathRatio = 1.0f - m_EndTrackPathRatio;

            dollyCameraRatio = (vehicleRatioOnTrack - tempVehicleRatioOnTrack) / (tempEndTrackPathRatio - tempVehicleRatioOnTrack);
        }

        return dollyCameraRatio;
    }

    /// <summary>
    /// Reset the path position to 0
    /// </summary>
    protected void ResetCameraPosition()
    {
        if(m_CinemachineTrackedDolly != null)
        {
            m_CinemachineTrackedDolly.m_PathPosition = 0.0f;
        }
    }
    #endregion
}
