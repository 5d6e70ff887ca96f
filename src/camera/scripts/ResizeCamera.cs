/*
 * Fits an orthographic camera's height to the device screen, clamped between fixed pixel limits.
 * Awake records the camera's starting projection as a baseline, and then resizes if the component
 * is active. Toggling IsActive switches between resizing and restoring that baseline. The limits
 * are given for landscape, and Resize swaps them when the screen is taller than wide.
 */
using System;
using UnityEngine;

[Obsolete("This script should no longer be used. Use ScaleByDeviceScreenSize instead!")]
public class ResizeCamera : MonoBehaviour
{
    private static float DEFAULT_LANDSCAPE = 768;
    private static float DEFAULT_PORTRAIT = 1024;
    private static float MAX_HEIGHT = 768;
    private static float MAX_WIDTH = 1152;
    private static float MIN_HEIGHT = 640;
    private static float MIN_WIDTH = 960;
    private Camera m_Camera;
    private float m_ScreenHeight;
    private float m_ScreenWidth;
    private float m_TargetSize;
    private bool m_InitialCameraIsOrthographic = false;
    private float m_InitialCameraAspect = 1;
    private float m_InitialCameraSize = 1;
    [SerializeField]
    private bool m_IsActive = true;

    /// <summary>
    /// Setting true recomputes the size from the current Screen dimensions, and setting false
    /// restores the recorded projection.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return m_IsActive;
        }
        set
        {
            m_IsActive = value;
            if (m_IsActive)
                Resize();
            else
                Reset();
        }
    }

    private void Awake()
    {
        m_Camera = gameObject.GetComponent<Camera>();
        if (m_Camera != null)
        {
            SetOrthographicCamera(m_Camera.orthographic, m_Camera.aspect, m_Camera.orthographicSize);
            if (m_IsActive)
                Resize();
        }
        else
        {
            Debug.Log("gameObject must have a camera compomnent!");
        }
    }

    /// <summary>
    /// Records a new baseline and applies it at once. Any earlier resize is undone until Resize
    /// runs again through IsActive.
    /// </summary>
    public void SetOrthographicCamera(bool isOthographic, float aspect, float orthographicSize)
    {
        m_InitialCameraAspect = aspect;
        m_InitialCameraSize = orthographicSize;
        m_InitialCameraIsOrthographic = isOthographic;
        Reset();
    }

    private void Resize()
    {
        m_Camera.orthographic = true;
        m_ScreenWidth = Screen.width;
        m_ScreenHeight = Screen.height;
        // Uses the recorded camera aspect, not the screen's own ratio, for all width checks below.
        float aspect = m_InitialCameraAspect;
        float MinHeight = MIN_HEIGHT;
        float MaxWidth = MAX_WIDTH;
        float MaxHeight = MAX_HEIGHT;
        float MinWidth = MIN_WIDTH;
        float Default = DEFAULT_LANDSCAPE;
        float height = m_ScreenHeight;
        bool isPortrait = (m_ScreenHeight > m_ScreenWidth);
        if (isPortrait)
        {
            MinHeight = MIN_WIDTH;
            MaxWidth = MAX_HEIGHT;
            MaxHeight = MAX_WIDTH;
            MinWidth = MIN_HEIGHT;
            Default = DEFAULT_PORTRAIT;
        }
        // Aspects from 1.3 up to 1.34, or exactly 0.75, take the default height.
        bool is4by3Resolution = (aspect >= 1.3f && aspect < 1.34f) || aspect == 0.75f;
        if (is4by3Resolution)
        {
            m_TargetSize = Default;
        }
        else if (height <= MaxHeight)
        {
            if (height <= MinHeight)
            {
                m_TargetSize = MinHeight;
            }
            else
            {
                m_TargetSize = m_ScreenHeight;
            }
            if (m_TargetSize * aspect > MaxWidth)
            {
                m_TargetSize = MaxWidth / aspect;
            }
            if (m_TargetSize * aspect < MinWidth)
            {
                m_TargetSize = MinWidth / aspect;
            }
        }
        else
        {
            m_TargetSize = MaxHeight;
            if (m_TargetSize * aspect > MaxWidth)
            {
                m_TargetSize = MaxWidth / aspect;
            }
        }
        // The orthographic size is half the visible height.
        m_Camera.orthographicSize = m_TargetSize / 2.0f;
    }

    private void Reset()
    {
        if (m_Camera != null)
        {
            m_Camera.orthographicSize = m_InitialCameraSize;
            m_Camera.orthographic = m_InitialCameraIsOrthographic;
        }
    }
}
