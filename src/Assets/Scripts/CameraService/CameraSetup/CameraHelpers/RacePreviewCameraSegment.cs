/*
 * Plays one preview camera move. Play tweens Ratio from 0 to 1 over the duration and ease taken
 * from the TimeBasedDollyCameraController. This moves m_Target along m_TargetCinemachinePath while
 * that controller moves its own dolly in step, and it also starts an animator state for the left
 * train's vehicle. When the tween completes, or when Skip is called, the white screen is shown.
 * Once it is shown, m_OnCompleted runs and the white screen is hidden at the end of the frame.
 * m_IsSkipping decides which path requests the white screen and whether the running tweens are
 * killed under it.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using System;
using System.Collections;

/// <summary>
/// Manage preview camera movement for one track segment (like from a tracker to another)
/// </summary>
public class RacePreviewCameraSegment : MonoBehaviour
{
    /// <summary>
    /// Invoked once the white screen is fully shown, after either a normal finish or a skip.
    /// CleanUp clears it.
    /// </summary>
    public Action m_OnCompleted;

    [SerializeField] protected TimeBasedDollyCameraController m_TimeBasedDollyCameraController;
    [SerializeField] protected CinemachinePathBase m_TargetCinemachinePath;
    [SerializeField] protected Transform m_Target;
    [SerializeField] protected string m_CameraAnimatorStateName = "PREVIEW_SEGMENT_ONE";

    /// <summary>
    /// int.MaxValue marks the hash as not computed yet, so the first read of CameraAnimatorStateInt
    /// hashes the state name.
    /// </summary>
    protected int m_CameraAnimatorStateInt = int.MaxValue;

    protected float m_Ratio;
    protected Tweener m_Tweener;
    /// <summary>
    /// Makes sure the dolly controller's own Init, which creates its end timer, runs only once
    /// across repeated Init calls.
    /// </summary>
    protected bool m_IsInit;
    protected bool m_IsSkipping;

    #region Property
    /// <summary>
    /// Ratio between 0 and 1 to evaluate CinemachinePath movement
    /// </summary>
    public float Ratio
    {
        get { return m_Ratio; }
        set
        {
            m_Ratio = value;
            if (m_TargetCinemachinePath != null && m_Target != null)
            {
                // Ratio is scaled to the path's full range. For example, with MaxPos 4, a ratio of
                // 0.5 evaluates position 2.
                m_Target.position = m_TargetCinemachinePath.EvaluatePosition(m_TargetCinemachinePath.MaxPos * m_Ratio);
            }
        }
        
    }

    /// <summary>
    /// Camera Animator State Int
    /// </summary>
    public int CameraAnimatorStateInt
    {
        get
        {
            if (m_CameraAnimatorStateInt == int.MaxValue)
            {
                m_CameraAnimatorStateInt = Animator.StringToHash(m_CameraAnimatorStateName);
            }

            return m_CameraAnimatorStateInt;
        }
    }
    #endregion

    #region MonoBehaviour functions
    protected void OnDestroy()
    {
        CleanUp();
    }
    #endregion

    /// <summary>
    /// Initialize camera to default values
    /// </summary>
    public void Init()
    {
        if (!m_IsInit)
        {
            m_TimeBasedDollyCameraController.Init();
            m_IsInit = true;
        }

        // Puts the target back at the start of the path.
        Ratio = 0.0f;

        if(m_TimeBasedDollyCameraController != null)
        {
            m_TimeBasedDollyCameraController.Reset();
        }

        m_IsSkipping = false;        
    }


    /// <summary>
    /// Reset the camera to beginning
    /// </summary>
    public void Reset()
    {
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }

        Ratio = 0.0f;

        if (m_TimeBasedDollyCameraController != null)
        {
            m_TimeBasedDollyCameraController.Reset();
        }

        m_IsSkipping = false;
    }

    /// <summary>
    /// Clean this camera segment after use
    /// </summary>
    public void CleanUp()
    {
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }
        m_OnCompleted = null;

        if (m_TimeBasedDollyCameraController != null)
        {
            m_TimeBasedDollyCameraController.CleanUp();
        }
    }


    /// <summary>
    /// Play the camera movement from Ratio 0 to Ratio 1
    /// </summary>
    public void Play()
    {
        if (m_Tweener != null)
        {
            // Killing any earlier tween first stops two tweens from writing Ratio at the same
            // time.
            m_Tweener.Kill();
        }

        Ratio = 0.0f;

        // Play Camera Animator State (Handheld Camera)
        VehicleBase vehicle = GameSceneServices.Instance.RaceController.TrainControllerLeft.Vehicle;
        // Plays the handheld animator state on the left train's vehicle only.
        GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(vehicle, CameraAnimatorStateInt);

        // Start Camera Movement
        m_Tweener = DOTween.To(() => Ratio, x => Ratio = x, 1.0f, m_TimeBasedDollyCameraController.Duration)
                        .SetEase(m_TimeBasedDollyCameraController.EaseType)
                        .OnComplete(OnCameraMovementDone);

        // The dolly tweens with the same duration and ease, so it moves in step with the target.
        m_TimeBasedDollyCameraController.Play();
    }

    /// <summary>
    /// Skip the dolly movement: show the white screen, then kill the tweeners once it is shown
    /// </summary>
    public void Skip()
    {
        // Set before anything else, so that OnCameraMovementDone stops requesting the white screen
        // and OnWhiteRendererShown kills the tweens.
        m_IsSkipping = true;

        // The show is only requested when the screen is hidden or hiding. If it is already showing
        // from a normal finish, the callback set there still runs and sees the skip flag.
        if (GameSceneServices.Instance.GameUIService.WhiteScreenController.CurrentStatus == WhiteScreenController.eWhiteScreenStatus.HIDDEN ||
            GameSceneServices.Instance.GameUIService.WhiteScreenController.CurrentStatus == WhiteScreenController.eWhiteScreenStatus.HIDING)
        {
            GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = OnWhiteRendererShown;
            GameSceneServices.Instance.GameUIService.WhiteScreenController.Show(Color.white, 0.25f, Ease.Linear, true);
        }

        // Dolly
        m_TimeBasedDollyCameraController.Skip();
    }


    /// <summary>
    /// Requests the white screen only on a normal finish, because Skip has already requested it
    /// when skipping.
    /// </summary>
    protected void OnCameraMovementDone()
    {
        if (!m_IsSkipping)
        {
            GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = OnWhiteRendererShown;
            GameSceneServices.Instance.GameUIService.WhiteScreenController.Show(Color.white, 0.25f, Ease.Linear, true);
        }
    }

    protected void OnWhiteRendererShown(bool isHidden, WhiteScreenController whiteScreenController)
    {
        // On a skip, both moves are frozen where they are, hidden under the white screen.
        if (m_IsSkipping)
        {
            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            m_TimeBasedDollyCameraController.KillTweener();
        }

        // Cleared so that later uses of the shared white screen do not call back into this
        // segment.
        GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = null;

        if (m_OnCompleted != null)
        {
            m_OnCompleted();
        }

        // Hides the white screen at the end of the current frame rather than straight away.
        StartCoroutine(HideWhiteScreenRendererOnNextFrame());
    }

    protected IEnumerator HideWhiteScreenRendererOnNextFrame()
    {
        yield return new WaitForEndOfFrame();

        GameSceneServices.Instance.GameUIService.WhiteScreenController.Hide(0.25f, Ease.Linear, true);
    }
}
