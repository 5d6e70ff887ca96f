/*
 * Moves a vehicle's camera targets onto anchors on the train and later puts them back. The camera
 * controller in the scene services supplies four targets: follow, look-at, front and back.
 * AttachTargetsOnTrain reparents each target under its anchor and snaps it onto that anchor. It
 * first records the target's previous parent, and ReturnTargetsToInitialParents uses those parents
 * to restore it. The anchors and the VehicleCameraTarget must be assigned before attaching. In
 * AttachTargetsOnTrain only the front and back targets may be missing. The follow and look-at
 * targets are used without a check.
 */
using UnityEngine;

public class TrainCameraAnchorController : MonoBehaviour
{

    [SerializeField]
    protected VehicleBase m_VehicleBase;

    protected Transform m_FollowTargetAnchor;

    protected VehicleCameraTarget m_VehicleCameraTarget;

    protected Transform m_FrontTargetAnchor;

    protected Transform m_BackTargetAnchor;

    /// <summary>
    /// Parents recorded by AttachTargetsOnTrain. They stay null until it runs, and the restore
    /// skips any target whose parent is null.
    /// </summary>
    protected Transform m_InitialFollowTargetAnchor;
    protected Transform m_InitialLookAtTargetAnchor;
    protected Transform m_InitialFrontTargetAnchor;
    protected Transform m_InitialBackTargetAnchor;

    public Transform FollowTargetAnchor
    {
        get { return m_FollowTargetAnchor; }
        set { m_FollowTargetAnchor = value; }
    }

    /// <summary>
    /// The setter passes this controller's vehicle to the new target so it starts tracking the same
    /// vehicle. Assigning null leaves any previous target unchanged.
    /// </summary>
    public VehicleCameraTarget VehicleCameraTarget
    {
        get { return m_VehicleCameraTarget; }
        set
        {
            m_VehicleCameraTarget = value;

            if (m_VehicleCameraTarget != null)
                m_VehicleCameraTarget.VehicleBase = m_VehicleBase;
        }
    }

    public Transform FrontTargetAnchor
    {
        get
        {
            return m_FrontTargetAnchor;
        }
        set
        {
            m_FrontTargetAnchor = value;
        }
    }

    public Transform BackTargetAnchor
    {
        get
        {
            return m_BackTargetAnchor;
        }
        set
        {
            m_BackTargetAnchor = value;
        }
    }

    /// <summary>
    /// Needs m_FollowTargetAnchor and m_VehicleCameraTarget set beforehand. Reparented targets move
    /// with the train from then on.
    /// </summary>
    public void AttachTargetsOnTrain()
    {
        var followTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainFollowTarget(m_VehicleBase);
        // Saved before reparenting so ReturnTargetsToInitialParents can put the target back.
        m_InitialFollowTargetAnchor = followTargetTransform.parent;
        followTargetTransform.parent = m_FollowTargetAnchor;
        // Zero local position and rotation with unit scale make the target coincide exactly with
        // its new anchor.
        followTargetTransform.localPosition = Vector3.zero;
        followTargetTransform.localEulerAngles = Vector3.zero;
        followTargetTransform.localScale = Vector3.one;

        var lookAtTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainLookAtTarget(m_VehicleBase);
        m_InitialLookAtTargetAnchor = lookAtTargetTransform.parent;
        // The look-at target rides on the VehicleCameraTarget, which stays slightly ahead of the
        // vehicle, so the camera looks forward along the track.
        lookAtTargetTransform.parent = m_VehicleCameraTarget.transform;
        lookAtTargetTransform.localPosition = Vector3.zero;
        lookAtTargetTransform.localEulerAngles = Vector3.zero;
        lookAtTargetTransform.localScale = Vector3.one;

        Transform FrontAnchorTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainFrontAnchorTarget(m_VehicleBase);
        // Front and back targets are optional. When one is absent, its initial parent stays null
        // and the restore skips it.
        if (FrontAnchorTargetTransform != null)
        {
            m_InitialFrontTargetAnchor = FrontAnchorTargetTransform.parent;
            FrontAnchorTargetTransform.parent = m_FrontTargetAnchor;
            FrontAnchorTargetTransform.localPosition = Vector3.zero;
            FrontAnchorTargetTransform.localEulerAngles = Vector3.zero;
            FrontAnchorTargetTransform.localScale = Vector3.one;
        }
        Transform BackAnchorTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainBackAnchorTarget(m_VehicleBase);
        if (BackAnchorTargetTransform != null)
        {
            m_InitialBackTargetAnchor = BackAnchorTargetTransform.parent;
            BackAnchorTargetTransform.parent = m_BackTargetAnchor;
            BackAnchorTargetTransform.localPosition = Vector3.zero;
            BackAnchorTargetTransform.localEulerAngles = Vector3.zero;
            BackAnchorTargetTransform.localScale = Vector3.one;
        }
    }

    public void ReturnTargetsToInitialParents()
    {
        // Returns early when the scene services or camera controller are already gone, as can
        // happen while the scene is torn down.
        if (GameSceneServices.IsInstanceNull || GameSceneServices.Instance.GameCamerasController == null)
            return;

        var followTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainFollowTarget(m_VehicleBase);
        // Only the parent is restored. Because Unity keeps world position on a parent change, the
        // target stays where it was on the train until moved.
        if (followTargetTransform != null && m_InitialFollowTargetAnchor != null)
            followTargetTransform.parent = m_InitialFollowTargetAnchor;

        var lookAtTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainLookAtTarget(m_VehicleBase);
        if (lookAtTargetTransform != null && m_InitialLookAtTargetAnchor != null)
            lookAtTargetTransform.parent = m_InitialLookAtTargetAnchor;

        Transform FrontAnchorTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainFrontAnchorTarget(m_VehicleBase);
        if (FrontAnchorTargetTransform != null && m_InitialFrontTargetAnchor != null)
            FrontAnchorTargetTransform.parent = m_InitialFrontTargetAnchor;

        Transform BackAnchorTargetTransform = GameSceneServices.Instance.GameCamerasController.GetTrainBackAnchorTarget(m_VehicleBase);
        if (BackAnchorTargetTransform != null && m_InitialBackTargetAnchor != null)
            BackAnchorTargetTransform.parent = m_InitialBackTargetAnchor;
    }
}
