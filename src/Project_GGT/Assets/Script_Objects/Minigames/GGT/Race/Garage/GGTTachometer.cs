/*
 * Drives a zoned rev meter made of a needle dial, a rotated overlay, a looping cog animation and a
 * blinking light. InitializeMeter must run first. It unlocks the first BASE_ZONES_COUNT plus
 * startingSpeedStat zones, caps the dial at the end of the highest unlocked zone, copies the
 * overlay material, and starts the animation and the blink timer. Each UpdateNeedleRatio call then
 * moves the needle and sets the animation speed and blink delay from the ratio. While the visual
 * is active, it also swaps the zone highlight and plays that zone's sound when the needle enters a
 * new zone. Update must tick the blink timer for the light to flash.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tachometer : MonoBehaviour {

    private const string OVERLAY_SHADER_TOP_NAME   = "_PositionTopVertical";
    private const string OVERLAY_SHADER_BOTTOM_NAME = "_PositionBottomVertical";
    private const string TACHOMETER_ANIMATION_NAME = "CogsLoop";

    private const float TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY = 0.55f;

    private const float START_RATIO_ROTATION = 0f;
    private const float END_RATIO_ROTATION = 180f;
    private const float FADE_DURATION = 0.5f;
    private const int BASE_ZONES_COUNT = 3;

    private const float RATIO_SPEED_GEAR_ROTATION_MULTIPLIER = 13.5f;

    /// <summary>
    /// Maps a zone index to the sound played on entering that zone; only indexes 1 to 7 have one,
    /// so zone 0 and any zone past 7 play nothing.
    /// </summary>
    private static readonly Dictionary<int, string> INDEX_TO_START_BOOST_SFX = new Dictionary<int, string>
    {
        {1, "GGT2_IG_StartBoostLight_1" },
        {2, "GGT2_IG_StartBoostLight_2" },
        {3, "GGT2_IG_StartBoostLight_3" },
        {4, "GGT2_IG_StartBoostLight_4" },
        {5, "GGT2_IG_StartBoostLight_5" },
        {6, "GGT2_IG_StartBoostLight_6" },
        {7, "GGT2_IG_StartBoostLight_7" }
    };

    [SerializeField] protected GameObject         m_TachometerVisualContainer;
    [SerializeField] protected List<MeterZone>    m_MeterZones;
    [SerializeField] protected AlriLix        m_NeedleSprite;
    [SerializeField] protected Transform          m_NeedleAnchor;
    [SerializeField] protected Transform          m_NeedlePointAnchor;
    [SerializeField] protected DialController     m_NeedleDial;
    [SerializeField] protected Transform          m_TachometerOverlay;
    [SerializeField] protected Renderer           m_TachometerOverlayRenderer;
    [SerializeField] protected Animation          m_TachometerAnimation;
    [SerializeField] protected Renderer           m_TachometerLight;
    [SerializeField, Header("TachometerShaderAnchors")] protected Transform m_ShaderTopAnchor;
    [SerializeField] protected Transform m_ShaderBottomAnchor;

    protected Material m_CachedTachometerOverlayMaterial;
    protected bool m_VisualActive;
    /// <summary>
    /// The highlight currently shown; UpdateNeedleRatio compares it with the current zone's
    /// highlight so highlights only toggle when the zone changes.
    /// </summary>
    protected GameObject m_PreviousHighlight;
    /// <summary>
    /// Dial ratio at the end anchor of the highest unlocked zone, the furthest the needle can
    /// reach.
    /// </summary>
    private float m_RatioCap;
    private DG.Tweening.Sequence m_FadeSequence;
    /// <summary>
    /// Ticked in Update; each time it finishes, BlinkLight flips the light and restarts it.
    /// </summary>
    protected Timer m_TachometerLightTimer = new Timer(TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY, autoCloseOnDone: false);
    /// <summary>
    /// Last zone unlocked by InitializeMeter; it bounds the zone search in GetCurrentMeterZone.
    /// </summary>
    private MeterZone m_HighestUnlockedMeterZone;

    public int CurrentZoneIndex
    {
        get { return m_MeterZones.IndexOf( GetCurrentMeterZone() ); }
    }

    public int HightestUnlockedZoneIndex
    {
        // Before InitializeMeter sets the field, or after OnDestroy clears it, this reports
        // BASE_ZONES_COUNT - 1, which is 2.
        get { return (m_HighestUnlockedMeterZone != null) ? m_MeterZones.IndexOf( m_HighestUnlockedMeterZone ) : BASE_ZONES_COUNT - 1; }
    }

    /// <summary>
    /// Kills the needle fade, destroys the material copy made in InitializeMeter and detaches
    /// BlinkLight from the timer.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Kill();
        }

        Destroy( m_CachedTachometerOverlayMaterial );

        m_HighestUnlockedMeterZone = null;
        m_TachometerLightTimer.Stop();
        m_TachometerLightTimer.m_OnDone -= BlinkLight;
    }

    protected void Update()
    {
        m_TachometerLightTimer.Update();
    }

    /// <summary>
    /// Returns the maximum ratioCap needed to complete the tachometer to the final step given the max rotation.
    /// </summary>
    /// <param name="startingSpeedStat"> How much stats to the starting base speed (label: "Starting Speed Level"). </param>
    public float InitializeMeter(int startingSpeedStat)
    {
        // Example: startingSpeedStat 2 gives 5, so zones 0 to 4 are unlocked and zone 4 becomes
        // the highest; a value of -3 or less unlocks none and leaves zone 0 from the line below.
        int startingZone = BASE_ZONES_COUNT + startingSpeedStat;
        m_HighestUnlockedMeterZone = m_MeterZones[0];
        for (int i = 0; i < m_MeterZones.Count; i++)
        {
            bool isZoneUnlocked = i < startingZone;
            m_HighestUnlockedMeterZone = isZoneUnlocked ? m_MeterZones[i] : m_HighestUnlockedMeterZone;

            if (isZoneUnlocked)
            {
                // Rewritten for each unlocked zone in order, so the overlay ends at the highest
                // unlocked zone's m_MaxRotation.
                m_TachometerOverlay.localEulerAngles = new Vector3( 0, 0, m_MeterZones[i].m_MaxRotation );
            }

            // All highlights are hidden here so that only zone 0's is shown after the loop.
            if (m_MeterZones[i].Highlight != null)
            {
                m_MeterZones[i].Highlight.SetActive( false );
            }
        }

        if(m_MeterZones[0] != null)
        {
            m_MeterZones[0].Highlight.SetActive(true);
            m_PreviousHighlight = m_MeterZones[0].Highlight;
        }

        // The dial starts at zone 0's start position and maps ratios onto 0 to 180 degrees.
        m_NeedleDial.Init(m_MeterZones[0].ZoneStartAnchor.position, START_RATIO_ROTATION, END_RATIO_ROTATION);
        // The cap is the dial ratio at the far end of the highest unlocked zone; it is handed to
        // the dial and returned to the caller.
        m_RatioCap = m_NeedleDial.CalculateRatioCap(m_HighestUnlockedMeterZone.ZoneEndAnchor);
        m_NeedleDial.RatioCap = m_RatioCap;

        // A copy of the shared material is assigned so the shader values below affect only this
        // renderer; OnDestroy destroys the copy.
        m_CachedTachometerOverlayMaterial = Instantiate( m_TachometerOverlayRenderer.sharedMaterial );
        m_TachometerOverlayRenderer.sharedMaterial = m_CachedTachometerOverlayMaterial;
        // The world-space heights of the two anchors are fed to the overlay shader as its top and
        // bottom bounds.
        m_CachedTachometerOverlayMaterial.SetFloat( OVERLAY_SHADER_TOP_NAME, m_ShaderTopAnchor.position.y );
        m_CachedTachometerOverlayMaterial.SetFloat( OVERLAY_SHADER_BOTTOM_NAME, m_ShaderBottomAnchor.position.y );

        m_TachometerAnimation.Play(TACHOMETER_ANIMATION_NAME);

        // Removing before adding keeps BlinkLight subscribed once even if InitializeMeter runs
        // again.
        m_TachometerLightTimer.m_OnDone -= BlinkLight;
        m_TachometerLightTimer.m_OnDone += BlinkLight;
        m_TachometerLightTimer.Start();

        return m_RatioCap;
    }

    public void Reset()
    {
        HideVisual();
        UpdateNeedleRatio(START_RATIO_ROTATION);
    }

    public void UpdateNeedleRatio(float ratio)
    {
        m_NeedleDial.UpdateNeedleRatio(ratio);

        // Cog animation speed grows with the ratio: 0.5 gives 6.75, and 0 halts the loop.
        m_TachometerAnimation[TACHOMETER_ANIMATION_NAME].speed = ratio * RATIO_SPEED_GEAR_ROTATION_MULTIPLIER;
        // The blink delay shrinks as the ratio rises: 0 gives 0.55, 0.5 gives 0.3, and 1 gives
        // 0.05.
        m_TachometerLightTimer.StartTime = TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY - ratio/2f;

        if (m_VisualActive == true)
        {
            MeterZone currentZone = GetCurrentMeterZone();
            
            if (currentZone != null && currentZone.Highlight != null)
            {
                // The old highlight is hidden only when the needle has moved into a zone with a
                // different highlight.
                if (m_PreviousHighlight != null && m_PreviousHighlight != currentZone.Highlight)
                {
                    m_PreviousHighlight.SetActive(false);
                }

                if (currentZone.Highlight != m_PreviousHighlight)
                {
                    currentZone.Highlight.SetActive(true);
                    m_PreviousHighlight = currentZone.Highlight;

                    // The sound plays on any zone change, downward as well as upward, for zone
                    // indexes 1 to 7.
                    int zoneIndex = m_MeterZones.IndexOf(currentZone);
                    
                    if (INDEX_TO_START_BOOST_SFX.ContainsKey(zoneIndex) == true)
                    {
                        AudioManager.Instance.PlaySFX(INDEX_TO_START_BOOST_SFX[zoneIndex]);   
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The fade and the light timer are paused only once ShowVisual has created a fade sequence;
    /// Resume mirrors this.
    /// </summary>
    public void Pause()
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Pause();
            m_TachometerLightTimer.Pause();
        }
    }

    public void Resume()
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Play();
            m_TachometerLightTimer.Resume();
        }
    }

    /// <summary>
    /// Stores the flag read by ShowVisual and by the highlight logic in UpdateNeedleRatio, then
    /// shows the container and starts the blink at the default delay, or hides it and stops the
    /// blink.
    /// </summary>
    public void SetVisualActive(bool active)
    {
        m_VisualActive = active;

        m_TachometerVisualContainer.SetActive( m_VisualActive );

        if (active == true)
        {
            m_TachometerLightTimer.Start(TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY);
        }
        else
        {
            m_TachometerLightTimer.Stop();
        }
    }

    /// <summary>
    /// Reapplies the stored visibility flag and replaces any running fade with a new one that takes
    /// the needle from alpha 0 to 1 over 0.5.
    /// </summary>
    public void ShowVisual()
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Kill();
        }

        m_TachometerVisualContainer.SetActive( m_VisualActive );

        if (m_VisualActive == true)
        {
            m_TachometerLightTimer.Start(TACHOMETER_LIGHT_DEFAULT_BLINK_DELAY);
        }
        else
        {
            m_TachometerLightTimer.Stop();
        }

        m_FadeSequence = DOTween.Sequence();
        m_NeedleSprite.Alpha = 0f;
        m_FadeSequence.Join( DOTween.To( () => m_NeedleSprite.Alpha, x => m_NeedleSprite.Alpha = x, 1, FADE_DURATION ) ); 
    }

    /// <summary>
    /// Hides the container and needle whatever m_VisualActive holds; the flag is left unchanged, so
    /// a later ShowVisual restores the earlier state.
    /// </summary>
    public void HideVisual()
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Kill();
        }

        m_TachometerVisualContainer.SetActive( false );
        m_TachometerLightTimer.Stop();
        m_NeedleSprite.Alpha = 0;
    }

    /// <summary>
    /// Returns the index of the zone the needle is in, or -1 when the needle anchor's local
    /// rotation equals zero, meaning the needle sits at its start.
    /// </summary>
    public int OnMeterLock()
    {
        int unlockedZoneIndex = 0;

        MeterZone currentZone = GetCurrentMeterZone();
        if (currentZone != null)
        {
            unlockedZoneIndex = m_MeterZones.IndexOf( currentZone );
        }

        if (m_NeedleAnchor.localEulerAngles == Vector3.forward * START_RATIO_ROTATION)
        {
            unlockedZoneIndex = -1;
        }

        return unlockedZoneIndex;
    }

    /// <summary>
    /// Walks zones from 0 up to the highest unlocked one and keeps the last whose start anchor's
    /// dial ratio is at or below the needle point's, stopping at the first zone not reached.
    /// Example: a needle ratio of 0.4 with zone starts at 0, 0.2 and 0.5 gives zone 1. Zone 0 is
    /// returned even when the needle has not reached it.
    /// </summary>
    protected MeterZone GetCurrentMeterZone()
    {
        MeterZone highestZone = m_MeterZones[ 0 ];
        float ratioCap = m_NeedleDial.CalculateRatioCap( m_NeedlePointAnchor );
        int highestZoneIndex = m_MeterZones.IndexOf( m_HighestUnlockedMeterZone );

        for (int i = 0, count = highestZoneIndex; i <= count; ++i)
        {
            MeterZone zone = m_MeterZones[ i ];
            float zoneCap = m_NeedleDial.CalculateRatioCap( zone.ZoneStartAnchor );
            if (ratioCap >= zoneCap)
            {
                highestZone = zone;
            }
            else
            {
                break;
            }
        }

        return highestZone;
    }

    /// <summary>
    /// Toggles the light renderer and restarts the timer, so the light keeps flashing at the delay
    /// last set from the ratio.
    /// </summary>
    protected void BlinkLight()
    {
        m_TachometerLight.enabled = !m_TachometerLight.enabled; 
        m_TachometerLightTimer.Restart();
    }

    /// <summary>
    /// Set up in the inspector; m_MaxRotation is the overlay z rotation used when this zone is the
    /// highest unlocked.
    /// </summary>
    [System.Serializable]
    protected class MeterZone {
        public Transform ZoneStartAnchor;
        public Transform ZoneEndAnchor;
        public GameObject Highlight;
        public float m_MaxRotation;
    }
}
