/*
 * Runs the 'Go' button panel for the start speed upgrade: a dial, a level icon, one notch per
 * meter zone, and lightning and spark effects. Init must run first. It settles the zone index,
 * sets up the dial and caps it at the end of the next zone, hides the notches of unlocked zones,
 * and makes the panel transparent until FadeBoostIn fades it in. DoUpgradeSequence shakes the
 * panel and knocks off the next notch while lightning plays. When the notch has faded, it chains
 * into DoRevAnimation, which raises the icon level and revs the needle up and back down. Both
 * sequences share m_FadeNotchSequence, which KillTween clears before each rebuild and on destroy.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller to interact with the 'Go' button panel
/// for the Start Speed (acceleration) upgrade sequence
/// </summary>
public class GoButtonPanel : MonoBehaviour
{
    private const float HIDE_NOTCH_FADE_DURATION = 0.5f;
    private const float PANEL_SHAKE_DURATION = 1.5f;
    private const int PANEL_SHAKE_VIBRATION = 20;

    private const float REV_UP_DURATION = 1f;
    private const float REV_DOWN_DURATION = 2f;

    /// <summary>
    /// Filled with a level number, so 3 gives "LV3".
    /// </summary>
    private const string ICON_BUTTON_LVL_TEMPLATE = "LV{0}";

    /// <summary>
    /// Start and end rotations handed to the dial's Init.
    /// </summary>
    private const float START_RATIO_ROTATION = 0f;
    private const float END_RATIO_ROTATION = 154f;

    /// <summary>
    /// Offsets in seconds from the start of the upgrade sequence. Since they are inserted rather
    /// than appended, the lightning plays during the 1.5s shake.
    /// </summary>
    private const float LIGHTNING_BOLT_INSERT_TIME = 0f;
    private const float LIGHTNING_WAVE_INSERT_TIME = 0.2f;
    private const float LIGHTNING_WAVE_MOVEMENT_DURATION = 0.75f;
    private const float LIGHTNING_NOVA_INSERT_TIME = 1f;
    private const float SPARKS_DURATION = 0.5f;

    /// <summary>
    /// One meter segment: its needle anchors, the notch sprite that Init hides for unlocked zones
    /// and the upgrade knocks off, and the anchor that notch flies to.
    /// </summary>
    [System.Serializable]
    protected class GoButtonPanelZone
    {
        public Transform ZoneStartAnchor;
        public Transform ZoneEndAnchor;
        public AlriLix NotchToHide;
        public GameObject NotchDisappearToAnchor;
    }

    [SerializeField]
    protected List<GoButtonPanelZone> m_GoMeterZones = null;
    [SerializeField]
    protected DialController m_Dial = null;
    [SerializeField]
    protected AlriLix m_ButtonIconSprite = null;
    [SerializeField]
    protected List<AlriLix> m_FadeSprites = null;
    [SerializeField]
    protected ParticleSystem m_StarBurstParticles = null;

    [Header("Upgrade Sequence Particle Systems")]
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

    /// <summary>
    /// Stays -1 until Init runs. After that it indexes the highest unlocked zone, and the zone at
    /// this value + 1 is the one being upgraded.
    /// </summary>
    protected int m_MaxAccelStat = -1;
    protected Sequence m_FadeNotchSequence;
    protected Tweener m_FadeTween;

    /// <summary>
    /// Initializes the panel with the maximum stat of acceleration the player 
    /// can unlock and upgrade
    /// </summary>
    /// <param name="maxAccelStat">Max acceleration stat</param>
    public void Init(int maxAccelStat)
    {
        m_MaxAccelStat = maxAccelStat;
        // Lowers the index by one when no zone exists past it. With 5 zones, a stat of 4 becomes
        // 3, so zone m_MaxAccelStat + 1 = 4 still exists.
        if (m_GoMeterZones.Count <= m_MaxAccelStat + 1)
        {
            m_MaxAccelStat--;
        }

        // Shows one above the index, so an index of 2 shows "LV3". DoRevAnimation later shows the
        // next level.
        m_ButtonIconSprite.SwitchSprite(string.Format(ICON_BUTTON_LVL_TEMPLATE, m_MaxAccelStat + 1));
        m_Dial.Init(m_GoMeterZones[0].ZoneStartAnchor.position, START_RATIO_ROTATION, END_RATIO_ROTATION);
        // Capping at the end anchor of the zone being upgraded keeps UpdateVelocity from pushing
        // the needle past that zone.
        m_Dial.RatioCap = m_Dial.CalculateRatioCap(m_GoMeterZones[m_MaxAccelStat + 1].ZoneEndAnchor);
        // Hides the notches of zones 0 to m_MaxAccelStat. The next zone's notch stays visible
        // until the upgrade knocks it off.
        for (int i = 0; i < m_MaxAccelStat + 1; i++)
        {
            m_GoMeterZones[i].NotchToHide.gameObject.SetActive(false);
        }

        // The panel starts invisible and FadeBoostIn brings it back.
        SetPanelAlpha(0f);
    }

    /// <summary>
    /// Begins the upgrade sequence
    /// </summary>
    public void DoUpgradeSequence()
    {
        // Killing first keeps a repeated call, or a running fade, from fighting over the same
        // sprites and transforms.
        KillTween();
        m_FadeNotchSequence = DOTween.Sequence();
        AudioManager.Instance.PlaySFX("GGT2_PO_TSShake");
        // Timeline: a 1.5s shake, then the notch moves to its anchor and fades to alpha 0 together
        // over 0.5s. The fade's OnComplete starts DoRevAnimation, which replaces this sequence.
        m_FadeNotchSequence
            .Append(transform.DOShakePosition(PANEL_SHAKE_DURATION, 1f, PANEL_SHAKE_VIBRATION, 90f, false, false)
                .SetEase(Ease.Linear)
                .OnComplete(() => 
                {
                    AudioManager.Instance.PlaySFX("GGT2_PO_TSPeiceOff");
                }))
            .Append(m_GoMeterZones[m_MaxAccelStat + 1].NotchToHide.transform.DOMove(m_GoMeterZones[m_MaxAccelStat + 1].NotchDisappearToAnchor.transform.position, HIDE_NOTCH_FADE_DURATION)
                .SetEase(Ease.Linear))
            .Join(DOTween.To(() => { return m_GoMeterZones[m_MaxAccelStat + 1].NotchToHide.Alpha; }, x => { m_GoMeterZones[m_MaxAccelStat + 1].NotchToHide.Alpha = x; }, 0f, HIDE_NOTCH_FADE_DURATION)
                .SetEase(Ease.Linear)
                .OnComplete(DoRevAnimation));

        // Insert times are absolute, so these effects overlap the shake instead of waiting for it.
        m_FadeNotchSequence.InsertCallback(LIGHTNING_BOLT_INSERT_TIME, () =>
        {
            m_LightningBoltParticleSystem.Play();
            AudioManager.Instance.PlaySFX("GGT2_StartSpeed_Upgrade_Lightning_Update", false, 0f, 1.0f);
        });
        m_FadeNotchSequence.Insert(LIGHTNING_WAVE_INSERT_TIME, m_LightningWaveParticleSystem.transform.DOMove(m_LightningWaveEndPosition.position, LIGHTNING_WAVE_MOVEMENT_DURATION)
            .OnStart(() =>
            {
                m_LightningWaveParticleSystem.Play();
            }));
        m_FadeNotchSequence.InsertCallback(LIGHTNING_NOVA_INSERT_TIME, () =>
        {
            m_LightningNovaParticleSystem.Play();
        });
    }

    public void DoRevAnimation()
    {
        AudioManager.Instance.PlaySFX("GGT2_PO_ButtonSparkles");
        m_StarBurstParticles.Play();
        // + 2 shows the level just gained, one above what Init displayed.
        m_ButtonIconSprite.SwitchSprite(string.Format(ICON_BUTTON_LVL_TEMPLATE, m_MaxAccelStat + 2));

        // Kills the finished notch sequence and any fade tween before the field is reused.
        KillTween();
        m_FadeNotchSequence = DOTween.Sequence();
        // The needle revs from 0 to 1 over 1s with InQuad ease, sparks play for 0.5s, and the
        // needle runs back to 0 linearly over 2s, for 3.5s in total.
        m_FadeNotchSequence
            .Append(DOTween.To(() => { return 0f; }, UpdateVelocity, 1f, REV_UP_DURATION)
                .SetEase(Ease.InQuad))
            .AppendCallback(() => 
            { 
                m_SparksParticleSystem.Play();
                AudioManager.Instance.PlaySFX("GGT2_Accel_Upgrade_Sparks_Update", false, 0f, 1.0f);
            })
            .AppendInterval(SPARKS_DURATION)
            .AppendCallback(() => { m_SparksParticleSystem.Stop(); })
            .Append(DOTween.To(() => { return 1f; }, UpdateVelocity, 0f, REV_DOWN_DURATION)
                .SetEase(Ease.Linear));
    }

    public void FadeBoostIn(float duration)
    {
        // Tweens from the first sprite's current alpha to 1, and SetPanelAlpha applies each value
        // to every fade sprite. The tween is stored so KillTween can stop it.
        m_FadeTween = DOTween.To(() => { return m_FadeSprites[0].color.a; }, SetPanelAlpha, 1f, duration);
    }

    protected void UpdateVelocity(float ratio)
    {
        // Maps 0..1 progress onto the dial's capped range, so a cap of 0.6 and progress 0.5 give
        // 0.3. The clamp keeps the result within 0 to the cap.
        ratio *= m_Dial.RatioCap;
        ratio = Mathf.Clamp(ratio, 0f, m_Dial.RatioCap);
        m_Dial.UpdateNeedleRatio(ratio);
    }

    protected void OnDestroy()
    {
        KillTween();
    }

    protected void KillTween()
    {
        if (m_FadeNotchSequence != null)
        {
            m_FadeNotchSequence.Kill();
            m_FadeNotchSequence = null;
        }

        if (m_FadeTween != null)
        {
            m_FadeTween.Kill();
            m_FadeTween = null;
        }
    }

    protected void SetPanelAlpha(float alpha)
    {
        // Color comes from the first sprite, so every fade sprite ends up with its RGB as well as
        // the new alpha. The list must not be empty.
        Color color = m_FadeSprites[0].color;
        color.a = alpha;

        for (int i = 0; i < m_FadeSprites.Count; i++)
        {
            m_FadeSprites[i].color = color;
        }
    }
}
