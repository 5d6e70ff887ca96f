/*
 * Drives the animated boost button and its screen. Init clones the gate, screen and screen-light
 * materials so that shader changes stay on this instance. ShowButton slides the two gates open,
 * fades the screens out and starts a looping sprite hint. BeginBoostDrain closes the gates and
 * runs a red screen-light clip down to 0, and BeginBoostCooldown runs a blue clip up to 1. All
 * timed work lives in two DOTween sequences, and each entry point kills them before rebuilding.
 * Init must run before Reset, ShowButton or the Begin methods, because they use the cloned
 * materials without null checks.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class BoostSequenceManager : MonoBehaviour
{
    /// <summary>
    /// A serializable wrapper so the inspector can edit a list of lists: entry N of m_PartsToHide
    /// holds the objects switched off at boost level N.
    /// </summary>
    [Serializable]
    public struct PartsToHide
    {
        public List<GameObject> m_ToHide;
    }

    /// <summary>
    /// These templates are formatted with m_BoostLevel; for example, level 2 gives "LV_2" and
    /// "LV_2_ON".
    /// </summary>
    protected const string BOOST_ANIMATION_STATE_DEFAULT_TEMPLATE = "LV_{0}";
    protected const string BOOST_ANIMATION_STATE_ON_TEMPLATE = "LV_{0}_ON";
    protected const string BOOST_ANIMATION_STATE_OFF_TEMPLATE = "LV_{0}_OFF";
    protected const string BOOST_BUTTON_UP = "BoostButton_Up";
    /// <summary>
    /// The hint loop formats this with 1 to 3, giving names such as "BoostButton_Glow_01".
    /// </summary>
    protected const string BOOST_BUTTON_GLOW_EFFECT_TEMPLATE = "BoostButton_Glow_0{0}";
    protected const string MASK_SHADER_CENTER_NAME = "_MaskCenter";
    protected const string CLIP_SHADER_TOP_NAME = "_PositionTop";
    protected const string CLIP_SHADER_BOTTOM_NAME = "_PositionBottom";
    protected const string CLIP_SHADER_ALPHA_NAME = "_Alpha";
    protected const string CLIP_SHADER_COLOR_NAME = "_Color";
    protected const string BOOST_BUTTON_DOWN = "BoostButton_Down";
    /// <summary>
    /// Both are 0.25 s, and the drain and cooldown timelines subtract them from the requested
    /// duration so the whole sequence ends at that duration.
    /// </summary>
    protected const float GATE_OPEN_SEQUENCE_DELAY = 0.25f;
    protected const float FADE_DELAY = 0.25f;

    [SerializeField] protected int m_BoostLevel;
    [SerializeField] protected Animation m_BoostButtonVisualAnimator;
    [SerializeField] protected AlriLix m_BoostButtonIcon;
    [SerializeField] protected EliteUIPanel m_BoostPanel;
    [SerializeField] protected Transform m_GatesCenter;
    [SerializeField] protected Transform m_RightGate;
    [SerializeField] protected Transform m_LeftGate;
    [SerializeField] protected ParticleSystem m_SparksParticles;

    [Header("Renderers")]
    [Space]
    [SerializeField] protected Renderer m_RightGateRenderer;
    [SerializeField] protected Renderer m_LeftGateRenderer;
    [SerializeField] protected Renderer m_ScreenRenderer;
    [SerializeField] protected Renderer m_ScreenLightRenderer;
    [SerializeField] protected Renderer m_AnimatedButtonRenderer;

    [Header("PartsToHideByLevel")]
    [Space]
    [SerializeField] protected List<PartsToHide> m_PartsToHide;

    /// <summary>
    /// Local offsets for the open gates; Reset and BeginBoostDrain return them to zero, which is
    /// the closed position.
    /// </summary>
    protected static readonly Vector3 GATE_R_OPEN_POSITION = new Vector3(-75f, 0f, 0f);
    protected static readonly Vector3 GATE_L_OPEN_POSITION = new Vector3(75f, 0f, 0f);

    protected static readonly Color BOOST_COOLDOWN_COLOR = new Color(0.31F, 0.76F, 1F);

    protected static readonly Color BOOST_DRAIN_COLOR = new Color(1F, 0.16F, 0.2F);

    /// <summary>
    /// This holds the one-shot show, drain or cooldown timeline, and Pause and Resume act only on
    /// it.
    /// </summary>
    protected Sequence m_SequenceTween;
    /// <summary>
    /// This is the endless glow loop started by ShowButton.
    /// </summary>
    protected Sequence m_HintLoopSequence;

    /// <summary>
    /// These are per-instance copies created in Init and destroyed in CleanUp.
    /// </summary>
    protected Material m_LeftGateCachedMaterial;
    protected Material m_RightGateCachedMaterial;
    protected Material m_ScreenCachedMaterial;
    protected Material m_ScreenLightCachedMaterial;

    /// <summary>
    /// Only a human player hears the ready sound.
    /// </summary>
    protected bool m_IsHuman;


    /// <summary>
    /// This sends the gates' center to the mask shader every frame, so the mask follows
    /// m_GatesCenter as it moves; the null checks skip this until Init has run.
    /// </summary>
    protected void Update()
    {
        if (m_RightGateCachedMaterial != null)
        {
            m_RightGateCachedMaterial.SetVector(MASK_SHADER_CENTER_NAME, m_GatesCenter.position);
        }

        if (m_LeftGateCachedMaterial != null)
        {
            m_LeftGateCachedMaterial.SetVector(MASK_SHADER_CENTER_NAME, m_GatesCenter.position);
        }

    }

    public void Init(int boostLevel, bool isHuman)
    {
        m_IsHuman = isHuman;
        // This writes to the renderer's shared material itself, not to a clone, so any other
        // renderer using that material turns white too.
        m_AnimatedButtonRenderer.sharedMaterial.color = Color.white;
        // Instantiate copies the material, and assigning the copy back to sharedMaterial makes
        // later SetFloat, SetVector and SetColor calls affect only this renderer.
        m_LeftGateCachedMaterial = Instantiate(m_LeftGateRenderer.sharedMaterial);
        m_LeftGateRenderer.sharedMaterial = m_LeftGateCachedMaterial;
        m_RightGateCachedMaterial = Instantiate(m_RightGateRenderer.sharedMaterial);
        m_RightGateRenderer.sharedMaterial = m_RightGateCachedMaterial;
        m_ScreenLightCachedMaterial = Instantiate(m_ScreenLightRenderer.sharedMaterial);
        m_ScreenLightRenderer.sharedMaterial = m_ScreenLightCachedMaterial;
        m_ScreenCachedMaterial = Instantiate(m_ScreenRenderer.sharedMaterial);
        m_ScreenRenderer.sharedMaterial = m_ScreenCachedMaterial;

        m_ScreenLightCachedMaterial.SetFloat(CLIP_SHADER_TOP_NAME, 0);

        m_BoostLevel = boostLevel;
        m_BoostButtonVisualAnimator.Play(string.Format(BOOST_ANIMATION_STATE_DEFAULT_TEMPLATE, m_BoostLevel));

        // This must come after m_BoostLevel is set, because that level chooses which list of parts
        // is hidden.
        HideUnusedBoostMeterVisuals();
    }

    public void CleanUp()
    {
        // The tweens are killed before the materials they animate are destroyed, so no running
        // tween writes to a destroyed material.
        KillSequenceTween();
        KillLoopTween();
        Destroy(m_LeftGateCachedMaterial);
        Destroy(m_RightGateCachedMaterial);
        Destroy(m_ScreenLightCachedMaterial);
        Destroy(m_ScreenCachedMaterial);
    }

    public void Reset()
    {
        KillSequenceTween();
        KillLoopTween();
        m_ScreenLightCachedMaterial.SetFloat(CLIP_SHADER_TOP_NAME, 0);
        // HideButton plays the OFF state and also stops the sparks and the hint loop.
        HideButton();
        m_RightGate.localPosition = Vector3.zero;
        m_LeftGate.localPosition = Vector3.zero;
        MoveButtonDown();
        m_ScreenCachedMaterial.SetFloat(CLIP_SHADER_ALPHA_NAME, 0f);
    }

    public void ShowButton()
    {
        // Sparks play only on high-tier devices, and only when the service instance exists.
        if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.HIGH)
        {
            m_SparksParticles.Play();
        }
        if (m_IsHuman)
        {
            AudioManager.Instance.PlaySFX("GGT2_IG_BoostReady", false);
        }
        KillSequenceTween();
        KillLoopTween();
        m_SequenceTween = DOTween.Sequence();
        // Join on an empty sequence starts all four tweens at time 0 in parallel. Each lasts 0.25
        // s, so MoveButtonUp fires at 0.25 s.
        m_SequenceTween.
            Join(m_RightGate.DOLocalMove(GATE_R_OPEN_POSITION, GATE_OPEN_SEQUENCE_DELAY)).
            Join(m_LeftGate.DOLocalMove(GATE_L_OPEN_POSITION, GATE_OPEN_SEQUENCE_DELAY)).
            Join(m_ScreenCachedMaterial.DOFloat(0, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            Join(m_ScreenLightCachedMaterial.DOFloat(0, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            AppendCallback(MoveButtonUp);

        m_BoostButtonVisualAnimator.Play(string.Format(BOOST_ANIMATION_STATE_ON_TEMPLATE, m_BoostLevel));

        // The loop shows the up sprite at 0 s, glow 1 at 0.5 s, glow 2 at 0.75 s and glow 3 at 1.0
        // s, then waits 0.25 s. That is a 1.25 s cycle, repeated forever by SetLoops(-1) until
        // KillLoopTween.
        m_HintLoopSequence = DOTween.Sequence();
        m_HintLoopSequence.
            AppendCallback(() => m_BoostButtonIcon.SwitchSprite(BOOST_BUTTON_UP)).
            AppendInterval(0.5f).AppendCallback(() => m_BoostButtonIcon.SwitchSprite(string.Format(BOOST_BUTTON_GLOW_EFFECT_TEMPLATE, 1))).
            AppendInterval(0.25f).AppendCallback(() => m_BoostButtonIcon.SwitchSprite(string.Format(BOOST_BUTTON_GLOW_EFFECT_TEMPLATE, 2))).
            AppendInterval(0.25f).AppendCallback(() => m_BoostButtonIcon.SwitchSprite(string.Format(BOOST_BUTTON_GLOW_EFFECT_TEMPLATE, 3))).
            AppendInterval(0.25f).
            SetLoops(-1).SetEase(Ease.Linear);
    }

    public void HideButton()
    {
        m_BoostButtonVisualAnimator.Play(string.Format(BOOST_ANIMATION_STATE_OFF_TEMPLATE, m_BoostLevel));
        StopHint();
    }

    public void Pause()
    {
        // The isPlaying checks make Pause and Resume one-way, so TogglePause never flips the state
        // in the wrong direction.
        if (m_SequenceTween != null && m_SequenceTween.isPlaying)
        {
            m_SequenceTween.TogglePause();
        }
    }

    public void Resume()
    {
        if (m_SequenceTween != null && !m_SequenceTween.isPlaying)
        {
            m_SequenceTween.TogglePause();
        }
    }

    /// <summary>
    /// Timeline: MoveButtonDown is prepended at 0 s, the gates close from 0 to 0.25 s, and both
    /// screens fade to alpha 1 from 0.25 to 0.5 s. The clip top then moves to 0 over duration −
    /// 0.5. For duration 5, the clip runs from 0.5 s to 5.0 s.
    /// </summary>
    public void BeginBoostDrain(float duration)
    {
        KillLoopTween();
        KillSequenceTween();
        m_ScreenLightCachedMaterial.SetColor(CLIP_SHADER_COLOR_NAME, BOOST_DRAIN_COLOR);
        m_SequenceTween = DOTween.Sequence();
        m_SequenceTween.
            Join(m_RightGate.DOLocalMove(Vector3.zero, GATE_OPEN_SEQUENCE_DELAY)).
            Join(m_LeftGate.DOLocalMove(Vector3.zero, GATE_OPEN_SEQUENCE_DELAY)).
            PrependCallback(MoveButtonDown).
            Append(m_ScreenLightCachedMaterial.DOFloat(1f, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            Join(m_ScreenCachedMaterial.DOFloat(1f, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            Append(m_ScreenLightCachedMaterial.DOFloat(0.0f, CLIP_SHADER_TOP_NAME,
                (duration - GATE_OPEN_SEQUENCE_DELAY - FADE_DELAY)).SetEase(Ease.Linear));
    }

    /// <summary>
    /// Only the one-shot sequence is killed here; the hint loop is left alone. The fade takes 0.25
    /// s, then the clip top rises to 1 over duration − 0.25, since both delay constants are 0.25.
    /// For duration 3, the clip runs from 0.25 s to 3.0 s.
    /// </summary>
    public void BeginBoostCooldown(float duration)
    {
        m_BoostPanel.Hide(false);
        m_ScreenLightCachedMaterial.SetColor(CLIP_SHADER_COLOR_NAME, BOOST_COOLDOWN_COLOR);
        KillSequenceTween();
        m_SequenceTween = DOTween.Sequence();
        m_SequenceTween.
            Append(m_ScreenLightCachedMaterial.DOFloat(1f, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            Join(m_ScreenCachedMaterial.DOFloat(1f, CLIP_SHADER_ALPHA_NAME, FADE_DELAY)).
            Append(m_ScreenLightCachedMaterial.DOFloat(1f, CLIP_SHADER_TOP_NAME,
                (duration - GATE_OPEN_SEQUENCE_DELAY)).SetEase(Ease.Linear)).SetEase(Ease.Linear);
    }

    protected void MoveButtonUp()
    {
        m_BoostButtonIcon.SwitchSprite(BOOST_BUTTON_UP);
    }

    protected void MoveButtonDown()
    {
        m_BoostButtonIcon.SwitchSprite(BOOST_BUTTON_DOWN);
    }

    protected void KillSequenceTween()
    {
        if (m_SequenceTween != null)
        {
            m_SequenceTween.Kill();
            // Setting this to null after Kill lets Pause, Resume and repeated kills see that no
            // sequence exists.
            m_SequenceTween = null;
        }
    }

    protected void KillLoopTween()
    {
        if (m_HintLoopSequence != null)
        {
            m_HintLoopSequence.Kill();
            m_HintLoopSequence = null;
        }
    }

    protected void HideUnusedBoostMeterVisuals()
    {
        // The boost level indexes the list directly; a level at or beyond the list's count hides
        // nothing, and a null inner list is skipped.
        if (m_PartsToHide.Count > m_BoostLevel)
        {
            if (m_PartsToHide[m_BoostLevel].m_ToHide != null)
            {
                for (int i = 0; i < m_PartsToHide[m_BoostLevel].m_ToHide.Count; i++)
                {
                    m_PartsToHide[m_BoostLevel].m_ToHide[i].SetActive(false);
                }
            }
        }
    }

    protected void StopHint()
    {
        // This stops the sparks and the glow loop but leaves m_SequenceTween running.
        m_SparksParticles.Stop();
        KillLoopTween();
    }
}
