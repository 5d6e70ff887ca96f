/*
 * Plays the thunder-drive boost effect: six serialized particle systems placed around the train,
 * copies of two of them on each wagon, scale shakes on the train and wagon anchors, and a blinking
 * color override on a duplicated train material. InitPosition does all placement and building, and
 * only when a train controller is present; it sets each shake's length to the boost state's
 * duration. StartVFX always calls Reset first, then plays everything and swaps in the blinking
 * material. StopVFX lets particles die out, snaps the shakes back and reverts the material. This
 * class's pause and resume overrides act only on particle systems.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ThunderDriveVFX : TrainBoostVFX
{
    /// <summary>
    /// Height above the front ground anchor for the horizontal lingering and lightning trail
    /// systems, on the train and on each wagon.
    /// </summary>
    const float HORIZONTAL_LINGERING_HEIGHT = 1.0f;
    /// <summary>
    /// Shake length used when the movement context returns no TrainBoostState for BOOST.
    /// </summary>
    const float FALLBACK_BOOST_DURATION = 4.0f;

    /// <summary>
    /// DOShakeScale arguments: strength, vibrato and randomness in degrees; every shake is created
    /// with fade-out off.
    /// </summary>
    const float SHAKE_STRENGTH = 0.25f;
    const int SHAKE_VIBRATION = 5;
    const float SHAKE_RANDOM = 90.0f;

    /// <summary>
    /// Half period of the blink: with yoyo looping, alpha rises over 0.125 seconds and falls back
    /// over the next 0.125.
    /// </summary>
    const float COLOR_BLINK_DURATION = 0.125f;

    #region Members

    [SerializeField]
	protected ParticleSystem m_LingeringParticleSystemHorizontal;

    [SerializeField]
    protected ParticleSystem m_LingeringParticleSystemVertical;

    [SerializeField]
	protected ParticleSystem m_BoltParticleSystem;

	[SerializeField]
	protected ParticleSystem m_LoopingParticleSystem;

    [SerializeField]
    protected ParticleSystem m_LightningTrailParticleSystem;

    [SerializeField]
    protected ParticleSystem m_ThunderStormCloudParticleSystem;

    [SerializeField]
    protected Color m_BlinkColor; 

    protected Material m_TrainMaterialCopy;

    protected Tweener m_BlinkingTweener;
    /// <summary>
    /// One shake for the train's body anchor plus one per wagon; three wagons give four tweens.
    /// </summary>
    protected List<Tweener> m_ScaleTweeners = new List<Tweener>();
    /// <summary>
    /// Two copies per wagon, one horizontal lingering and one looping, so three wagons give six
    /// systems.
    /// </summary>
    protected List<ParticleSystem> m_InstantiatedWagonParticleSystems = new List<ParticleSystem>();

    #endregion

    #region Properties

    public override GameEnums.eBoostTypes BoostType
    {
        get
        {
            return GameEnums.eBoostTypes.THUNDER_DRIVE;
        }
    }

    #endregion

    #region TrainVFX implementation

    public override void InitPosition()
	{
		base.InitPosition();

		if (m_TrainController != null)
		{
			// Raises the bolt above the top anchor by its constant start size Y; a value of 3 puts
			// it 3 units up. The storm cloud is placed at the same point.
			m_BoltParticleSystem.transform.position = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.TOP].position + m_BoltParticleSystem.main.startSizeY.constant * Vector3.up; 
            m_ThunderStormCloudParticleSystem.transform.position = m_BoltParticleSystem.transform.position;

			var centralAnchorPosition = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.CENTER].position;
			var frontAnchorPosition = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR].position;

			m_LingeringParticleSystemVertical.transform.position = centralAnchorPosition;

            m_LoopingParticleSystem.transform.position = centralAnchorPosition;
			// The horizontal systems take the center's x and z but sit 1 unit above the front
			// ground anchor's y.
			m_LingeringParticleSystemHorizontal.transform.position = new Vector3(centralAnchorPosition.x, frontAnchorPosition.y + HORIZONTAL_LINGERING_HEIGHT, centralAnchorPosition.z);
            m_LightningTrailParticleSystem.transform.position = new Vector3(centralAnchorPosition.x, frontAnchorPosition.y + HORIZONTAL_LINGERING_HEIGHT, centralAnchorPosition.z);

            var anchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];

            // The shake lasts as long as the boost, which is read from the BOOST state, or 4
            // seconds if that state is missing or of another type.
            var boostState = m_TrainController.TrainMovementContext.GetState(eTrainStateID.BOOST) as TrainBoostState;

            var boostDuration = (boostState != null ? boostState.BoostDuration : FALLBACK_BOOST_DURATION);

            // Kept alive and rewound to a paused start so that every StartVFX can replay it from
            // the beginning.
            var tween = anchor.DOShakeScale(boostDuration, SHAKE_STRENGTH, SHAKE_VIBRATION, SHAKE_RANDOM, false); 
            tween.SetAutoKill(false);
            tween.Rewind();
            m_ScaleTweeners.Add(tween);

            if (m_TrainController != null && m_TrainController.Wagons != null)
			{
				for (int i = 0; i < m_TrainController.Wagons.Count; i++)
				{
					var wagonCentralAnchorPosition = m_TrainController.Wagons[i].TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.CENTER];
					var wagonFrontAnchorPosition = m_TrainController.Wagons[i].TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];

                    // Each copy is parented to the wagon's center anchor and then moved to world
                    // positions that follow the same layout as the train's own systems.
                    var lingeringParticleSystemHorizontalInstantiated = GameObject.Instantiate<ParticleSystem>(m_LingeringParticleSystemHorizontal, wagonCentralAnchorPosition);
                    lingeringParticleSystemHorizontalInstantiated.transform.position = new Vector3(wagonCentralAnchorPosition.position.x, wagonFrontAnchorPosition.position.y + HORIZONTAL_LINGERING_HEIGHT, wagonCentralAnchorPosition.position.z);
					m_InstantiatedWagonParticleSystems.Add(lingeringParticleSystemHorizontalInstantiated);

					var triggerBurstInstantiated = GameObject.Instantiate<ParticleSystem>(m_LoopingParticleSystem, wagonCentralAnchorPosition);
					triggerBurstInstantiated.transform.position = wagonCentralAnchorPosition.position;
					m_InstantiatedWagonParticleSystems.Add(triggerBurstInstantiated);

                    var wagonAnchor = m_TrainController.Wagons[i].TrainVisualAnchor;

                    var wagonTween = wagonAnchor.DOShakeScale(boostDuration, SHAKE_STRENGTH, SHAKE_VIBRATION, SHAKE_RANDOM, false);
                    wagonTween.SetAutoKill(false);
                    wagonTween.Rewind();
                    m_ScaleTweeners.Add(wagonTween);
                }
			}

            m_TrainMaterialCopy = m_TrainVisual.DuplicateTrainMaterial();

            // The blink is set up only when the duplicated material is non-null.
            if (m_TrainMaterialCopy != null)
            {
                m_TrainMaterialCopy.SetColor("_ColorOverride", m_BlinkColor);
                // Animates _ColorOverrideAlpha toward the blink color's alpha and loops without
                // end (-1) back and forth, producing a steady blink.
                m_BlinkingTweener = m_TrainMaterialCopy.DOFloat(m_BlinkColor.a, "_ColorOverrideAlpha", COLOR_BLINK_DURATION).SetLoops(-1, LoopType.Yoyo);
                m_BlinkingTweener.SetAutoKill(false);

                m_BlinkingTweener.Rewind();
            }
        }
	}

	/// <summary>
	/// Wagon particle copies are stopped and cleared and the lists are emptied. The blink tween and
	/// material are nulled, so a later Reset skips the blink rewind.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();

        if (m_TrainMaterialCopy != null)
        {
            GameObject.Destroy(m_TrainMaterialCopy);
            m_TrainMaterialCopy = null;
        }

        if (m_InstantiatedWagonParticleSystems != null)
        {
		    for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
		    {
			    m_InstantiatedWagonParticleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            m_InstantiatedWagonParticleSystems.Clear();
        }

        if (m_BlinkingTweener != null)
        {
            m_BlinkingTweener.Kill();
            m_BlinkingTweener = null;
        }

        if (m_ScaleTweeners != null)
        {
            for (int i = 0; i < m_ScaleTweeners.Count; i++)
            {
                m_ScaleTweeners[i].Kill();
            }

            m_ScaleTweeners.Clear();
        }
    }

	public override void StartVFX(float duration)
	{
        // Reset clears leftover particles, rewinds the shakes and reverts the material, so a
        // restart while already running begins from a clean state.
        Reset();

        base.StartVFX(duration);

        m_BoltParticleSystem.Play();
		m_LingeringParticleSystemVertical.Play();
        m_LingeringParticleSystemHorizontal.Play();
        m_LoopingParticleSystem.Play();
        m_LightningTrailParticleSystem.Play();
        m_ThunderStormCloudParticleSystem.Play();

        for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
		{
			m_InstantiatedWagonParticleSystems[i].Play();
        }

        for (int i = 0; i < m_ScaleTweeners.Count; i++)
        {
            m_ScaleTweeners[i].Play();
        }

        // The material swap comes before the blink plays, so the train draws the copy that the
        // tween animates.
        if (m_TrainMaterialCopy != null)
        {
            m_TrainVisual.SetTrainMaterial(m_TrainMaterialCopy);
        }
        if (m_BlinkingTweener != null)
        {
            m_BlinkingTweener.Play();
        }
    }

	public override void StopVFX()
	{
		base.StopVFX();

        // StopEmitting lets live particles finish, while Reset clears them outright.
        m_BoltParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        m_LingeringParticleSystemVertical.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        m_LingeringParticleSystemHorizontal.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        m_LoopingParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        m_LightningTrailParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        m_ThunderStormCloudParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
		{
			m_InstantiatedWagonParticleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        for (int i = 0; i < m_ScaleTweeners.Count; i++)
        {
            // Rewind returns each anchor to its starting scale at once instead of letting the
            // shake run out.
            m_ScaleTweeners[i].Rewind();
        }

        if (m_BlinkingTweener != null)
        {
            m_BlinkingTweener.Rewind();
            m_TrainVisual.RevertMaterial();
        }
    }

    public override void Reset()
	{
		base.Reset();

        m_BoltParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LingeringParticleSystemVertical.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LingeringParticleSystemHorizontal.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LoopingParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_LightningTrailParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_ThunderStormCloudParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
		{
			m_InstantiatedWagonParticleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}

        for (int i = 0; i < m_ScaleTweeners.Count; i++)
        {
            m_ScaleTweeners[i].Rewind();
        }

        // InitPosition creates m_BlinkingTweener whenever it creates m_TrainMaterialCopy, and
        // CleanUp nulls both, so this check covers the tweener too.
        if (m_TrainMaterialCopy != null)
        {
            m_TrainVisual.RevertMaterial();
            m_BlinkingTweener.Rewind();
        }
    }

    public override void PauseVFX()
    {
        base.PauseVFX();

        // While active, freezes the wagon copies and all six serialized systems in place;
        // ResumeVFX restarts the same set with Play.
        if (m_IsActive)
        {
            for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
            {
                m_InstantiatedWagonParticleSystems[i].Pause();
            }

            m_LingeringParticleSystemHorizontal.Pause();
            m_LingeringParticleSystemVertical.Pause();
            m_BoltParticleSystem.Pause();
            m_LoopingParticleSystem.Pause();
            m_LightningTrailParticleSystem.Pause();
            m_ThunderStormCloudParticleSystem.Pause();
        }
    }

    public override void ResumeVFX()
    {
        base.ResumeVFX();

        if (m_IsActive)
        {
            for (int i = 0; i < m_InstantiatedWagonParticleSystems.Count; i++)
            {
                m_InstantiatedWagonParticleSystems[i].Play();
            }

            m_LingeringParticleSystemHorizontal.Play();
            m_LingeringParticleSystemVertical.Play();
            m_BoltParticleSystem.Play();
            m_LoopingParticleSystem.Play();
            m_LightningTrailParticleSystem.Play();
            m_ThunderStormCloudParticleSystem.Play();
        }
    }

    #endregion
}
