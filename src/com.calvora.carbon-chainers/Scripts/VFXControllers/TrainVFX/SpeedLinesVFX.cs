/*
 * Shows speed lines as trail renderers attached behind the train, fading them in on start and out
 * on stop. Init clones the first trail's material into one shared copy, wraps each trail in a
 * SpeedLineData that records its original color gradient, and builds two paused alpha tweens on
 * that copy. When a boost effect is active and requests it, StartVFX puts the boost's gradient on
 * every line. OnTrailFaded runs when the fade-out completes or from Reset; it restores the saved
 * gradients and deactivates the trails.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpeedLinesVFX : TrainVFX
{
	#region Constants

	private const float DEFAULT_FADE_DURATION = 0.5f;

	#endregion

	#region SpeedLines Data

	/// <summary>
	/// Pairs a trail renderer with the gradient it had when it was wrapped, so a temporary boost
	/// gradient can be undone by Reset; the material argument is not stored.
	/// </summary>
	public class SpeedLineData
	{
		protected TrailRenderer m_TrailRenderer;
		protected Gradient m_InitialTrailGradient;

		public SpeedLineData(TrailRenderer trailRenderer, Material defaultTrailMaterial)
		{
			m_TrailRenderer = trailRenderer;
			m_InitialTrailGradient = m_TrailRenderer.colorGradient;
		}

		public void SwapColorGradient(Gradient temporaryGradient)
		{
			if (m_TrailRenderer != null)
			{
				m_TrailRenderer.colorGradient = temporaryGradient;
			}
		}

		public void Reset()
		{
			if (m_TrailRenderer != null)
			{
				m_TrailRenderer.colorGradient = m_InitialTrailGradient;
			}
		}

		public void CleanUp()
		{
			// Only drops the references; the trail renderer's current gradient is left as it is.
			m_TrailRenderer = null;
			m_InitialTrailGradient = null;
		}
	}

    #endregion

    #region Members

    [SerializeField]
	protected List<TrailRenderer> m_TrailRenderers;

	/// <summary>
	/// Filled in Init with one entry per trail renderer. CleanUp clears it, so an Init after
	/// CleanUp rebuilds it without duplicates.
	/// </summary>
	protected List<SpeedLineData> m_SpeedLineDatas = new List<SpeedLineData>();

	protected float m_DefaultAlpha;
	protected Material m_TrailRenderersSharedMaterialCopy;

	protected Tweener m_FadeInTweener;
	protected Tweener m_FadeOutTweener;

	#endregion

	#region Properties

	public override TrainVFXController.eTrainVFX Type
	{
		get
		{
			return TrainVFXController.eTrainVFX.SPEED_LINES;
		}
	}

	#endregion

	#region TrainVFX implementation

	public override void Init(TrainVisual trainVisual, TrainController trainController = null)
	{
		base.Init(trainVisual, trainController);
		
		// With an empty trail list, no material copy or tweens are made, and the null checks
		// elsewhere then skip all fades.
		if(m_TrailRenderers.Count > 0)
		{
			m_TrailRenderersSharedMaterialCopy = new Material(m_TrailRenderers[0].sharedMaterial);
			m_DefaultAlpha = m_TrailRenderersSharedMaterialCopy.GetColor("_TintColor").a;
			for (int i = 0; i < m_TrailRenderers.Count; i++)
			{
				m_TrailRenderers[i].sharedMaterial = m_TrailRenderersSharedMaterialCopy;
				m_SpeedLineDatas.Add(new SpeedLineData(m_TrailRenderers[i], m_TrailRenderersSharedMaterialCopy));
            }
            SetTrailRenderers(false);

            if (m_TrailRenderersSharedMaterialCopy != null)
            {
                // Both tweens are kept alive and rewound to a paused start so that each start and
                // stop can replay them. The fade-in targets the copy's original alpha; the
                // fade-out targets zero and hides the trails on completion.
                m_FadeInTweener = m_TrailRenderersSharedMaterialCopy.DOFade(m_DefaultAlpha, "_TintColor", DEFAULT_FADE_DURATION);
                m_FadeInTweener.SetAutoKill(false);

                m_FadeInTweener.Rewind();

                m_FadeOutTweener = m_TrailRenderersSharedMaterialCopy.DOFade(0.0f, "_TintColor", DEFAULT_FADE_DURATION).OnComplete(OnTrailFaded);
                m_FadeOutTweener.SetAutoKill(false);

                m_FadeOutTweener.Rewind();
            }
        }
	}

	public override void InitPosition() 
	{
		base.InitPosition();
		
		// Parents the effect to the last wagon's body animation anchor so the lines follow the
		// rear of the train; with three wagons that is Wagons[2]. Passing false keeps the current
		// local position, rotation and scale relative to the new parent. Without a controller or
		// wagons, the effect is parented to this train's own anchor with the default setting,
		// which keeps the world position instead.
		if(m_TrainController != null && m_TrainController.Wagons.Count > 0)
		{
			var lastWagon = m_TrainController.Wagons[m_TrainController.Wagons.Count - 1];
			this.transform.SetParent(lastWagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR], false);
		}
		else
		{
			// Fallback method
			this.transform.SetParent(m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR]);
		}
	}

	/// <summary>
	/// Tweens are killed before the material they animate is destroyed.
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

        if (m_TrailRenderersSharedMaterialCopy != null)
        {
            GameObject.Destroy(m_TrailRenderersSharedMaterialCopy);
            m_TrailRenderersSharedMaterialCopy = null;
        }

        if (m_SpeedLineDatas != null)
        {
            for (int i = 0; i < m_SpeedLineDatas.Count; i++)
            {
                m_SpeedLineDatas[i].CleanUp();
            }

            m_SpeedLineDatas.Clear();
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

        for (int i = 0; i < m_SpeedLineDatas.Count; i++)
        {
            m_SpeedLineDatas[i].Reset();
        }

        // Hides the trails and restores the gradients immediately rather than after a fade.
        OnTrailFaded();
		ResetAlpha();
	}

	public override void StartVFX(float duration)
	{
        base.StartVFX(duration);

		ResetAlpha();

		SetTrailRenderers(true);

		// Stopping a fade-out still running from an earlier StopVFX keeps its completion from
		// hiding the trails that were just enabled.
		if(m_FadeOutTweener != null)
		{
			m_FadeOutTweener.Rewind();
		}

        if (m_FadeInTweener != null)
		{
            m_FadeInTweener.Rewind();
            m_FadeInTweener.Play();
        }

		// The boost gradient applies only when a boost effect exists, is active and requests an
		// override; otherwise the lines keep the gradients saved at Init.
		if (m_TrainVisual.TrainVFXController.CurrentBoostVFX != null && 
			m_TrainVisual.TrainVFXController.CurrentBoostVFX.IsActive &&
			m_TrainVisual.TrainVFXController.CurrentBoostVFX.OverrideSpeedLinesGradient)
		{
			var boostGradient = m_TrainVisual.TrainVFXController.CurrentBoostVFX.BoostSpeedLinesGradient;

			for (int i = 0; i < m_SpeedLineDatas.Count; i++)
			{
				m_SpeedLineDatas[i].SwapColorGradient(boostGradient);
            }
        }
	}

	public override void StopVFX()
	{
		base.StopVFX();

		// Rewinding the fade-in first keeps it from raising alpha while the fade-out lowers it.
		if (m_FadeInTweener != null)
        {
            m_FadeInTweener.Rewind();
        }

        if (m_FadeOutTweener != null)
		{
            m_FadeOutTweener.Rewind();
            m_FadeOutTweener.Play();
		}
	}

	#endregion

	#region Implementation

	/// <summary>
	/// Restores each line's original gradient so that a later start without a boost shows the
	/// default colors.
	/// </summary>
	protected void OnTrailFaded()
	{
		for (int i = 0; i < m_SpeedLineDatas.Count; i++)
		{
			m_SpeedLineDatas[i].Reset();
		}

		SetTrailRenderers(false);
	}

    private void SetTrailRenderers(bool enabled)
    {
        for (int i = 0; i < m_TrailRenderers.Count; i++)
        {
            m_TrailRenderers[i].gameObject.SetActive(enabled);
        }
    }

    private void ResetAlpha()
    {
        if (m_TrailRenderersSharedMaterialCopy != null)
        {
            var startColor = m_TrailRenderersSharedMaterialCopy.GetColor("_TintColor");
            startColor.a = 0.0f;
            m_TrailRenderersSharedMaterialCopy.SetColor("_TintColor", startColor);
        }
    }

    #endregion
}
