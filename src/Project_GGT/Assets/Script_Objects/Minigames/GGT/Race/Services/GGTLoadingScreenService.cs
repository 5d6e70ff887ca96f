/*
 * Shows and removes a loading screen prefab. Show raises FlowManager's loading flag, creates the
 * screen under this object if none exists and plays its Show. ShowFinished lowers the flag and
 * invokes m_OnLoadingScreenShown. Hide destroys the screen, re-enables the race's main light and
 * invokes m_OnLoadingScreenHidden.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LoadingScreenService : GGTService
{
    private const string LOADING_SCREEN = "Prefabs/Loading/GGTLoading";

    private GGTLoadingScreen m_GGTLoadingScreen;

    /// <summary>
    /// Local z position given to the screen under this object.
    /// </summary>
    private const float LOADING_SCREEN_DEPTH = -275f;
    public Action m_OnLoadingScreenShown;
    public Action m_OnLoadingScreenHidden;

    public override void Init()
    {
        base.Init();
    }

    public override void CleanUp()
    {
        base.CleanUp();
        m_OnLoadingScreenShown = null;
        m_OnLoadingScreenHidden = null;
    }

    public void Show()
    {
        FlowManager.Instance.IsLoading = true;

        LoadAssets();
        PlayAnimations();
    }

    public void Hide()
    {
        OnHidden();
    }

    private void LoadAssets()
    {
        // The instance is reused while it exists, so repeated Show calls load the prefab once.
        if (m_GGTLoadingScreen == null)
        {
            GGTLoadingScreen prefab = Resources.Load<GGTLoadingScreen>(LOADING_SCREEN);
            if (prefab != null)
            {
                m_GGTLoadingScreen = Instantiate<GGTLoadingScreen>(prefab);
                // Local position, rotation and scale are set after parenting so the screen sits at
                // a fixed offset from this object.
                m_GGTLoadingScreen.transform.parent = transform;
                m_GGTLoadingScreen.transform.localPosition = new Vector3(0f, 0f, LOADING_SCREEN_DEPTH);
                m_GGTLoadingScreen.transform.localEulerAngles = Vector3.zero;
                m_GGTLoadingScreen.transform.localScale = Vector3.one;
            }
        }
    }

    private void PlayAnimations()
    {
        m_GGTLoadingScreen.Show();
    }

    public void ShowFinished()
    {
        FlowManager.Instance.IsLoading = false;

        if (m_OnLoadingScreenShown != null)
        {
            m_OnLoadingScreenShown();
        }
    }

    private void OnHidden()
    {
        // The light and the destruction apply only to a live screen; the hidden callback is
        // invoked either way.
        if (m_GGTLoadingScreen != null)
        {
            RaceUtilities.Instance.AmbientLight.MainLight.gameObject.SetActive( true );

            m_GGTLoadingScreen.CleanUp();
            Destroy(m_GGTLoadingScreen.gameObject);
            m_GGTLoadingScreen = null;
        }

        if (m_OnLoadingScreenHidden != null)
        {
            m_OnLoadingScreenHidden();
        }
    }
}
