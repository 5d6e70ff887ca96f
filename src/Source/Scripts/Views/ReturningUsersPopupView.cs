/*
 * Shows a popup that refreshes its localized text on load, then grows its visual from zero scale
 * to full size over one second with an elastic ease.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class ReturningUsersPopupView : View
{
    //Consts
    private const float SHOW_DURATION = 1f;

    //Serialized fields
    [SerializeField]
    protected Transform m_Visual;
    [SerializeField]
    protected LocalizedText m_LocalizedText;

    //Private vars
    private Tweener m_VisualTweener;


    #region Implementation

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_VisualTweener != null)
        {
            // The tween is killed on destroy so it stops driving the visual's transform after the
            // view is gone.
            m_VisualTweener.Kill();
            m_VisualTweener = null;
        }
    }


    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_LocalizedText.RefreshText();
        ShowVisual();
    }
    #endregion

    #region Animations

    protected void ShowVisual()
    {
        m_Visual.transform.localScale = Vector3.zero;
        m_VisualTweener = m_Visual.DOScale(Vector3.one, SHOW_DURATION).SetEase(Ease.OutElastic);
    }

    #endregion

}
