/*
 * Flies a transform around a looping path built from scene transforms. Load copies their positions
 * into a cached array. Activate, which needs that cache, builds a DOTween sequence that moves the
 * flyer along a Catmull-Rom curve through those points without end, optionally spinning it at the
 * same time. Deactivate, CleanUp and OnDestroy kill that sequence.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class AerialPathFollower : MonoBehaviour
{
    #region Constants
    protected const float NUM_ROTATIONS = 720f;
    #endregion

    #region Members
    [SerializeField]
    protected Transform m_Flyer = null;
    [SerializeField]
    protected bool m_RotateAlongTop = false;
    [SerializeField]
    protected PathMode m_PathMode;
    [SerializeField]
    protected List<Transform> m_Paths = null;
    protected Vector3[] m_CachedPoints;
    protected Sequence m_PathTween;
    [SerializeField]
    protected float m_TimeForFullCircle = 10.0f; //Time in seconds
#endregion

    // UNITY =====================
    protected void OnDestroy()
    {
        KillTweens();
    }

    // INTERFACE =================
    [ContextMenu("Load")]
    public void Load()
    {
        if (this.m_Paths != null)
        {
            this.m_CachedPoints = new Vector3[this.m_Paths.Count];
            for (int i = 0; i < this.m_Paths.Count; ++i)
            {
                this.m_CachedPoints[i] = this.m_Paths[i].position;
            }
        }
    }

    [ContextMenu("Activate")]
    public void Activate()
    {
        base.gameObject.SetActive(true);
        // Without a prior Load the object is enabled but nothing moves. Any previous sequence is
        // killed first so that repeated activations never stack tweens.
        if (this.m_CachedPoints != null && m_Flyer)
        {
            KillTweens();

            m_PathTween = DOTween.Sequence();
            m_PathTween.Append(this.m_Flyer.
    DOPath(this.m_CachedPoints, this.m_TimeForFullCircle, PathType.CatmullRom, this.m_PathMode).
    SetLookAt(0.02f, new Vector3(1f, 0f, 0f)).SetEase(Ease.Linear));

            if (this.m_RotateAlongTop)
            {
                // The spin is joined to the path tween so both take one lap: 720 degrees on local
                // Y, which is two full turns per lap, added to the current rotation.
                m_PathTween.Join(this.m_Flyer.DOLocalRotate(new Vector3(0, NUM_ROTATIONS, 0), this.m_TimeForFullCircle, RotateMode.FastBeyond360).
    SetRelative().SetEase(Ease.Linear));
            }

            m_PathTween.SetLoops(-1, LoopType.Restart);
        }
    }

    public void Deactivate()
    {
        KillTweens();

        base.gameObject.SetActive(false);
    }

    public void CleanUp()
    {
        KillTweens();
    }

    // IMPLEMENTATION ===========
    protected void KillTweens()
    {
        if (m_PathTween != null)
        {
            // Killing without completing leaves the flyer where it is, and clearing the reference
            // lets later calls skip the kill.
            m_PathTween.Kill(false);
            m_PathTween = null;
        }
    }
}
