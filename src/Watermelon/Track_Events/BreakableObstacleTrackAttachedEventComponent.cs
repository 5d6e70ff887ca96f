/*
 * Extends the particle event with a mound object. The mound is hidden when a vehicle triggers the
 * event and shown again on End and on Reset, so a reset track shows the obstacle intact.
 */
using UnityEngine;

public class BreakableObstacleTrackAttachedComponent : ParticleTrackAttachedEventComponent
{
    #region Fields
    [SerializeField]
    protected GameObject m_Mound;
    #endregion

    #region Event Overrides 
    public override void Reset()
    {
        base.Reset();
        m_Mound.SetActive(true);
    }

    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);
        m_Mound.SetActive(false);
    }

    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
        m_Mound.SetActive(true);
    }
    #endregion
}
