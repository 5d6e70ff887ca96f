/*
 * Wraps a second event component that is loaded from Resources and instantiated only when the
 * device tier for optional VFX is above m_CutVFXBelowTier. Load must run before the child can
 * receive anything. After that, Init, Trigger, the end callback and Reset are each forwarded to
 * the child when it exists. On low tiers the wrapper does nothing beyond its base behaviour.
 */
using UnityEngine;

public class OptionalEventTrackAttachedComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected Transform m_TrackAttachedComponentSpawnAnchor;

	[SerializeField]
	protected string m_TrackAttachedComponentPath;

	[SerializeField]
	protected TierService.eDeviceTier m_CutVFXBelowTier;

	protected TrackAttachedEventComponent m_InstantiatedComponent;

	public override void Init(TrackAttachedEvent trackAttachedEvent)
	{
		base.Init(trackAttachedEvent);
		// Init may run before Load, in which case there is no child yet and only the base is
		// initialised.
		if (m_InstantiatedComponent != null)
		{
			m_InstantiatedComponent.Init(trackAttachedEvent);
		}
	}

	public override void Load()
	{
		base.Load();
		// The comparison is strict, so a tier equal to m_CutVFXBelowTier gets no child.
		if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.OPTIONAL_VFX) > m_CutVFXBelowTier)
		{
			TrackAttachedEventComponent trackAttachedEventComponent = Resources.Load<TrackAttachedEventComponent>(m_TrackAttachedComponentPath);
			if (trackAttachedEventComponent != null)
			{
				if (m_TrackAttachedComponentSpawnAnchor == null)
				{
					// With no anchor set, the child is parented to this object.
					m_InstantiatedComponent = Object.Instantiate(trackAttachedEventComponent, base.transform);
				}
				else
				{
					m_InstantiatedComponent = Object.Instantiate(trackAttachedEventComponent, m_TrackAttachedComponentSpawnAnchor);
				}
			}
		}
		if (m_InstantiatedComponent != null)
		{
			// The child sits at its parent's origin with zero local rotation before its own Load
			// runs.
			m_InstantiatedComponent.transform.localPosition = Vector3.zero;
			m_InstantiatedComponent.transform.localEulerAngles = Vector3.zero;
			m_InstantiatedComponent.Load();
		}
		else
		{
			// This warning is also reached on low tiers, where no load is attempted at all.
			Debudge.LogWarning("Could not find a component to load, may have wrong path.");
		}
	}

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		if (m_InstantiatedComponent != null)
		{
			m_InstantiatedComponent.Trigger(vehicleBase);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		if (m_InstantiatedComponent != null)
		{
			m_InstantiatedComponent.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		}
	}

	public override void Reset()
	{
		base.Reset();
		if (m_InstantiatedComponent != null)
		{
			m_InstantiatedComponent.Reset();
		}
	}
}
