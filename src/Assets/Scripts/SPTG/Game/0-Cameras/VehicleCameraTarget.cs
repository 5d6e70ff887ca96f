/*
 * Each frame, moves this object to a point a short distance ahead of the assigned vehicle on its
 * track path, so a camera can aim there. It stays put while there is no vehicle or track path.
 */
using UnityEngine;

public class VehicleCameraTarget : MonoBehaviour
{
    protected VehicleBase m_Vehicle;
    [SerializeField]
    protected float m_DistanceDeltaFromVehicle = 0.1f;

    public VehicleBase VehicleBase
    {
        get { return m_Vehicle; }
        set { m_Vehicle = value; }
    }

    protected void OnDestroy()
    {
        m_Vehicle = null;
    }

    protected void Update()
    {
        if (m_Vehicle != null && m_Vehicle.CurrentTrackPath != null)
        {
            var aheadPosition = m_Vehicle.GetAheadPosition(m_DistanceDeltaFromVehicle);
            // An invalid result means no ahead point was found; keeping the last position avoids a
            // jump.
            if (aheadPosition != VehicleBase.INVALID_VECTOR3)
                transform.position = aheadPosition;
        }
    }
}
