/*
 * Shows a boost meter whose length depends on the train's boost stat and which drains over the
 * boost's duration. SetupMeter chooses how many zones are visible, moves the end marker, and gives
 * all colour sprites one shared runtime material copy. StartMeter then resets the shader bounds
 * and tweens the material's top position from the end marker to the edge marker while the sprites
 * fade in. StopMeter ends the tween at once, and HideMeter freezes it and fades out. Without a
 * prior SetupMeter there is no material copy, so StartMeter only fades.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A meter that represents the current boost amount/time left
/// </summary>
public class BoostMeter : MonoBehaviour 
{
    #region Hardcoded values

    private const float FADE_DURATION = 0.5f;
    /// <summary>
    /// The first zone is always shown; each boost stat point adds one more zone.
    /// </summary>
    private const int BASE_METER_ZONES = 1;

    #endregion

    #region Nested classes

    [System.Serializable]
    protected class MeterZone
    {
        public Transform m_ContainerSprite;
        public Transform m_ZoneLimit;
    }

    #endregion Nested classes

    #region Inspector

    [SerializeField]
    protected bool m_IsVertical = true;

    [SerializeField]
    protected List<MeterZone> m_MeterZones;

    [SerializeField]
    protected Transform m_MeterEndContainer;

    [SerializeField]
    protected Transform m_MeterEdgeContainer;

    [SerializeField]
    protected Transform m_MeterLeftWidthAnchor;

    [SerializeField]
    protected Transform m_MeterRightWidthAnchor;

    [SerializeField]
    protected List<AlriLix> m_Sprites;

    [SerializeField]
    protected List<AlriLix> m_ColorSprites;

    [SerializeField]
    protected AlriLix m_BoostIcon;

    #endregion Inspector

    #region Members

    /// <summary>
    /// Fill tween created by StartMeter, then paused, resumed or killed by the other methods.
    /// </summary>
    private Tweener m_BoostTweener;
    private Sequence m_FadeSequence;
    private MeterZone m_HighestUnlockedMeterZone;
    /// <summary>
    /// Runtime copy shared by every colour sprite, so one tween and one fade drive them all; this
    /// component destroys it.
    /// </summary>
    private Material m_MeterColorSharedMaterialCopy;

    #endregion Members

    #region MonoBehavior methods

    /// <summary>
    /// Kills running tweens so they stop writing to this object once it is gone, and destroys the
    /// runtime material, which Unity does not free along with the GameObject.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_BoostTweener != null)
        {
            m_BoostTweener.Kill();
        }

        if (m_FadeSequence != null)
        {
            m_FadeSequence.Kill();
        }

        if (m_MeterColorSharedMaterialCopy != null)
        {
            GameObject.Destroy(m_MeterColorSharedMaterialCopy);
        }

        m_HighestUnlockedMeterZone = null;
    }

    #endregion MonoBehavior methods

    #region Public methods

    public void Init()
    {
        // Starts hidden, with sprites disabled and alpha snapped to 0; before SetupMeter there is
        // no material copy, so only sprite alpha changes.
        SetEnabled(false);
        FadeVisual(0.0f, true);
    }

    public void SetupMeter(int boostStat, GameEnums.eTrainIDs trainId)
    {
        //Setup icon
        m_BoostIcon.SwitchSprite(GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[trainId]]);

        // Example: boostStat 2 with five zones shows zones 0 to 2 and makes zone 2 the highest; a
        // boostStat at or above the zone count shows all of them.
        int meterZones = BASE_METER_ZONES + boostStat;

        //Find the highest meter zone unlocked from the current player status
        //Make the other zone containers inactive to hide their sprites
        //+1 for base meter zone sprite
        m_HighestUnlockedMeterZone = m_MeterZones[0];
        // Later active zones overwrite earlier ones, so the loop ends with the last zone whose
        // index is below meterZones.
        for (int i = 0; i < m_MeterZones.Count; i++)
        {
            bool isZoneActive = i < meterZones;
            m_MeterZones[i].m_ContainerSprite.gameObject.SetActive(isZoneActive);
            m_HighestUnlockedMeterZone = isZoneActive ? m_MeterZones[i] : m_HighestUnlockedMeterZone;
        }

        //update meter end container (where the meter visual stops) to the highest unlocked meter zone end position
        m_MeterEndContainer.position = m_HighestUnlockedMeterZone.m_ZoneLimit.position;

        //Create a runtime material copy to animate
        m_MeterColorSharedMaterialCopy = new Material(m_ColorSprites[0].MeshRenderer.sharedMaterial);

        //Update all meter colour sprites to point to the same material copy
        for (int i = 0; i < m_ColorSprites.Count; i++)
        {
            // Writing the copy into sharedMaterial keeps the tween and fade from changing the
            // original material asset.
            m_ColorSprites[i].MeshRenderer.sharedMaterial = m_MeterColorSharedMaterialCopy;
        }
    }

    public void StartMeter(float duration)
    {
        // Reset finishes any earlier tween and restores the full fill bounds before the new tween
        // starts.
        Reset();

        SetEnabled(true);
        FadeVisual(1.0f);

        if (m_MeterColorSharedMaterialCopy != null)
        {
            // The tween moves the top bound onto the edge marker along the meter's axis, y when
            // vertical and x when horizontal.
            string shaderVariableToUpdate = m_IsVertical ? "_PositionTopVertical" : "_PositionTopHorizontal";
            float shaderValue = m_IsVertical ? m_MeterEdgeContainer.position.y : m_MeterEdgeContainer.position.x;
            m_BoostTweener = m_MeterColorSharedMaterialCopy.DOFloat(shaderValue, shaderVariableToUpdate, duration)
                                        .OnComplete(OnMeterDone);
        }
    }

    public void StopMeter()
    {
        SetEnabled(false);
        FadeVisual(0.0f, true);

        if (m_BoostTweener != null)
        {
            // Kill(true) completes the tween first, so the fill jumps to its end value and
            // OnMeterDone runs.
            m_BoostTweener.Kill(true);
        }
    }

    public void PauseMeter()
    {
        if (m_BoostTweener != null)
        {
            m_BoostTweener.Pause();
        }
    }

    public void ResumeMeter()
    {
        if (m_BoostTweener != null)
        {
            m_BoostTweener.Play();
        }
    }

    public void Reset()
    {
        if (m_BoostTweener != null)
        {
            m_BoostTweener.Kill(true);
        }

        //Reset all positions in shader material
        if (m_MeterColorSharedMaterialCopy != null)
        {
            // Vertical meters span from the end container (top) to the edge container (bottom),
            // with their width taken from the left and right anchors; horizontal meters swap the
            // axes.
            if (m_IsVertical)
            {
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionTopVertical", m_MeterEndContainer.position.y);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionBottomVertical", m_MeterEdgeContainer.position.y);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionTopHorizontal", m_MeterLeftWidthAnchor.position.x);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionBottomHorizontal", m_MeterRightWidthAnchor.position.x);
            }
            else
            {
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionTopVertical", m_MeterLeftWidthAnchor.position.y);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionBottomVertical", m_MeterRightWidthAnchor.position.y);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionTopHorizontal", m_MeterEndContainer.position.x);
                m_MeterColorSharedMaterialCopy.SetFloat("_PositionBottomHorizontal", m_MeterEdgeContainer.position.x);
            }
        }
    }

    public void HideMeter()
    {
        // Does nothing unless a tween exists; Kill(false) leaves the fill where it stopped, and
        // the sprites fade out but stay enabled.
        if (m_BoostTweener != null)
        {
            m_BoostTweener.Kill(false);  //keep last frame position
            FadeVisual(0.0f, false);
        }
    }

    #endregion Public methods

    #region Private/protected methods

    protected void FadeVisual(float targetAlpha, bool snap = false)
    {
        if (m_FadeSequence != null)
        {
            m_FadeSequence.Kill(true);  //Complete and kill the previous fade before starting a new one
        }

        // Snapping sets alpha at once on the sprites and on the material colour.
        if (snap)
        {
            for (int i = 0; i < m_Sprites.Count; i++)
            {
                m_Sprites[i].Alpha = targetAlpha;
            }

            if (m_MeterColorSharedMaterialCopy != null)
            {
                Color currentMeterColor = m_MeterColorSharedMaterialCopy.color;
                currentMeterColor.a = targetAlpha;
                m_MeterColorSharedMaterialCopy.color = currentMeterColor;
            }
        }
        else
        {
            m_FadeSequence = DOTween.Sequence();
            for (int i = 0; i < m_Sprites.Count; i++)
            {
                // Copied to a local so that each lambda captures its own sprite rather than the
                // shared loop index.
                AlriLix sprite = m_Sprites[i];
                m_FadeSequence.Join(DOTween.To(() => { return sprite.Alpha; }, x => sprite.Alpha = x, 
                                    targetAlpha, FADE_DURATION));
            }

            if (m_MeterColorSharedMaterialCopy != null)
            {
                // Joined tweens run in parallel, so every part fades together over 0.5 seconds.
                m_FadeSequence.Join(m_MeterColorSharedMaterialCopy.DOFade(targetAlpha, FADE_DURATION));
            }
        }
    }

    /// <summary>
    /// Only objects in m_Sprites are toggled.
    /// </summary>
    protected void SetEnabled(bool enabled)
    {
        for (int i = 0; i < m_Sprites.Count; i++)
        {
            m_Sprites[i].gameObject.SetActive(enabled);
        }
    }

    /// <summary>
    /// Completion callback for the fill tween; it also runs when Kill(true) completes the tween.
    /// </summary>
    protected void OnMeterDone()
    {
    }
    #endregion Private/protected methods
}
