/*
 * Switches between a left-only view, a right-only view and a split view by changing the viewport
 * rects of two player cameras and their screen FX cameras. Each FX camera always gets the same
 * rect as its player camera. SetScreenDivisionType records the current rects and then either snaps
 * at once (when the duration is 0) or sets target values and starts a timer. The timer's update
 * callback eases the rects toward the targets with OutExpo. Its done callback snaps to the exact
 * final layout and raises m_OnScreenDivisionDone. Init must run first, because it supplies the
 * cameras and wires the timer callbacks. Update ticks the timer.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using System;

/// <summary>
/// Class that allow to change the game division from one camera to two cameras
/// Change the CAMERA_*_SPLIT constants to customize the division
/// </summary>
public class ScreenDivisionController : MonoBehaviour
{
    /// <summary>
    /// The Screen Division Type
    /// </summary>
    public enum eScreenDivisionType
    {
        /// <summary>
        /// CAMERA_LEFT_ONLY and CAMERA_RIGHT_ONLY give one full-width view. BOTH_CAMERA splits the
        /// screen side by side.
        /// </summary>
        CAMERA_LEFT_ONLY,
        CAMERA_RIGHT_ONLY,
        BOTH_CAMERA
    }

    // Screen Split
    protected const float CAMERA_LEFT_SPLIT_X = 0.0f;
    /// <summary>
    /// The two halves are 0.5 wide each and meet at x = 0.5.
    /// </summary>
    protected const float CAMERA_LEFT_SPLIT_W = 0.5f;

    protected const float CAMERA_RIGHT_SPLIT_X = 0.5f;
    protected const float CAMERA_RIGHT_SPLIT_W = 0.5f;


    /// <summary>
    /// Raised on every snap, both for an immediate change and at the end of an eased one. CleanUp
    /// clears it.
    /// </summary>
    public Action m_OnScreenDivisionDone;


    protected Camera m_PlayerLeftCamera;
    protected Camera m_PlayerLeftScreenFXCamera;
    protected Camera m_PlayerRightCamera;
    protected Camera m_PlayerRightScreenFXCamera;

    protected static Ease m_EaseType = Ease.OutExpo;
    /// <summary>
    /// The ease function is built once from m_EaseType and reused by EaseManager.Evaluate on every
    /// timer update.
    /// </summary>
    protected static EaseFunction m_EaseFunction = EaseManager.ToEaseFunction(m_EaseType);

    /// <summary>
    /// Set at the start of a change, so CurrentDivision reports the target layout even while
    /// easing.
    /// </summary>
    protected eScreenDivisionType m_CurrentScreenDivision;
    /// <summary>
    /// Working copies of the rects taken in Init. Only x and width are changed, so y and height
    /// keep their values. Because Rect is a struct, each copy is edited and then assigned back to
    /// the cameras.
    /// </summary>
    protected Rect m_PlayerLeftCameraRect;
    protected Rect m_PlayerRightCameraRect;

    /// <summary>
    /// Zero duration until Start(easeDuration) gives it a real length.
    /// </summary>
    protected Timer m_ScreenDivisionTimer = new Timer(0.0f);

    /// <summary>
    /// Rect values captured when a change begins. They are the starting points of the lerp.
    /// </summary>
    protected float m_PreChangeCameraLeftViewportRectX;
    protected float m_PreChangeCameraLeftViewportRectW;
    protected float m_PreChangeCameraRightViewportRectX;
    protected float m_PreChangeCameraRightViewportRectW;

    /// <summary>
    /// End values of the lerp, set per division type.
    /// </summary>
    protected float m_TargetCameraLeftViewportRectX;
    protected float m_TargetCameraLeftViewportRectW;
    protected float m_TargetCameraRightViewportRectX;
    protected float m_TargetCameraRightViewportRectW;


    #region Propreties
    public eScreenDivisionType CurrentDivision => m_CurrentScreenDivision;
    #endregion


    #region MonoBehaviour functions
    protected void OnDestroy()
    {
        CleanUp();
    }

    protected void Update()
    {
        if (m_ScreenDivisionTimer != null)
        {
            m_ScreenDivisionTimer.Update();
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Initialize screen division with the cameras and set the left and right cameras to their default Rect
    /// </summary>
    /// <param name="playerLeftCamera">The player main camera</param>
    /// <param name="playerRightCamera">The player main camera</param>
    /// <param name="playerLeftScreenFXCamera">The player screen FX camera</param>
    /// <param name="playerRightScreenFXCamera">The player screen FX camera</param>
    public void Init(Camera playerLeftCamera, Camera playerRightCamera, Camera playerLeftScreenFXCamera, Camera playerRightScreenFXCamera)
    {
        m_PlayerLeftCamera = playerLeftCamera;
        m_PlayerRightCamera = playerRightCamera;

        m_PlayerLeftScreenFXCamera = playerLeftScreenFXCamera;
        m_PlayerRightScreenFXCamera = playerRightScreenFXCamera;


        // The cameras must be non-null here, or Init throws.
        m_PlayerLeftCameraRect = m_PlayerLeftCamera.rect;
        m_PlayerRightCameraRect = m_PlayerRightCamera.rect;

        // Set our timer
        m_ScreenDivisionTimer.IsHandlingPauseManager = true;
        // The update callback drives the ease, and the done callback lands on the exact final
        // layout.
        m_ScreenDivisionTimer.m_OnUpdate = OnScreenDivisionUpdate;
        m_ScreenDivisionTimer.m_OnDone = SnapCameraToCurrentDivision;
    }

    /// <summary>
    /// Clean-up this after use
    /// </summary>
    public void CleanUp()
    {
        m_OnScreenDivisionDone = null;
    }
    #endregion


    /// <summary>
    /// Change the Screen Division type by providing a eScreenDivisionType. If the easeDuration parameter is
    /// different than 0.0f, it will interpolate between current screen division to the targeted one
    /// </summary>
    /// <param name="screenDivisionType">The eScreenDivisionType type</param>
    /// <param name="easeDuration">The total duration of the easing (in seconds)</param>
    /// <param name="easeDurationForTimerOnly">Allow to skip the easing, using the provided easeDuration as a timer</param>
    public void SetScreenDivisionType(eScreenDivisionType screenDivisionType, float easeDuration, bool easeDurationForTimerOnly = false)
    {
        m_CurrentScreenDivision = screenDivisionType;
        // Stops any change still running before starting a new one.
        m_ScreenDivisionTimer.Stop();

        // Capturing the cameras' live rects means an interrupted ease continues from wherever it
        // stopped.
        m_PreChangeCameraLeftViewportRectX = m_PlayerLeftCamera.rect.x;
        m_PreChangeCameraLeftViewportRectW = m_PlayerLeftCamera.rect.width;

        m_PreChangeCameraRightViewportRectX = m_PlayerRightCamera.rect.x;
        m_PreChangeCameraRightViewportRectW = m_PlayerRightCamera.rect.width;

        // Only an exact zero snaps. In that case it applies the layout and raises the done
        // callback before returning.
        if (easeDuration == 0.0f)
        {
            SnapCameraToCurrentDivision();
        }
        else
        {
            // The eased path only enables cameras and never disables them. The outgoing camera
            // keeps rendering while it shrinks and is switched off by the final snap.
            switch (screenDivisionType)
            {
                case eScreenDivisionType.BOTH_CAMERA:
                    {
                        m_PlayerLeftCamera.enabled = true;
                        m_PlayerLeftScreenFXCamera.enabled = true;

                        m_PlayerRightCamera.enabled = true;
                        m_PlayerRightScreenFXCamera.enabled = true;

                        m_TargetCameraLeftViewportRectX = CAMERA_LEFT_SPLIT_X;
                        m_TargetCameraLeftViewportRectW = CAMERA_LEFT_SPLIT_W;

                        m_TargetCameraRightViewportRectX = CAMERA_RIGHT_SPLIT_X;
                        m_TargetCameraRightViewportRectW = CAMERA_RIGHT_SPLIT_W;
                        break;
                    }

                // For example, going from BOTH_CAMERA, the left camera grows from x 0, width 0.5
                // to width 1. The right camera slides from x 0.5, width 0.5 to x 1, width 0.
                case eScreenDivisionType.CAMERA_LEFT_ONLY:
                    {
                        m_PlayerLeftCamera.enabled = true;
                        m_PlayerLeftScreenFXCamera.enabled = true;

                        m_TargetCameraLeftViewportRectX = 0.0f;
                        m_TargetCameraLeftViewportRectW = 1.0f;

                        m_TargetCameraRightViewportRectX = 1.0f; // goes outside the screen
                        m_TargetCameraRightViewportRectW = 0.0f;
                        break;
                    }

                // The left camera collapses to width 0 at x 0, while the right camera moves to x 0
                // and widens to 1.
                case eScreenDivisionType.CAMERA_RIGHT_ONLY:
                    {
                        m_PlayerRightCamera.enabled = true;
                        m_PlayerRightScreenFXCamera.enabled = true;

                        m_TargetCameraLeftViewportRectX = 0.0f;
                        m_TargetCameraLeftViewportRectW = 0.0f;

                        m_TargetCameraRightViewportRectX = 0.0f;
                        m_TargetCameraRightViewportRectW = 1.0f;
                        break;
                    }
            }

            // When the start values equal the targets, every lerp returns the target. The rects
            // jump to the final layout on the first timer update, and the snap and done callback
            // follow after easeDuration.
            if (easeDurationForTimerOnly)
            {
                // This will guaranty that no ease will be perform, only wait for easeDuration
                m_PreChangeCameraLeftViewportRectX = m_TargetCameraLeftViewportRectX;
                m_PreChangeCameraLeftViewportRectW = m_TargetCameraLeftViewportRectW;

                m_PreChangeCameraRightViewportRectX = m_TargetCameraRightViewportRectX;
                m_PreChangeCameraRightViewportRectW = m_TargetCameraRightViewportRectW;
            }

            m_ScreenDivisionTimer.Start(easeDuration);
        }
    }

    protected void OnScreenDivisionUpdate()
    {
        // TimeSpent is passed as the elapsed time and StartTime as the duration. With OutExpo,
        // halfway in time gives 1 - 2^-5 ≈ 0.97, so most of the movement happens early.
        float ratio = EaseManager.Evaluate(m_EaseType, m_EaseFunction, m_ScreenDivisionTimer.TimeSpent, m_ScreenDivisionTimer.StartTime, 0.0f, 0.0f);


        // Mathf.Lerp clamps the ratio to 0..1.
        m_PlayerLeftCameraRect.x = Mathf.Lerp(m_PreChangeCameraLeftViewportRectX, m_TargetCameraLeftViewportRectX, ratio);
        m_PlayerLeftCameraRect.width = Mathf.Lerp(m_PreChangeCameraLeftViewportRectW, m_TargetCameraLeftViewportRectW, ratio);

        m_PlayerRightCameraRect.x = Mathf.Lerp(m_PreChangeCameraRightViewportRectX, m_TargetCameraRightViewportRectX, ratio);
        m_PlayerRightCameraRect.width = Mathf.Lerp(m_PreChangeCameraRightViewportRectW, m_TargetCameraRightViewportRectW, ratio);

        m_PlayerLeftCamera.rect = m_PlayerLeftCameraRect;
        m_PlayerLeftScreenFXCamera.rect = m_PlayerLeftCameraRect;
        m_PlayerRightCamera.rect = m_PlayerRightCameraRect;
        m_PlayerRightScreenFXCamera.rect = m_PlayerRightCameraRect;
    }

    /// <summary>
    /// Runs for both immediate and eased changes. An eased change therefore ends on the exact
    /// layout values, whatever its last eased frame produced.
    /// </summary>
    protected void SnapCameraToCurrentDivision()
    {
        SetScreenDivisionSnapValues();

        m_PlayerLeftCamera.rect = m_PlayerLeftCameraRect;
        m_PlayerLeftScreenFXCamera.rect = m_PlayerLeftCameraRect;

        m_PlayerRightCamera.rect = m_PlayerRightCameraRect;
        m_PlayerRightScreenFXCamera.rect = m_PlayerRightCameraRect;

        if (m_OnScreenDivisionDone != null)
        {
            m_OnScreenDivisionDone();
        }
    }

    /// <summary>
    /// Enables the shown cameras and disables the hidden ones, which the eased path leaves enabled.
    /// It also writes the final x and width into the working rects.
    /// </summary>
    private void SetScreenDivisionSnapValues()
    {
        switch (m_CurrentScreenDivision)
        {
            case eScreenDivisionType.BOTH_CAMERA:
                m_PlayerLeftCamera.enabled = true;
                m_PlayerLeftScreenFXCamera.enabled = true;

                m_PlayerRightCamera.enabled = true;
                m_PlayerRightScreenFXCamera.enabled = true;

                m_PlayerLeftCameraRect.x = CAMERA_LEFT_SPLIT_X;
                m_PlayerLeftCameraRect.width = CAMERA_LEFT_SPLIT_W;

                m_PlayerRightCameraRect.x = CAMERA_RIGHT_SPLIT_X;
                m_PlayerRightCameraRect.width = CAMERA_RIGHT_SPLIT_W;
                break;

            case eScreenDivisionType.CAMERA_LEFT_ONLY:
                m_PlayerLeftCamera.enabled = true;
                m_PlayerLeftScreenFXCamera.enabled = true;

                m_PlayerRightCamera.enabled = false;
                m_PlayerRightScreenFXCamera.enabled = false;

                m_PlayerLeftCameraRect.x = CAMERA_LEFT_SPLIT_X;
                m_PlayerLeftCameraRect.width = 1.0f;

                m_PlayerRightCameraRect.x = 1.0f;
                m_PlayerRightCameraRect.width = 0.0f;
                break;

            case eScreenDivisionType.CAMERA_RIGHT_ONLY:
                m_PlayerLeftCamera.enabled = false;
                m_PlayerLeftScreenFXCamera.enabled = false;

                m_PlayerRightCamera.enabled = true;
                m_PlayerRightScreenFXCamera.enabled = true;

                // The hidden left camera is collapsed to width 0 at the screen's left edge.
                m_PlayerLeftCameraRect.x = 0.0f;
                m_PlayerLeftCameraRect.width = 0.0f;

                m_PlayerRightCameraRect.x = 0.0f;
                m_PlayerRightCameraRect.width = 1.0f;
                break;
        }
    }
}
