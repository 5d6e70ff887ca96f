/*
 * Flash-fire boost effect made of fire particle systems. It holds systems for the locomotive's
 * wheel groups plus vertical and horizontal fire copies made for each wagon's wheel anchors. All
 * of them sit in one working list that start, stop, reset, pause and resume act on together. Init
 * must run before InitPosition, which reads the train visual and controller stored by the base
 * Init. CleanUp moves the wheel groups back under the container and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireBoostVFX : TrainBoostVFX 
{
	private const float MIN_START_SIZE_Y_DIFF = -10f;

	[SerializeField]
	protected ParticleSystem m_FireVertical;
	
	[SerializeField]
	protected ParticleSystem m_FireHorizontal;

	[SerializeField]
	protected Transform m_VFXContainer;

	[SerializeField]
	protected Transform m_LeftWheelGroup;

	[SerializeField]
	protected Transform m_RightWheelGroup;

	/// <summary>
	/// Inspector-assigned systems copied into the working list on Init; wagon copies are added to
	/// the working list only.
	/// </summary>
	[SerializeField]
	protected List<ParticleSystem> m_FireParticles = new List<ParticleSystem>();	
	private List<ParticleSystem> m_FireParticleSystems = new List<ParticleSystem>();

	/// <summary>
	/// Gets the boost type.
	/// </summary>
	public override GameEnums.eBoostTypes BoostType
	{
		get
		{
			return GameEnums.eBoostTypes.FLASH_FIRE;
		}
	}

	/// <summary>
	/// Initializes this VFX.
	/// </summary>
	/// <param name="trainVisual">The train visuals.</param>
	/// <param name="trainController">The controller.</param>
	public override void Init(TrainVisual trainVisual, TrainController trainController = null)
	{
		base.Init(trainVisual, trainController);

		StopVFX();
		m_FireParticleSystems.AddRange(m_FireParticles);
	}
	
	/// <summary>
	/// Sets the initial position of this VFX.
	/// </summary>
	public override void InitPosition()
	{
		base.InitPosition();

		// Passing false keeps the groups' local offsets, so they sit relative to the locomotive's
		// boost anchors.
		m_LeftWheelGroup.SetParent(m_TrainVisual.BoostAnchorsDictionary[BoostType][eBoostAnchor.FIRE_BOOST_LEFT_WHEEL], false);
		m_RightWheelGroup.SetParent(m_TrainVisual.BoostAnchorsDictionary[BoostType][eBoostAnchor.FIRE_BOOST_RIGHT_WHEEL], false);

		if (m_TrainController != null && m_TrainController.Wagons != null)
		{
			for (int i = 0; i < m_TrainController.Wagons.Count; i++)
			{
				var wagon = m_TrainController.Wagons[i];
				var trainVisual = wagon.TrainVisual;

				// Each wagon gets two holders with one vertical and one horizontal fire each, so 2
				// wagons add 8 systems. Holders are placed where the locomotive's groups are, then
				// moved under the wagon's anchors keeping that local offset.
				var leftWheelParent = new GameObject("WagonLeftWheelGroup");
				leftWheelParent.transform.parent = m_LeftWheelGroup.parent;
				leftWheelParent.transform.position = m_LeftWheelGroup.position;

				var vertInst = Instantiate(m_FireVertical, leftWheelParent.transform);
				vertInst.transform.localPosition = Vector3.zero;
				m_FireParticleSystems.Add(vertInst);

				var horInst = Instantiate(m_FireHorizontal, leftWheelParent.transform);
				horInst.transform.localPosition = Vector3.zero;
				m_FireParticleSystems.Add(horInst);

				var rightWheelParent = new GameObject("WagonRightWheelGroup");
				rightWheelParent.transform.parent = m_RightWheelGroup.parent;
				rightWheelParent.transform.position = m_RightWheelGroup.position;

				var vertInst1 = Instantiate(m_FireVertical, rightWheelParent.transform);
				vertInst1.transform.localPosition = Vector3.zero;
				m_FireParticleSystems.Add(vertInst1);

				var horInst1 = Instantiate(m_FireHorizontal, rightWheelParent.transform);
				horInst1.transform.localPosition = Vector3.zero;
				m_FireParticleSystems.Add(horInst1);
				
				leftWheelParent.transform.SetParent(trainVisual.BoostAnchorsDictionary[BoostType][eBoostAnchor.FIRE_BOOST_LEFT_WHEEL], false);
				rightWheelParent.transform.SetParent(trainVisual.BoostAnchorsDictionary[BoostType][eBoostAnchor.FIRE_BOOST_RIGHT_WHEEL], false);
			}	
		}
	}
	
	/// <summary>
	/// Starts this VFX.
	/// </summary>
	/// <param name="duration">The duration.</param>
	public override void StartVFX(float duration)
	{
		base.StartVFX(duration);

		PlayParticles(true);
	}
	
	/// <summary>
	/// Stops this VFX.
	/// </summary>
	public override void StopVFX()
	{
		base.StopVFX();

	    PlayParticles(false);
	}

	/// <summary>
	/// Cleans up this VFX.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();

		m_LeftWheelGroup.SetParent(m_VFXContainer, false);
		m_RightWheelGroup.SetParent(m_VFXContainer, false);

		if (m_FireParticleSystems != null)
		{
			// This only drops the references; the per-wagon holders stay under the wagon anchors.
			m_FireParticleSystems.Clear();
		}
	}
	
	/// <summary>
	/// Resets this VFX.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		PlayParticles(false);
	}
	
	/// <summary>
	/// Pauses this VFX.
	/// </summary>
	public override void PauseVFX()
	{
		base.PauseVFX();

		// Only an active effect is touched, so resuming cannot start fire on an effect that was
		// stopped.
		if (m_IsActive)
		{
			for (var i = 0; i < m_FireParticleSystems.Count; i++)
			{
				m_FireParticleSystems[i].Pause();
			}	
		}
	}
	
	/// <summary>
	/// Resumes this VFX.
	/// </summary>
	public override void ResumeVFX()
	{
		base.ResumeVFX();

		if (m_IsActive)
		{
			for (var i = 0; i < m_FireParticleSystems.Count; i++)
			{
				m_FireParticleSystems[i].Play();
			}	
		}
	}

	/// <summary>
	/// Acts on the working list, so anything added after Init, including wagon copies, is started
	/// and stopped here as well.
	/// </summary>
	protected void PlayParticles(bool play)
	{
		for (var i = 0; i < m_FireParticleSystems.Count; i++)
		{
			if (play)
			{
				m_FireParticleSystems[i].Play();
			}
			else
			{
				m_FireParticleSystems[i].Stop();
			}
		}
	}
}
