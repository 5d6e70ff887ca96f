/*
 * Restarts a set of particle systems when the event triggers and stops them when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected List<ParticleSystem> m_ParticleSystems = new List<ParticleSystem>();

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		for (int i = 0; i < m_ParticleSystems.Count; i++)
		{
			// Stopping and clearing before Play makes each trigger start from an empty system
			// instead of adding to particles that are still alive.
			m_ParticleSystems[i].Stop();
			m_ParticleSystems[i].Clear();
			m_ParticleSystems[i].Play();
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		for (int i = 0; i < m_ParticleSystems.Count; i++)
		{
			// Nothing is cleared here, unlike in Trigger.
			m_ParticleSystems[i].Stop();
		}
	}
}
