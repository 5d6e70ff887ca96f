/*
 * Runs the tachometer panel for the top speed upgrade: a needle dial, an overlay rotated to reveal
 * unlocked zones, a looping cog animation, a blinking light, and lightning and spark effects.
 * InitializeMeter must run first. It settles the zone index, turns the overlay, caps the needle,
 * gives the overlay its own material, starts the cogs and the blink timer, and hides the panel.
 * Update ticks the blink timer and pushes the anchor heights into the overlay shader every frame.
 * DoPayoffAnimation shakes the panel, turns the overlay to the next zone and revs the needle. Each
 * needle update also speeds up the cogs and shortens the blink delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A controller to interact with the tachometer panel for the 
/// top speed (velocity) upgrade sequence
/// </summary>
public class TachometerUpgradePanel : MonoBehaviour
{
    /// <summary>
    /// One tachometer segment, with needle anchors and the overlay rotation that reveals it.
    /// </summary>
    [System.Serializable]
    protected class MeterZone
    {
        public Transform ZoneStartAnchor;
        public Transform ZoneEndAnchor;
        //the max rotation of the meter overlay
        public float m_MaxRotation = 0.0f;
    }

    private const float ROTATE_DURATION = 1.5f;

    private const float REV_UP_TIME = 1f;
    private const float REV_DOWN_TIME = 2f;

    private const float PANEL_SHAKE_DURATION = 1.5f;
    private const int PANEL_SHAKE_VIBRATION = 20;

    private const string OVERLAY_SHADER_TOP_NAME = "_PositionTopVertical";
    private const string OVERLAY_SHADER_BOTTOM_NAME = "_PositionBottomVertical";

    private const string TACHOMETER_ANIMATION_NAME = "CogsLoop";

    /// <summary>
    /// UpdateNeedleRatio lowers this by half the ratio, so a ratio of 0.5 blinks every 0.3s.
    /// </summary>
    private const float TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY = 0.55f;

    //Needle Movement Constants
    private const float START_RATIO_ROTATION = 0f;
    private const float END_RATIO_ROTATION = 180f;

    private const float FADE_DURATION = 0.5f;

    /// <summary>
    /// The needle ratio is multiplied by this to get the cog animation speed, so a ratio of 0.5
    /// plays at 6.75.
    /// </summary>
    private const float RATIO_SPEED_GEAR_ROTATION_MULTIPLIER = 13.5f;
    private const float DELAY_SFX_DURATION = 0.25f;

    /// <summary>
    /// Absolute offsets into the payoff sequence, so the lightning overlaps the shake.
    /// </summary>
    private const float LIGHTNING_BOLT_INSERT_TIME = 0f;
    private const float LIGHTNING_WAVE_INSERT_TIME = 0.2f;
    private const float LIGHTNING_WAVE_MOVEMENT_DURATION = 1f;
    private const float LIGHTNING_NOVA_INSERT_TIME = 1.5f;
    private const float SPARKS_DURATION = 0.5f;

    [SerializeField]
    protected GameObject m_TachometerVisualContainer;
    [SerializeField]
    protected List<MeterZone> m_MeterZones;
    [SerializeField]
    protected AlriLix m_NeedleSprite;
    [SerializeField]
    protected DialController m_NeedleDial;
    [SerializeField]
    protected Transform m_TachometerOverlay;
    [SerializeField]
    protected Renderer m_TachometerOverlayRenderer;
    [SerializeField]
    protected Animation m_TachometerAnimation;
    [SerializeField]
    protected Renderer m_TachometerLight;
    [SerializeField]
    protected List<AlriLix> m_FadeSprites;

    [Header("Particle Systems")]
    [SerializeField]
    protected ParticleSystem m_LightningBoltParticleSystem = null;
    [SerializeField]
    protected ParticleSystem m_LightningWaveParticleSystem = null;
    [SerializeField]
    protected ParticleSystem m_LightningNovaParticleSystem = null;
    [SerializeField]
    protected ParticleSystem m_SparksParticleSystem = null;
    [SerializeField]
    protected Transform m_LightningWaveEndPosition = null;

    [Header("TachometerShaderAnchors")]
    [SerializeField]
    protected Transform m_ShaderTopAnchor;

    [SerializeField]
    protected Transform m_ShaderBottomAnchor;

    protected Material m_CachedTachometerOverlayMaterial;

    /// <summary>
    /// After InitializeMeter subscribes BlinkLight, each finish toggles the light and restarts the
    /// timer, forming a loop.
    /// </summary>
    protected Timer m_TachometerLightTimer = new Timer(TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY);

    /// <summary>
    /// Set by InitializeMeter from the end anchor of the next zone and also stored on the dial.
    /// </summary>
    private float m_RatioCap = 0f;
    private Sequence m_PayoffSequence;

    /// <summary>
    /// Stays -1 until InitializeMeter runs. After that it is the highest unlocked zone, and the
    /// zone after it is the one upgraded.
    /// </summary>
    private int m_HighestUnlockedMeterZone = -1;

    protected Tweener m_FadeTween;

    protected void OnDestroy()
    {
        if (m_PayoffSequence != null)
        {
            m_PayoffSequence.Kill();
        }
        if (m_FadeTween != null)
        {
            m_FadeTween.Kill();
        }

        // Destroys only this panel's clone. The shared asset it was copied from is left alone.
        Destroy(m_CachedTachometerOverlayMaterial);
        m_TachometerLightTimer.Stop();
        // Unsubscribing stops the timer from calling BlinkLight on a destroyed panel.
        m_TachometerLightTimer.m_OnDone -= BlinkLight;
    }

    protected void Update()
    {
        // The timer only advances when ticked here. The shader anchors are refreshed each frame so
        // the overlay follows them, including during the shake.
        m_TachometerLightTimer.Update();
        UpdateOverlayShader();
    }

    /// <summary>
    /// Initialize the tachometer with the stat associated with the player's
    /// speed upgrade progression. Will set the tachometer's needle dial and
    /// the cap on the dial's ratio.
    /// </summary>
    public void InitializeMeter(int startingSpeedStat)
    {
        m_HighestUnlockedMeterZone = startingSpeedStat;
        // With 4 zones, a stat of 3 becomes 2, so the zone at m_HighestUnlockedMeterZone + 1 still
        // exists.
        if (m_MeterZones.Count <= m_HighestUnlockedMeterZone + 1)
        {
            m_HighestUnlockedMeterZone--;
        }

        // Each active zone overwrites the rotation, so the overlay ends at the m_MaxRotation of
        // zone m_HighestUnlockedMeterZone.
        for (int i = 0; i < m_MeterZones.Count; i++)
        {
            bool zoneActive = i < m_HighestUnlockedMeterZone + 1;
            if (zoneActive)
            {
                m_TachometerOverlay.localEulerAngles = new Vector3(0f, 0f, m_MeterZones[i].m_MaxRotation);
            }
        }

        m_NeedleDial.Init(m_MeterZones[0].ZoneStartAnchor.position, START_RATIO_ROTATION, END_RATIO_ROTATION);
        m_RatioCap = m_NeedleDial.CalculateRatioCap(m_MeterZones[m_HighestUnlockedMeterZone + 1].ZoneEndAnchor);
        m_NeedleDial.RatioCap = m_RatioCap;
        // The clone lets SetFloat and color changes affect only this overlay. It must exist before
        // SetPanelAlpha writes to it below.
        m_CachedTachometerOverlayMaterial = Instantiate<Material>(m_TachometerOverlayRenderer.sharedMaterial);
        m_TachometerOverlayRenderer.sharedMaterial = m_CachedTachometerOverlayMaterial;
        UpdateOverlayShader();

        m_TachometerAnimation.Play(TACHOMETER_ANIMATION_NAME);
        m_TachometerLightTimer.m_OnDone += BlinkLight;
        m_TachometerLightTimer.Start();

        SetPanelAlpha(0f);
    }

    public void FadeBoostIn(float duration)
    {
        // Tweens from the first sprite's current alpha to 1. SetPanelAlpha applies each value to
        // the sprites and the overlay material.
        m_FadeTween = DOTween.To(() => { return m_FadeSprites[0].color.a; }, SetPanelAlpha, 1f, duration);
    }

    public void DoPayoffAnimation()
    {
        if (m_PayoffSequence != null)
        {
            m_PayoffSequence.Kill();
        }

        // Restarts the blink timer at the default delay before the needle starts changing it.
        StartBlinking(true);
        m_PayoffSequence = DOTween.Sequence();
        // Timeline: a 1.5s shake, after which a sound plays 0.25s later. Then the overlay bounces
        // to the next zone's rotation over 1.5s, the needle revs from 0 to RatioCap over 1s,
        // sparks play for 0.5s, and the needle runs down to 0 over 2s.
        m_PayoffSequence
            .Append(transform.DOShakePosition(PANEL_SHAKE_DURATION, 1f, PANEL_SHAKE_VIBRATION, 90f, false, false)
                .SetEase(Ease.Linear)
                .OnComplete(PlaySFX))
            .Append(m_TachometerOverlay.DOLocalRotate(new Vector3(0f, 0f, m_MeterZones[m_HighestUnlockedMeterZone + 1].m_MaxRotation), ROTATE_DURATION, RotateMode.Fast)
                .SetEase(Ease.InBounce))
            .Append(DOTween.To(() => { return 0f; }, UpdateNeedleRatio, m_NeedleDial.RatioCap, REV_UP_TIME)
                .SetEase(Ease.InQuad))
             .AppendCallback(() =>
             {
                 m_SparksParticleSystem.Play();
                 AudioManager.Instance.PlaySFX("GGT2_Accel_Upgrade_Sparks_Update", false, 0f, 1.0f);
             })
             .AppendInterval(SPARKS_DURATION)
             .AppendCallback(() => { m_SparksParticleSystem.Stop(); })
             .Append(DOTween.To(() => { return 1f; }, UpdateNeedleRatio, 0f, REV_DOWN_TIME)
                .SetEase(Ease.Linear));

        m_PayoffSequence.InsertCallback(LIGHTNING_BOLT_INSERT_TIME, () =>
        {
            m_LightningBoltParticleSystem.Play();
            AudioManager.Instance.PlaySFX("GGT2_Accel_Upgrade_Lightning_Update", false, 0f, 1.0f);
        });
        m_PayoffSequence.Insert(LIGHTNING_WAVE_INSERT_TIME, m_LightningWaveParticleSystem.transform.DOMove(m_LightningWaveEndPosition.position, LIGHTNING_WAVE_MOVEMENT_DURATION)
            .OnStart(() =>
            {
                m_LightningWaveParticleSystem.Play();
            }));
        m_PayoffSequence.InsertCallback(LIGHTNING_NOVA_INSERT_TIME, () =>
        {
            m_LightningNovaParticleSystem.Play();
        });
    }

    protected void UpdateOverlayShader()
    {
        // The null check lets Update run before InitializeMeter has cloned the material.
        if (m_CachedTachometerOverlayMaterial != null)
        {
            m_CachedTachometerOverlayMaterial.SetFloat(OVERLAY_SHADER_TOP_NAME, m_ShaderTopAnchor.position.y);
            m_CachedTachometerOverlayMaterial.SetFloat(OVERLAY_SHADER_BOTTOM_NAME, m_ShaderBottomAnchor.position.y);
        }
    }

    /// <summary>
    /// Enables and disables the tachometer's light on a loop
    /// </summary>
    protected void BlinkLight()
    {
        // One toggle per timer run, so at rest the light stays on for 0.55s and off for 0.55s.
        m_TachometerLight.enabled = !m_TachometerLight.enabled;
        m_TachometerLightTimer.Restart();
    }

    protected void SetPanelAlpha(float alpha)
    {
        Color color = m_FadeSprites[0].color;
        color.a = alpha;

        for (int i = 0; i < m_FadeSprites.Count; i++)
        {
            m_FadeSprites[i].color = color;
        }

        // The overlay material takes the same color, so it fades along with the sprites. This
        // needs InitializeMeter to have run first.
        m_CachedTachometerOverlayMaterial.color = color;
    }

    /// <summary>
    /// Set the blinking property for the tachometer's light
    /// </summary>
    /// <param name="active">If false, disables the light</param>
    protected void StartBlinking(bool active)
    {
        if (active)
        {
            m_TachometerLightTimer.Start(TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY);
        }
        else
        {
            m_TachometerLightTimer.Stop();
        }
    }

    /// <summary>
    /// Wrapper to update the tachometer needle's orientation around its axis
    /// to match the player's equipped boost level.
    /// </summary>
    /// <param name="ratio"></param>
    protected void UpdateNeedleRatio(float ratio)
    {
        // One ratio drives three things. At ratio 0 the cogs stop and the light blinks every
        // 0.55s. At ratio 1 the cogs play at 13.5 and the blink delay drops to 0.05s.
        m_NeedleDial.UpdateNeedleRatio(ratio);
        m_TachometerAnimation[TACHOMETER_ANIMATION_NAME].speed = ratio * RATIO_SPEED_GEAR_ROTATION_MULTIPLIER;
        m_TachometerLightTimer.StartTime = TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY - (ratio / 2f);
    }

    protected void PlaySFX()
    {
        // The boost sound plays 0.25s after the shake completes.
        DelayCall.BySeconds(DELAY_SFX_DURATION, () =>
        {
            AudioManager.Instance.PlaySFX("GGT2_PO_BoostStart");
        });
    }
}
