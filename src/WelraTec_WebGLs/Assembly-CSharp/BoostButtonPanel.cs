/*
 * Drives a boost-level button panel. Init reads the character's current boost level, hides that
 * level's listed parts, sets the icon from the character's boost type, plays the level's OFF state
 * and makes the panel and boost material transparent. AnimateBoost swaps which parts are hidden,
 * plays the plain level state and starts a timer for that clip's length. Update ticks the timer so
 * DoOnAnimation then plays the ON state for the stored level. FadeBoostIn and FadeBoostOut tween
 * one alpha shared by all button renderers. AnimateBoost only reaches its ON state if Init has
 * run, because Init subscribes the timer callback.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoostButtonPanel : MonoBehaviour
{
    /// <summary>
    /// State names come from formatting a level into these templates, e.g. level 2 with the ON
    /// template gives "LV_2_ON", so the Animation component needs clips named exactly that way.
    /// </summary>
    protected const string BOOST_ANIMATION_STATE_OFF_TEMPLATE = "LV_{0}_OFF";
    protected const string BOOST_ANIMATION_STATE_DEFAULT_TEMPLATE = "LV_{0}";
    protected const string BOOST_ANIMATION_STATE_ON_TEMPLATE = "LV_{0}_ON";

    /// <summary>
    /// Indexed by boost level: entry N lists the objects to hide at level N. AnimateBoost indexes
    /// entry 0 and the requested level directly.
    /// </summary>
    [SerializeField] protected List<BoostSequenceManager.PartsToHide> m_PartsToHideByLevel;
    [SerializeField] protected List<AlriLix> m_BoostButtonRenderers;

    [SerializeField] protected AlriLix m_BoostIcon;
    [SerializeField] protected Animation m_Animation;
    [SerializeField] protected Renderer m_BoostRenderer;
    protected int m_NewLevel;
    protected int m_CurrentLevel;

    protected Timer m_AnimationTimer = new Timer(0f, false);
    protected Tweener m_FadeTween;

    protected void OnDestroy()
    {
        m_AnimationTimer.Stop();
        m_AnimationTimer.m_OnDone -= DoOnAnimation;
        if (m_FadeTween != null)
        {
            m_FadeTween.Kill();
            m_FadeTween = null;
        }
    }

    protected void Update()
    {
        m_AnimationTimer.Update();
    }

    public void Init(CharacterDatas.CharacterData characterData)
    {
        int boostLevel = characterData.CurrentBoostStat;
        m_CurrentLevel = boostLevel;
        // A level past the end of the list leaves every part visible instead of indexing out of
        // range.
        if (m_PartsToHideByLevel.Count > boostLevel)
        {
            for (int i = 0; i < m_PartsToHideByLevel[boostLevel].m_ToHide.Count; i++)
            {
                m_PartsToHideByLevel[boostLevel].m_ToHide[i].SetActive(false);
            }
        }
        m_BoostIcon.SwitchSprite(GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[characterData.CharacterId]]);

        m_Animation.Play(string.Format(BOOST_ANIMATION_STATE_OFF_TEMPLATE, boostLevel));
        // Each Init call adds one subscription, and OnDestroy removes one.
        m_AnimationTimer.m_OnDone += DoOnAnimation;
        SetPanelAlpha(0);
        // sharedMaterial changes the material used by every renderer that shares it. It stays
        // transparent until FadeBoostIn sets alpha 1.
        m_BoostRenderer.sharedMaterial.color = new Color(1, 1, 1, 0);
    }

    [ContextMenu("Play off")]
    public void PlayOff()
    {
        m_Animation.Play(string.Format(BOOST_ANIMATION_STATE_OFF_TEMPLATE, 1));
    }

    [ContextMenu("Play Default")]
    public void PlayDefault()
    {
        m_Animation.Play(string.Format(BOOST_ANIMATION_STATE_DEFAULT_TEMPLATE, 2));
    }

    public void AnimateBoost(int level)
    {
        // Level 0's parts are reactivated before the target level's are hidden, so an object in
        // both lists ends up hidden.
        for (int i = 0; i < m_PartsToHideByLevel[0].m_ToHide.Count; i++)
        {
            m_PartsToHideByLevel[0].m_ToHide[i].SetActive(true);
        }
        for (int i =0; i < m_PartsToHideByLevel[level].m_ToHide.Count; i++)
        {
            m_PartsToHideByLevel[level].m_ToHide[i].SetActive(false);
        }
        string animationString = string.Format(BOOST_ANIMATION_STATE_DEFAULT_TEMPLATE, level);
        m_Animation.Play(animationString);
        AudioManager.Instance.PlaySFX("GGT2_PO_BoostPiece", false, 0f, 1f);
        m_NewLevel = level;
        // The timer runs for exactly the clip's length, so DoOnAnimation plays the ON state as the
        // default clip ends.
        m_AnimationTimer.Start(m_Animation.GetClip(animationString).length);
    }

    public void FadeBoostIn(float duration)
    {
        string animationState = string.Format(BOOST_ANIMATION_STATE_OFF_TEMPLATE, m_CurrentLevel);
        m_Animation.Play(animationState);
        m_BoostRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
        SetPanelAlpha(0);
        // The getter reads the first renderer's alpha as the tween's current value, and
        // SetPanelAlpha writes every step to all renderers. The list therefore needs at least one
        // entry. Here the tween runs from 0, set just above, to 1 over duration seconds.
        m_FadeTween = DOTween.To(() => m_BoostButtonRenderers[0].color.a, SetPanelAlpha, 1, duration);
    }

    public void FadeBoostOut(float duration)
    {
        // Fades from whatever alpha the panel currently has. Only the tween stored last is the one
        // OnDestroy kills.
        m_FadeTween = DOTween.To(() => m_BoostButtonRenderers[0].color.a, SetPanelAlpha, 0, duration);
    }

    protected void SetPanelAlpha(float alpha)
    {
        // The first renderer's RGB is copied to all renderers, so only alpha is meant to differ
        // from it.
        Color color = m_BoostButtonRenderers[0].color;
        color.a = alpha;
        for (int i = 0; i < m_BoostButtonRenderers.Count; i++)
        {
            m_BoostButtonRenderers[i].color = color;
        }
    }

    /// <summary>
    /// Timer callback. m_NewLevel was set by AnimateBoost before the timer started.
    /// </summary>
    protected void DoOnAnimation()
    {
        string animationString = string.Format(BOOST_ANIMATION_STATE_ON_TEMPLATE, m_NewLevel);
        m_Animation.Play(animationString);
    }
}
