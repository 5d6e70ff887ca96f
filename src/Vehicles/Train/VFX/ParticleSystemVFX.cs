using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Train VFX that uses ParticleSystem for effects.
/// </summary>
public class ParticleSystemVFX : TrainVFX 
{
	/// <summary>
	/// A list of particle systems.
	/// </summary>
	[SerializeField]
	protected List<ParticleSystem> m_ParticleSystems;

	/// <summary>
	/// Type of VFX.
	/// </summary>
	[SerializeField]
	protected TrainVFXController.eTrainVFX m_TrainVFX;

	/// <summary>
	/// Device tier below which this VFX will cut out.
	/// </summary>
	[SerializeField]
	protected TierService.eDeviceTier m_CutVFXBelowTier;

	/// <summary>
	/// Whether the VFX should play to the user
	/// </summary>
	private bool m_IsEnabled;
	
	/// <summary>
	/// The timer for the duration of the VFX.
	/// </summary>
	protected Timer m_DurationTimer = new Timer(0f, false);
	
	/// <summary>
	/// Gets the type of VFX this script effects.
	/// </summary>
	public override TrainVFXController.eTrainVFX Type
	{
		get 
		{
			return m_TrainVFX;
		}
	}
	
	/// <summary>
	/// Initializes this VFX.
	/// </summary>
	/// <param name="trainVisual">The train visuals.</param>
	/// <param name="trainController">The controller.</param>
	public override void Init(TrainVisual trainVisual, TrainController trainController)
	{
		base.Init(trainVisual, trainController);
		
		m_DurationTimer.IsHandlingPauseManager = true;
		// Added with +=. CleanUp removes it, so Init and CleanUp must be paired or the handler
		// runs twice.
		m_DurationTimer.m_OnDone += OnDurationTimerDone;

		var tier = ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.OPTIONAL_VFX);
		// This relies on the enum order: tiers below m_CutVFXBelowTier disable the effect for this
		// instance.
		m_IsEnabled = tier >= m_CutVFXBelowTier;
	}
	
	/// <summary>
	/// Cleans up this VFX.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();
		
		m_DurationTimer.Stop();
		m_DurationTimer.m_OnDone -= OnDurationTimerDone;
		for (var i = 0; i < m_ParticleSystems.Count; i++)
		{
			// StopEmittingAndClear removes live particles at once. StopVFX's plain Stop lets
			// emitted particles finish.
			m_ParticleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
	}
	
	/// <summary>
	/// Resets this VFX.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		m_DurationTimer.Reset();
		for (var i = 0; i < m_ParticleSystems.Count; i++)
		{
			m_ParticleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
	}
	
	/// <summary>
	/// Starts this VFX.
	/// </summary>
	/// <param name="duration">The duration.</param>
	public override void StartVFX(float duration)
	{
		if (!m_IsEnabled)
		{
			// Returns before base.StartVFX, so IsActive stays false and pause/resume logic treats
			// the effect as off.
			return;
		}

		base.StartVFX(duration);

		for (var i = 0; i < m_ParticleSystems.Count; i++)
		{
			m_ParticleSystems[i].Play();
		}

		// A negative duration plays until StopVFX is called. Zero or more starts the timer.
		if (duration >= 0f)
		{
			m_DurationTimer.Start(duration);
		}
	}
	
	/// <summary>
	/// Stops this VFX.
	/// </summary>
	public override void StopVFX()
	{
		base.StopVFX();

		m_DurationTimer.Reset();
		for (var i = 0; i < m_ParticleSystems.Count; i++)
		{
			m_ParticleSystems[i].Stop();
		}
	}

	#region Callbacks
	/// <summary>
	/// Called when the duration timer is done.
	/// </summary>
	protected virtual void OnDurationTimerDone()
	{
		// A timed end goes through the same path as a manual stop.
		StopVFX();
	}
	#endregion
}
