/*
 * Shows a popup whose visual scales in with an elastic tween and offers store and close buttons.
 * OnViewLoaded copies the video renderer's material, refreshes the text, subscribes both buttons
 * and starts the tween. Update keeps the copied material's mask centre and size matched to the
 * renderer every frame. OnDestroy unsubscribes the buttons, kills the tween and destroys the
 * material copy.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TwoPlayersLockedPopupView : View
{
    private const float SHOW_DURATION = 1f;
    private const string MASK_POSITION_NAME = "_MaskCenter";
    private const string MASK_SIZE_NAME = "_MaskSize";

    [SerializeField]
    protected Transform m_Visual;

    [SerializeField]
    protected UIButton m_StoreButton;

    [SerializeField]
    protected UIButton m_CloseButton;

    [SerializeField]
    protected LocalizedText m_LocalizedText;

    [SerializeField]
    protected MeshRenderer m_TrialVideoRenderer;

    /// <summary>
    /// Copy made in OnViewLoaded, so mask writes in Update do not touch the shared material.
    /// </summary>
    protected Material m_TrialVideoRenderMaterial;

    private Tweener m_VisualTweener;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_StoreButton != null)
        {
            m_StoreButton.ButtonFiredResponse -= TriggerStore;
        }

        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse -= TriggerClose;
        }

        if (m_VisualTweener != null)
        {
            m_VisualTweener.Kill();
            // Stops the scale tween with the view and drops the reference.
            m_VisualTweener = null;
        }

        if (m_TrialVideoRenderMaterial != null)
        {
            Destroy(m_TrialVideoRenderMaterial);
        }
    }

    protected void Update()
    {
        if (m_TrialVideoRenderMaterial != null)
        {
            m_TrialVideoRenderMaterial.SetVector(MASK_POSITION_NAME, new Vector4(m_TrialVideoRenderer.transform.position.x, m_TrialVideoRenderer.transform.position.y, m_TrialVideoRenderer.transform.position.z, 0));
            // The mask size is the renderer's lossy x and y scale. A renderer scaled to (2, 0.5)
            // sends (2, 0.5, 1, 0).
            m_TrialVideoRenderMaterial.SetVector(MASK_SIZE_NAME, new Vector4(m_TrialVideoRenderer.transform.lossyScale.x, m_TrialVideoRenderer.transform.lossyScale.y, 1, 0));
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        m_TrialVideoRenderMaterial = new Material(m_TrialVideoRenderer.sharedMaterial);
        m_TrialVideoRenderer.sharedMaterial = m_TrialVideoRenderMaterial;

        m_LocalizedText.RefreshText();

        if (m_StoreButton != null)
        {
            m_StoreButton.ButtonFiredResponse += TriggerStore;
        }

        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse += TriggerClose;
        }

        ShowVisual();
    }

    protected void ShowVisual()
    {
        m_Visual.transform.localScale = Vector3.zero;
        // Starting from zero scale, the elastic ease overshoots and settles at full size over one
        // second.
        m_VisualTweener = m_Visual.DOScale(Vector3.one, SHOW_DURATION).SetEase(Ease.OutElastic);
    }

    protected void TriggerStore()
    {
        FlowManager.Instance.TriggerAction("CLOSE");
        // CLOSE is triggered first, so the popup is dismissed before the store is opened.
        FlowManager.Instance.TriggerAction("GO_TO_STORE");
    }

    protected void TriggerClose()
    {
        FlowManager.Instance.TriggerAction("CLOSE");
    }
}
