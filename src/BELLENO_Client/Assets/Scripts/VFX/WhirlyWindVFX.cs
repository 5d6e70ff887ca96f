/*
 * Drives a spinning wind effect around a boosting train and makes the engine and wagons jump, spin
 * and land. Init makes one material copy shared by every wind-streak trail and builds a looping
 * texture-offset tween; InitPosition builds the body spin tweens and collects the scale anchors.
 * StartVFX fades the streaks in and starts a squash-stretch-normal scale chain that plays the
 * spins once the first squash ends, while StopVFX fades them out and runs a landing squash. Two
 * timers, advanced in Update, drive the alpha fade and the scale chain, and m_NextScaleAction
 * decides which scale step follows the current one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;

public class WhirlyWindVFX : TrainBoostVFX
{
	protected const float FULL_SPIN_ROTATION = 360f;

	protected const float SPIN_BASELINE_SPEED = 4f;

	protected const float MAX_TRAIL_TIME = 0.5f;

	protected const float MIN_TRAIL_TIME = 0.15f;

	protected const float TRAIL_TIME_PER_VELOCITY_UNIT = 0.05f;

	protected const float FADE_DURATION = 0.5f;

	protected const float FALLBACK_BOOST_DURATION = 1.5f;

	protected const float TRAIN_SPIN_DURATION = 0.5f;

	protected const float TRAIN_SPIN_RESET_DURATION = 0.5f;

	protected const float SQUASH_DURATION = 0.15f;

	protected const float STRETCH_DURATION = 0.125f;

	protected const float SCALE_TO_NORMAL_DURATION = 0.25f;

	protected static readonly Vector3 SQUASH_TARGET_SCALE = new Vector3(1.5f, 0.5f, 1f);

	protected static readonly Vector3 STRETCH_TARGET_SCALE = new Vector3(0.5f, 1.5f, 1f);

	protected static Ease m_SquashEaseType = Ease.InQuad;

	protected static EaseFunction m_SquashEaseFunction = EaseManager.ToEaseFunction(m_SquashEaseType);

	protected static Ease m_StretchEaseType = Ease.InSine;

	protected static EaseFunction m_StretchEaseFunction = EaseManager.ToEaseFunction(m_StretchEaseType);

	protected static Ease m_ScaleToNormalEaseType = Ease.InOutQuad;

	protected static EaseFunction m_ScaleToNormalEaseFunction = EaseManager.ToEaseFunction(m_ScaleToNormalEaseType);

	[SerializeField]
	protected Transform m_SpinAnchor;

	[SerializeField]
	protected List<TrailRenderer> m_WindStreakTrailRenderers;

	[SerializeField]
	protected List<ParticleSystem> m_CloudParticleSystems;

	/// <summary>
	/// Turns per second of m_SpinAnchor, recomputed every frame from train velocity.
	/// </summary>
	private float m_SpinAnchorSpeed = 1f;

	/// <summary>
	/// Fade target and start alpha define the full change the fade timer spreads over
	/// FADE_DURATION.
	/// </summary>
	private float m_WindStreakFadeTarget;

	private float m_WindStreakFadeStartValue;

	private float m_WindStreakCurrentAlpha;

	private float m_WindStreakInitialAlpha;

	/// <summary>
	/// Per-instance copy of the trails' material, so tint changes never touch the shared asset.
	/// </summary>
	private Material m_WindStreakSharedMaterialCopy;

	private Timer m_FadeTimer = new Timer(FADE_DURATION, false);

	private Tweener m_TrailOffsetTweener;

	private Timer m_TrainScaleTimer = new Timer(0f, false);

	private List<Tweener> m_TrainSpinTweeners = new List<Tweener>();

	private List<Tweener> m_TrainSpinResetTweeners = new List<Tweener>();

	/// <summary>
	/// Scale target, ease type and ease function of the scale step that is running; set together by
	/// StartSquash, StartStretch and StartScaleToNormal.
	/// </summary>
	private Vector3 m_ScaleTarget;

	private EaseFunction m_CurrentScaleEaseFunction;

	private Ease m_CurrentScaleEaseType;

	/// <summary>
	/// Front ground anchors of the engine and every wagon, whose local scale the scale timer
	/// animates.
	/// </summary>
	private List<Transform> m_ScaleAnchors = new List<Transform>();

	/// <summary>
	/// Runs when the scale timer finishes, linking squash, stretch and scale-to-normal into a
	/// chain.
	/// </summary>
	private Action m_NextScaleAction;

	public override GameEnums.eBoostTypes BoostType => GameEnums.eBoostTypes.WHIRLY_WIND;

	protected override void Update()
	{
		base.Update();
		UpdateTrailTime();
		// Velocity 8 gives speed 2, so the anchor turns 360 * 2 = 720 degrees per second; velocity
		// 0 stops it.
		m_SpinAnchorSpeed = m_TrainVisual.CurrentTrainVelocity / SPIN_BASELINE_SPEED;
		m_SpinAnchor.localEulerAngles += Vector3.forward * FULL_SPIN_ROTATION * Time.deltaTime * m_SpinAnchorSpeed;
		m_FadeTimer.Update();
		m_TrainScaleTimer.Update();
	}

	public override void Init(TrainVisual trainVisual, TrainController trainController = null)
	{
		base.Init(trainVisual, trainController);
		m_FadeTimer.IsHandlingPauseManager = true;
		m_FadeTimer.m_OnUpdate += OnFadeTimerUpdate;
		m_FadeTimer.m_OnDone += OnFadeTimerDone;
		m_TrainScaleTimer.IsHandlingPauseManager = true;
		m_TrainScaleTimer.m_OnUpdate += OnScaleTimerUpdate;
		m_TrainScaleTimer.m_OnDone += OnScaleTimerDone;
		// Reads trail renderer 0's material, so the list must hold at least one renderer.
		m_WindStreakSharedMaterialCopy = new Material(m_WindStreakTrailRenderers[0].sharedMaterial);
		// Read before ResetAlpha zeroes the copy, so StartVFX can fade back to the authored alpha.
		m_WindStreakInitialAlpha = m_WindStreakSharedMaterialCopy.GetColor("_TintColor").a;
		for (int i = 0; i < m_WindStreakTrailRenderers.Count; i++)
		{
			// All trails share the copy, so one SetAlpha call fades every streak at once.
			m_WindStreakTrailRenderers[i].sharedMaterial = m_WindStreakSharedMaterialCopy;
		}
		// Scrolls the texture offset to (-1, 0) every 0.1 s and restarts, giving the streaks a
		// constant linear flow.
		m_TrailOffsetTweener = m_WindStreakSharedMaterialCopy.DOOffset(new Vector2(-1f, 0f), 0.1f).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
		// Not auto-killed and rewound to its start, so StartVFX, StopVFX and Reset can reuse it
		// with Play and Rewind.
		m_TrailOffsetTweener.SetAutoKill(autoKillOnCompletion: false).Rewind();
		SetTrailRenderers(enabled: false);
		ResetAlpha();
	}

	public override void InitPosition()
	{
		base.InitPosition();
		base.transform.position = m_TrainVisual.BoostAnchorsDictionary[BoostType][eBoostAnchor.DEFAULT].position;
		TrainBoostState trainBoostState = m_TrainController.TrainMovementContext.GetState(eTrainStateID.BOOST) as TrainBoostState;
		// The spin fills the boost time left after the jump squash, since the spins start only
		// when that squash ends.
		float spinDuration = ((trainBoostState != null) ? trainBoostState.BoostDuration : FALLBACK_BOOST_DURATION);
		Transform bodyAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
		spinDuration -= SQUASH_DURATION;
		// A boost of 2 s leaves 1.85 s and int(1.85 / 0.5) = 3 whole turns; the 1.5 s fallback
		// gives int(1.35 / 0.5) = 2; under 0.5 s gives 0 turns.
		int spinCount = (int)(spinDuration / TRAIN_SPIN_DURATION);
		// Rotation is added to the body's current local angle, so whole turns bring it back to
		// where it started.
		Tweener spinTweener = bodyAnchor.DOLocalRotate(Vector3.forward * FULL_SPIN_ROTATION * spinCount, spinDuration, RotateMode.LocalAxisAdd).SetEase(Ease.InSine);
		spinTweener.SetAutoKill(autoKillOnCompletion: false).Rewind();
		m_TrainSpinTweeners.Add(spinTweener);
		Tweener spinResetTweener = bodyAnchor.DOLocalRotate(Vector3.zero, TRAIN_SPIN_RESET_DURATION, RotateMode.LocalAxisAdd);
		spinResetTweener.SetAutoKill(autoKillOnCompletion: false).Rewind();
		m_TrainSpinResetTweeners.Add(spinResetTweener);
		// Each wagon gets the same spin count and duration as the engine, so they all turn
		// together.
		for (int i = 0; i < m_TrainController.Wagons.Count; i++)
		{
			Wagon wagon = m_TrainController.Wagons[i];
			Transform wagonBodyAnchor = wagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
			Tweener wagonSpinTweener = wagonBodyAnchor.DOLocalRotate(Vector3.forward * FULL_SPIN_ROTATION * spinCount, spinDuration, RotateMode.LocalAxisAdd).SetEase(Ease.InSine);
			wagonSpinTweener.SetAutoKill(autoKillOnCompletion: false).Rewind();
			m_TrainSpinTweeners.Add(wagonSpinTweener);
			Tweener wagonSpinResetTweener = wagonBodyAnchor.DOLocalRotate(Vector3.zero, TRAIN_SPIN_RESET_DURATION, RotateMode.LocalAxisAdd);
			wagonSpinResetTweener.SetAutoKill(autoKillOnCompletion: false).Rewind();
			m_TrainSpinResetTweeners.Add(wagonSpinResetTweener);
		}
		// The engine's anchor comes first, then one per wagon in wagon order.
		m_ScaleAnchors.Add(m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR]);
		for (int j = 0; j < m_TrainController.Wagons.Count; j++)
		{
			m_ScaleAnchors.Add(m_TrainController.Wagons[j].TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR]);
		}
	}

	public override void CancelStuntAnimation()
	{
		base.CancelStuntAnimation();
		for (int i = 0; i < m_TrainSpinTweeners.Count; i++)
		{
			if (m_TrainSpinTweeners[i] != null)
			{
				m_TrainSpinTweeners[i].Rewind();
			}
		}
		// Zeroes the continuous spin that Update has built up on the anchor.
		m_SpinAnchor.localEulerAngles = Vector3.zero;
	}

	public override void CleanUp()
	{
		base.CleanUp();
		m_FadeTimer.Stop();
		m_FadeTimer.m_OnUpdate -= OnFadeTimerUpdate;
		m_FadeTimer.m_OnDone -= OnFadeTimerDone;
		m_TrainScaleTimer.Stop();
		m_TrainScaleTimer.m_OnUpdate -= OnScaleTimerUpdate;
		m_TrainScaleTimer.m_OnDone -= OnScaleTimerDone;
		for (int i = 0; i < m_CloudParticleSystems.Count; i++)
		{
			// Clears live particles instead of letting them fade, since the effect is being torn
			// down.
			m_CloudParticleSystems[i].Stop(withChildren: true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		if (m_WindStreakSharedMaterialCopy != null)
		{
			// The copy was made with new Material, so it is destroyed here.
			UnityEngine.Object.Destroy(m_WindStreakSharedMaterialCopy);
			m_WindStreakSharedMaterialCopy = null;
		}
		if (m_TrainSpinTweeners != null)
		{
			for (int j = 0; j < m_TrainSpinTweeners.Count; j++)
			{
				m_TrainSpinTweeners[j].Kill();
			}
			m_TrainSpinTweeners.Clear();
			m_TrainSpinTweeners = null;
		}
		if (m_TrainSpinResetTweeners != null)
		{
			for (int k = 0; k < m_TrainSpinResetTweeners.Count; k++)
			{
				m_TrainSpinResetTweeners[k].Kill();
			}
			m_TrainSpinResetTweeners.Clear();
			m_TrainSpinResetTweeners = null;
		}
		if (m_TrailOffsetTweener != null)
		{
			m_TrailOffsetTweener.Kill();
		}
		if (m_ScaleAnchors != null)
		{
			m_ScaleAnchors.Clear();
			m_ScaleAnchors = null;
		}
	}

	public override void StartVFX(float duration)
	{
		base.StartVFX(duration);
		for (int i = 0; i < m_CloudParticleSystems.Count; i++)
		{
			m_CloudParticleSystems[i].Play();
		}
		SetTrailRenderers(enabled: true);
		// Zeroes alpha before the fade-in, so each start fades from 0 to the initial alpha.
		ResetAlpha();
		m_WindStreakFadeTarget = m_WindStreakInitialAlpha;
		m_WindStreakFadeStartValue = m_WindStreakCurrentAlpha;
		m_FadeTimer.Start();
		for (int j = 0; j < m_TrainSpinResetTweeners.Count; j++)
		{
			// Puts the reset tweens back at their start so StopVFX can play them again.
			m_TrainSpinResetTweeners[j].Rewind();
		}
		m_TrailOffsetTweener.Play();
		// The jump squash leads to OnJumpSquashDone, which starts the spins and the stretch.
		m_NextScaleAction = OnJumpSquashDone;
		StartSquash();
	}

	public override void StopVFX()
	{
		// Fades from whatever alpha is current, so a stop during the fade-in fades out from that
		// point.
		m_WindStreakFadeTarget = 0f;
		m_WindStreakFadeStartValue = m_WindStreakCurrentAlpha;
		m_FadeTimer.Start();
		m_TrainScaleTimer.Stop();
		// Puts the bodies back under their center anchors at unit scale before a landing squash
		// reparents them again.
		ResetBodyParent();
		for (int i = 0; i < m_CloudParticleSystems.Count; i++)
		{
			// Stops emitting but keeps live particles, unlike Reset and CleanUp, which clear them.
			m_CloudParticleSystems[i].Stop(withChildren: true, ParticleSystemStopBehavior.StopEmitting);
		}
		m_TrailOffsetTweener.Rewind();
		for (int j = 0; j < m_TrainSpinTweeners.Count; j++)
		{
			m_TrainSpinTweeners[j].Rewind();
		}
		for (int k = 0; k < m_TrainSpinResetTweeners.Count; k++)
		{
			m_TrainSpinResetTweeners[k].Play();
		}
		// Checked before base.StopVFX runs; the landing squash runs only while this flag is set.
		if (m_IsActive)
		{
			m_NextScaleAction = OnLandingSquashDone;
			StartSquash();
		}
		base.StopVFX();
	}

	public override void Reset()
	{
		base.Reset();
		// Unlike StopVFX, Reset snaps everything back at once, with no fade-out or landing squash.
		m_FadeTimer.Stop();
		ResetAlpha();
		m_TrainScaleTimer.Stop();
		ResetBodyParent();
		for (int i = 0; i < m_CloudParticleSystems.Count; i++)
		{
			m_CloudParticleSystems[i].Stop(withChildren: true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		m_TrailOffsetTweener.Rewind();
		for (int j = 0; j < m_TrainSpinTweeners.Count; j++)
		{
			m_TrainSpinTweeners[j].Rewind();
		}
		for (int k = 0; k < m_TrainSpinResetTweeners.Count; k++)
		{
			m_TrainSpinResetTweeners[k].Rewind();
		}
	}

	public override void PauseVFX()
	{
		base.PauseVFX();
		if (m_IsActive)
		{
			for (int i = 0; i < m_CloudParticleSystems.Count; i++)
			{
				m_CloudParticleSystems[i].Pause();
			}
		}
	}

	public override void ResumeVFX()
	{
		base.ResumeVFX();
		if (m_IsActive)
		{
			for (int i = 0; i < m_CloudParticleSystems.Count; i++)
			{
				m_CloudParticleSystems[i].Play();
			}
		}
	}

	protected void OnFadeTimerUpdate()
	{
		// Moves alpha by the full change times deltaTime * 2, so over the 0.5 s fade it covers the
		// whole change: 0 to 0.8 runs at 1.6 per second and reaches 0.8 after 0.5 s.
		m_WindStreakCurrentAlpha += (m_WindStreakFadeTarget - m_WindStreakFadeStartValue) * Time.deltaTime * 2f;
		SetAlpha(m_WindStreakSharedMaterialCopy, m_WindStreakCurrentAlpha);
	}

	protected void OnFadeTimerDone()
	{
		// Snaps to the exact target so any frame-time leftover from the per-frame steps is
		// removed.
		m_WindStreakCurrentAlpha = m_WindStreakFadeTarget;
		SetAlpha(m_WindStreakSharedMaterialCopy, m_WindStreakCurrentAlpha);
	}

	protected void OnScaleTimerUpdate()
	{
		// Passes TimeSpent as elapsed time and StartTime as duration to the DOTween ease, with no
		// overshoot or period.
		float t = EaseManager.Evaluate(m_CurrentScaleEaseType, m_CurrentScaleEaseFunction, m_TrainScaleTimer.TimeSpent, m_TrainScaleTimer.StartTime, 0f, 0f);
		for (int i = 0; i < m_ScaleAnchors.Count; i++)
		{
			// Lerps from the anchor's current scale, not a saved start scale, so each frame moves
			// a fraction t of the distance left; t of 1 lands exactly on the target.
			m_ScaleAnchors[i].localScale = Vector3.Lerp(m_ScaleAnchors[i].localScale, m_ScaleTarget, t);
		}
	}

	protected void OnScaleTimerDone()
	{
		if (m_NextScaleAction != null)
		{
			// Null once no further step is set.
			m_NextScaleAction();
		}
	}

	private void SetTrailRenderers(bool enabled)
	{
		for (int i = 0; i < m_WindStreakTrailRenderers.Count; i++)
		{
			m_WindStreakTrailRenderers[i].gameObject.SetActive(enabled);
		}
	}

	private void UpdateTrailTime()
	{
		float trailTime = MAX_TRAIL_TIME;
		// Faster trains get shorter trails: velocity 4 gives 0.5 - 0.2 = 0.3 s, velocity 7 or more
		// hits the 0.15 s floor, and velocity 0 or less stays at 0.5 s.
		trailTime -= TRAIL_TIME_PER_VELOCITY_UNIT * m_TrainVisual.CurrentTrainVelocity;
		trailTime = Mathf.Clamp(trailTime, MIN_TRAIL_TIME, MAX_TRAIL_TIME);
		for (int i = 0; i < m_WindStreakTrailRenderers.Count; i++)
		{
			m_WindStreakTrailRenderers[i].time = trailTime;
		}
	}

	private void ResetAlpha()
	{
		SetAlpha(m_WindStreakSharedMaterialCopy, 0f);
		m_WindStreakCurrentAlpha = 0f;
	}

	private void SetAlpha(Material material, float alpha)
	{
		// Skips the call when the material copy is null, as it is after CleanUp destroys it.
		if (material != null)
		{
			Color color = material.GetColor("_TintColor");
			color.a = alpha;
			material.SetColor("_TintColor", color);
		}
	}

	private void ResetBodyParent()
	{
		Transform bodyAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
		Transform centerAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.CENTER];
		// World pose is kept during the move, then local scale and position are set back to one
		// and zero under the center anchor.
		bodyAnchor.SetParent(centerAnchor, worldPositionStays: true);
		bodyAnchor.localScale = Vector3.one;
		bodyAnchor.localPosition = Vector3.zero;
		ResetWagonParent();
	}

	private void SetBodyParent()
	{
		Transform bodyAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
		Transform groundAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];
		// Parents the body to the front ground anchor, so scaling that anchor squashes and
		// stretches the body about the ground point.
		bodyAnchor.SetParent(groundAnchor, worldPositionStays: true);
		SetWagonParent();
	}

	private void ResetWagonParent()
	{
		for (int i = 0; i < m_TrainController.Wagons.Count; i++)
		{
			Wagon wagon = m_TrainController.Wagons[i];
			Transform bodyAnchor = wagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
			Transform centerAnchor = wagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.CENTER];
			bodyAnchor.SetParent(centerAnchor, worldPositionStays: true);
			bodyAnchor.localScale = Vector3.one;
			bodyAnchor.localPosition = Vector3.zero;
		}
	}

	private void SetWagonParent()
	{
		for (int i = 0; i < m_TrainController.Wagons.Count; i++)
		{
			Wagon wagon = m_TrainController.Wagons[i];
			Transform bodyAnchor = wagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
			Transform groundAnchor = wagon.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];
			bodyAnchor.SetParent(groundAnchor, worldPositionStays: true);
		}
	}

	private void StartSquash()
	{
		// Squash is the only step that reparents, since each chain begins with a squash.
		SetBodyParent();
		m_CurrentScaleEaseType = m_SquashEaseType;
		m_CurrentScaleEaseFunction = m_SquashEaseFunction;
		// Squash widens x to 1.5 and flattens y to 0.5 over 0.15 s; stretch reverses these over
		// 0.125 s.
		m_ScaleTarget = SQUASH_TARGET_SCALE;
		m_TrainScaleTimer.Start(SQUASH_DURATION);
	}

	private void StartStretch()
	{
		m_CurrentScaleEaseType = m_StretchEaseType;
		m_CurrentScaleEaseFunction = m_StretchEaseFunction;
		m_ScaleTarget = STRETCH_TARGET_SCALE;
		m_TrainScaleTimer.Start(STRETCH_DURATION);
	}

	private void StartScaleToNormal()
	{
		m_CurrentScaleEaseType = m_ScaleToNormalEaseType;
		m_CurrentScaleEaseFunction = m_ScaleToNormalEaseFunction;
		m_ScaleTarget = Vector3.one;
		m_TrainScaleTimer.Start(SCALE_TO_NORMAL_DURATION);
	}

	private void OnJumpSquashDone()
	{
		// Spins begin only after the jump squash, matching the squash time taken off the spin in
		// InitPosition.
		for (int i = 0; i < m_TrainSpinTweeners.Count; i++)
		{
			m_TrainSpinTweeners[i].Play();
		}
		m_NextScaleAction = OnStretchDone;
		StartStretch();
	}

	private void OnLandingSquashDone()
	{
		// A landing skips the stretch and goes straight back to normal scale.
		m_NextScaleAction = OnScaleToNormalDone;
		StartScaleToNormal();
	}

	private void OnStretchDone()
	{
		m_NextScaleAction = OnScaleToNormalDone;
		StartScaleToNormal();
	}

	private void OnScaleToNormalDone()
	{
		// Ends either chain by putting the bodies back under their center anchors at unit scale.
		ResetBodyParent();
	}
}
