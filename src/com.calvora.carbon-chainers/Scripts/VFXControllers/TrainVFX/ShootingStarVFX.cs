/*
 * Drives the shooting-star boost effect on a train: a spinning front anchor, trails whose length
 * depends on velocity, two particle systems and a rainbow material swapped onto the train. Init
 * builds one trail material copy shared by all trails and two paused fade tweens on its tint
 * alpha. InitPosition builds the rainbow material copy and its saturation tween. StartVFX and
 * StopVFX play opposite fades and swap the train material in and out, and the trails are hidden
 * only when the fade-out completes. Update reads the train's current velocity each frame to set
 * the spin rate and trail length, and CleanUp kills the tweens before destroying both material
 * copies.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ShootingStarVFX : TrainBoostVFX
{
	#region Constants

	protected const float FULL_SPIN_ROTATION = 360.0f;
	protected const float SPIN_BASELINE_SPEED = 5.0f;
	protected const float MAX_TRAIL_TIME = 0.5f;
	protected const float MIN_TRAIL_TIME = 0.15f;
	/// <summary>
	/// Seconds of trail removed per unit of velocity; UpdateTrailTime traces a worked value.
	/// </summary>
	protected const float TRAIL_TIME_PER_VELOCITY_UNIT = 0.05f;
	protected const float FADE_DURATION = 0.5f; 
	protected const float SATURATION_FADE_DURATION = 1.0f; 
	protected const float SATURATION_RATIO_END_VALUE = 1.0f;

	#endregion

	#region Members

	[SerializeField]
	protected Transform m_VFXFrontAnchor;

	[SerializeField]
	protected List<TrailRenderer> m_ShootingStarTrailRenderers;

	[SerializeField]
	protected ParticleSystem m_SparklesParticleSystem;

	[SerializeField]
	protected ParticleSystem m_StarsParticleSystem;

	[SerializeField]
    protected Material m_RainbowMaterial;

	/// <summary>
	/// Recomputed from velocity on every unpaused frame, so the initial 1 only stands until the
	/// first Update.
	/// </summary>
	protected float m_SpinAnchorSpeed = 1.0f;
	/// <summary>
	/// Overwritten in InitPosition with the rainbow copy's own _UvSpeed, which ResumeVFX restores
	/// after PauseVFX sets it to zero.
	/// </summary>
	protected float m_StartUvSpeed = 50f;
	protected float m_StartingAlpha;
	/// <summary>
	/// A single instance cloned from the first trail's material and assigned to every trail, so one
	/// fade tween drives all trails and this class never writes to the source material; destroyed
	/// in CleanUp.
	/// </summary>
	protected Material m_TrailRendererSharedMaterialCopy;

	protected Tweener m_FadeInTweener;
	protected Tweener m_FadeOutTweener;
    protected Tweener m_RainbowSaturationTweener;

    protected Material m_TrainMaterialCopy;

    #endregion

    #region Properties

    public override GameEnums.eBoostTypes BoostType
    {
        get
        {
            return GameEnums.eBoostTypes.SHOOTING_STAR;
        }
    }

    #endregion

    #region MonoBehaviour overrides

    protected override void Update() 
	{
		base.Update();

		if(!m_IsPaused)
		{
			UpdateTrailTime();

			// Velocity divided by 5 gives spins per second: at velocity 5 the anchor turns 360
			// degrees a second about its local z axis, at velocity 10 it turns twice that, and at
			// zero velocity it stops.
			m_SpinAnchorSpeed = (m_TrainVisual.CurrentTrainVelocity / SPIN_BASELINE_SPEED);
			m_VFXFrontAnchor.localEulerAngles += ((Vector3.forward * FULL_SPIN_ROTATION) * Time.deltaTime) * m_SpinAnchorSpeed;
		}		
	}

	#endregion

	#region TrainVFX implementation

	public override void Init(TrainVisual trainVisual, TrainController trainController = null)
	{
		base.Init(trainVisual, trainController);
		this.transform.position = m_TrainVisual.BoostAnchorsDictionary[this.BoostType][TrainBoostVFX.eBoostAnchor.DEFAULT].position;

		// Indexes the first trail renderer, so the serialized list needs at least one entry.
		m_TrailRendererSharedMaterialCopy = new Material(m_ShootingStarTrailRenderers[0].sharedMaterial);
		// The copy's original tint alpha becomes the fade-in target, and it is read before
		// ResetColor sets alpha to zero.
		m_StartingAlpha = m_TrailRendererSharedMaterialCopy.GetColor("_TintColor").a;
		for (int i = 0; i < m_ShootingStarTrailRenderers.Count; i++)
		{
			m_ShootingStarTrailRenderers[i].sharedMaterial = m_TrailRendererSharedMaterialCopy;
        }
        SetTrailRenderers(false);

        if (m_TrailRendererSharedMaterialCopy != null)
        {
            // Auto-kill is off so both tweens survive completion and can be replayed on every
            // boost. The immediate Rewind returns each tween to its start and leaves it paused
            // until StartVFX or StopVFX calls Play.
            m_FadeInTweener = m_TrailRendererSharedMaterialCopy.DOFade(m_StartingAlpha, "_TintColor", FADE_DURATION);
            m_FadeInTweener.SetAutoKill(false);

            m_FadeInTweener.Rewind();

            // Completion hides the trail objects, so the trails stay visible while fading and
            // disappear only once alpha reaches zero.
            m_FadeOutTweener = m_TrailRendererSharedMaterialCopy.DOFade(0.0f, "_TintColor", FADE_DURATION).OnComplete(OnTrailFaded);
            m_FadeOutTweener.SetAutoKill(false);

            m_FadeOutTweener.Rewind();
        }
        
    }

    public override void InitPosition()
	{
		base.InitPosition();

        if (m_RainbowMaterial != null)
        {
            // The rainbow copy is given the train's own main texture, so the rainbow material
            // draws that texture.
            m_TrainMaterialCopy = new Material(m_RainbowMaterial);
            m_TrainMaterialCopy.mainTexture = m_TrainVisual.TrainRenderersSharedMaterial.mainTexture;
            m_StartUvSpeed = m_TrainMaterialCopy.GetFloat("_UvSpeed");

            if (m_TrainMaterialCopy != null)
            {
                // Animates saturation to 1 over one second. The OnPlay callback forces it to 0
                // first, so each play ramps from no rainbow to full.
                m_RainbowSaturationTweener = m_TrainMaterialCopy.DOFloat(SATURATION_RATIO_END_VALUE, "_RainbowSaturationRatio", SATURATION_FADE_DURATION).OnPlay(() => {
                    m_TrainMaterialCopy.SetFloat("_RainbowSaturationRatio", 0.0f);
                });
                m_RainbowSaturationTweener.SetAutoKill(false);

                m_RainbowSaturationTweener.Rewind();
            }
        }
    }

	/// <summary>
	/// Tweens are killed before the materials they animate are destroyed, and the references are
	/// nulled so a repeated CleanUp skips the Destroy calls.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();

        if (m_FadeInTweener != null)
        {
            m_FadeInTweener.Kill();
        }
        if (m_FadeOutTweener != null)
        {
            m_FadeOutTweener.Kill();
        }

        if (m_RainbowSaturationTweener != null)
        {
            m_RainbowSaturationTweener.Kill();
        }

        // StopEmittingAndClear removes live particles at once, unlike StopVFX, which lets existing
        // particles finish.
        m_SparklesParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		m_StarsParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        if (m_TrailRendererSharedMaterialCopy != null)
        {
            GameObject.Destroy(m_TrailRendererSharedMaterialCopy);
            m_TrailRendererSharedMaterialCopy = null;
        }
        if (m_TrainMaterialCopy != null)
        {
            GameObject.Destroy(m_TrainMaterialCopy);
            m_TrainMaterialCopy = null;
        }
    }

	public override void StartVFX(float duration)
	{
        base.StartVFX(duration);

		m_SparklesParticleSystem.Play();
		m_StarsParticleSystem.Play();

		SetTrailRenderers(true);

		// Alpha is set to zero before the fade-in, so the trails appear from fully transparent.
		ResetColor();

        // Rewinding stops a fade-out still running from an earlier StopVFX; its completion would
        // otherwise deactivate the trails that were just enabled.
        if (m_FadeOutTweener != null)
        {
            m_FadeOutTweener.Rewind();
        }

        if (m_FadeInTweener != null)
        {
            m_FadeInTweener.Rewind();
            m_FadeInTweener.Play();

        }

        if (m_RainbowSaturationTweener != null)
        {
            // The train draws with the rainbow copy only while boosting; StopVFX and Reset call
            // RevertMaterial.
            m_TrainVisual.SetTrainMaterial(m_TrainMaterialCopy);
            m_RainbowSaturationTweener.Play();
        }
    }

	public override void StopVFX()
	{
		base.StopVFX();

        // The fade-in is rewound so it does not keep raising alpha while the fade-out lowers the
        // same color.
        if (m_FadeInTweener != null)
        {
            m_FadeInTweener.Rewind();
        }

        if (m_FadeOutTweener != null)
        {
            m_FadeOutTweener.Rewind();
            m_FadeOutTweener.Play();
        }

        m_SparklesParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		m_StarsParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        if (m_RainbowSaturationTweener != null)
        {
            m_TrainVisual.RevertMaterial();
            m_RainbowSaturationTweener.Rewind();
        }
    }

	public override void Reset()
	{
		base.Reset();

        if (m_FadeInTweener != null)
        {
            m_FadeInTweener.Rewind();
        }

        if (m_FadeOutTweener != null)
        {
            m_FadeOutTweener.Rewind();
        }

        if (m_RainbowSaturationTweener != null)
        {
            m_TrainVisual.RevertMaterial();
            m_RainbowSaturationTweener.Rewind();
        }

        // Hides the trails immediately instead of waiting for a fade, then sets alpha to zero for
        // the next start.
        OnTrailFaded();
		ResetColor();

		m_SparklesParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		m_StarsParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

	public override void PauseVFX()
	{
		base.PauseVFX();

		// While active, sets _UvSpeed to zero to stop the rainbow scroll and freezes both particle
		// systems in place.
		if(m_IsActive)
		{
			m_TrainMaterialCopy.SetFloat("_UvSpeed", 0);
			m_StarsParticleSystem.Pause();
			m_SparklesParticleSystem.Pause();
		}
	}

	public override void ResumeVFX()
	{
		base.ResumeVFX();

		if(m_IsActive)
		{
			m_TrainMaterialCopy.SetFloat("_UvSpeed", m_StartUvSpeed);

            m_StarsParticleSystem.Play();
			m_SparklesParticleSystem.Play();
		}
	}

	#endregion

	#region Implementation

	protected void OnTrailFaded()
	{
		SetTrailRenderers(false);
	}

    private void SetTrailRenderers(bool enabled)
    {
        for (int i = 0; i < m_ShootingStarTrailRenderers.Count; i++)
        {
            m_ShootingStarTrailRenderers[i].gameObject.SetActive(enabled); 
        }
    }

    /// <summary>
    /// Trail lifetime shrinks as velocity grows: 0.5 minus 0.05 per velocity unit, clamped to the
    /// range 0.15 to 0.5. Velocity 4 gives 0.3 seconds. Velocity 10 gives 0, which clamps to 0.15.
    /// Zero or negative velocity gives 0.5.
    /// </summary>
    private void UpdateTrailTime()
    {
        var currentTrailTimeNormalized = MAX_TRAIL_TIME;
        currentTrailTimeNormalized -= TRAIL_TIME_PER_VELOCITY_UNIT * m_TrainVisual.CurrentTrainVelocity;
        currentTrailTimeNormalized = Mathf.Clamp(currentTrailTimeNormalized, MIN_TRAIL_TIME, MAX_TRAIL_TIME);

        for (int i = 0; i < m_ShootingStarTrailRenderers.Count; i++)
        {
            m_ShootingStarTrailRenderers[i].time = currentTrailTimeNormalized;
        }
    }

    private void ResetColor()
    {
        if (m_TrailRendererSharedMaterialCopy != null)
        {
            var startColor = m_TrailRendererSharedMaterialCopy.GetColor("_TintColor");
            startColor.a = 0.0f;
            m_TrailRendererSharedMaterialCopy.SetColor("_TintColor", startColor);
        }
    }

    #endregion
}
