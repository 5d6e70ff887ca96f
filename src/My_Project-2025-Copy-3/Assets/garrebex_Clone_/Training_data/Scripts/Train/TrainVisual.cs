using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The model of a train (or of a wagon): its anchors, its animation, VFX and height controllers, its whistle and materials
/// </summary>
public class TrainVisual : MonoBehaviour
{
    public enum eTrainVisualAnchors
    {
        FRONT,
        BACK,
        CENTER,
        TOP,
        FRONT_GROUND_ANCHOR,
        BODY_ANIMATION_ANCHOR,
        FOLLOW_TARGET
    }

    #region Parameters
    [SerializeField]
    protected GameEnums.eTrainIDs m_TrainID;

    [SerializeField]
    protected TrainController.eTrainSize m_TrainSize = TrainController.eTrainSize.SMALL;

    [Header("Anchors")]
    [SerializeField]
    protected Transform m_FrontAnchor;
    [SerializeField]
    protected Transform m_BackAnchor;
    [SerializeField]
    protected Transform m_CenterAnchor;
    [SerializeField]
    protected Transform m_TopAnchor;
    [SerializeField]
    protected Transform m_FrontGroundAnchor;
    [SerializeField]
    protected Transform m_BodyAnimationAnchor;
    [SerializeField]
    protected Transform m_FollowTargetAnchor;

    [Header("Boost Anchors")]
    [SerializeField]
    protected Transform m_BoostAnchor;
    [SerializeField]
    protected Transform m_FireBoostLeftWheelAnchor;
    [SerializeField]
    protected Transform m_FireBoostRightWheelAnchor;

    [Header("Controllers")]
    [SerializeField]
    protected TrainVFXController m_TrainVFXController;
    [SerializeField]
    protected TrainAnimationController m_TrainAnimationController;
    [SerializeField]
    protected TrainHeightController m_TrainHeightController;
    [SerializeField]
    protected VehicleCameraTarget m_VehicleCameraTarget;

    [Header("Sound")]
    [SerializeField]
    protected AudioClip m_TrainSFXWhistle;

    [Header("Materials")]
    [SerializeField]
    protected List<Renderer> m_TrainRenderers;
    [SerializeField]
    protected Material m_TrainMaterial;
    #endregion

    #region Members
    protected Dictionary<eTrainVisualAnchors, Transform> m_TrainVisualAnchorsDictionary;
    protected Dictionary<GameEnums.eBoostTypes, Dictionary<TrainBoostVFX.eBoostAnchor, Transform>> m_BoostAnchorsDictionary;
    protected TrainController m_TrainController;
    protected float m_CurrentTrainVelocity;
    #endregion

    #region Properties
    public GameEnums.eTrainIDs TrainID { get { return m_TrainID; } }
    public TrainController.eTrainSize TrainSize { get { return m_TrainSize; } }

    public TrainVFXController TrainVFXController { get { return m_TrainVFXController; } }
    public TrainAnimationController TrainAnimationController { get { return m_TrainAnimationController; } }
    public TrainHeightController TrainHeightController { get { return m_TrainHeightController; } }
    public VehicleCameraTarget VehicleCameraTarget { get { return m_VehicleCameraTarget; } }

    public AudioClip TrainSFXWhistle { get { return m_TrainSFXWhistle; } }
    public Material TrainRenderersSharedMaterial { get { return m_TrainMaterial; } }

    public float CurrentTrainVelocity { get { return m_CurrentTrainVelocity; } set { m_CurrentTrainVelocity = value; } }

    public Dictionary<eTrainVisualAnchors, Transform> TrainVisualAnchorsDictionary
    {
        get
        {
            if (m_TrainVisualAnchorsDictionary == null)
            {
                m_TrainVisualAnchorsDictionary = new Dictionary<eTrainVisualAnchors, Transform>
                {
                    { eTrainVisualAnchors.FRONT, m_FrontAnchor },
                    { eTrainVisualAnchors.BACK, m_BackAnchor },
                    { eTrainVisualAnchors.CENTER, m_CenterAnchor },
                    { eTrainVisualAnchors.TOP, m_TopAnchor },
                    { eTrainVisualAnchors.FRONT_GROUND_ANCHOR, m_FrontGroundAnchor },
                    { eTrainVisualAnchors.BODY_ANIMATION_ANCHOR, m_BodyAnimationAnchor },
                    { eTrainVisualAnchors.FOLLOW_TARGET, m_FollowTargetAnchor },
                };
            }
            return m_TrainVisualAnchorsDictionary;
        }
    }

    // The boost anchors are the same whichever boost plays on the train
    public Dictionary<GameEnums.eBoostTypes, Dictionary<TrainBoostVFX.eBoostAnchor, Transform>> BoostAnchorsDictionary
    {
        get
        {
            if (m_BoostAnchorsDictionary == null)
            {
                var boostAnchors = new Dictionary<TrainBoostVFX.eBoostAnchor, Transform>
                {
                    { TrainBoostVFX.eBoostAnchor.DEFAULT, m_BoostAnchor },
                    { TrainBoostVFX.eBoostAnchor.FIRE_BOOST_LEFT_WHEEL, m_FireBoostLeftWheelAnchor },
                    { TrainBoostVFX.eBoostAnchor.FIRE_BOOST_RIGHT_WHEEL, m_FireBoostRightWheelAnchor },
                };

                m_BoostAnchorsDictionary = new Dictionary<GameEnums.eBoostTypes, Dictionary<TrainBoostVFX.eBoostAnchor, Transform>>();
                foreach (GameEnums.eBoostTypes boostType in System.Enum.GetValues(typeof(GameEnums.eBoostTypes)))
                {
                    m_BoostAnchorsDictionary[boostType] = boostAnchors;
                }
            }
            return m_BoostAnchorsDictionary;
        }
    }
    #endregion

    #region External Methods
    /// <summary>
    /// Starts the controllers of the visual; the train controller is null for a visual shown in the menus
    /// </summary>
    public void Init(TrainController trainController)
    {
        m_TrainController = trainController;

        if (m_TrainAnimationController != null)
        {
            m_TrainAnimationController.Init();
        }

        if (m_TrainHeightController != null)
        {
            m_TrainHeightController.Init();
        }

        if (m_TrainVFXController != null)
        {
            m_TrainVFXController.Init(this, trainController);
        }
    }

    public void Reset()
    {
        m_CurrentTrainVelocity = 0.0f;

        if (m_TrainAnimationController != null)
        {
            m_TrainAnimationController.Reset();
        }

        if (m_TrainHeightController != null)
        {
            m_TrainHeightController.Reset();
        }

        if (m_TrainVFXController != null)
        {
            m_TrainVFXController.Reset();
        }

        RevertMaterial();
    }

    /// <summary>
    /// Places the train's wagons behind it, one after the other, as they are shown in the menus
    /// </summary>
    public void InstantiateWagonsForMenus(GameEnums.eTrainIDs trainId)
    {
        List<string> wagonPaths;
        if (!GameConstants.TRAIN_IDS_TO_WAGON_PREFAB_PATH.TryGetValue(trainId, out wagonPaths))
        {
            return;
        }

        TrainVisual previousVisual = this;
        for (int i = 0; i < wagonPaths.Count; i++)
        {
            TrainVisual wagonVisual = Instantiate(Resources.Load<TrainVisual>(wagonPaths[i]), transform);
            wagonVisual.Init(null);
            wagonVisual.transform.rotation = previousVisual.transform.rotation;

            Vector3 frontOffset = wagonVisual.transform.position - wagonVisual.TrainVisualAnchorsDictionary[eTrainVisualAnchors.FRONT].position;
            wagonVisual.transform.position = previousVisual.TrainVisualAnchorsDictionary[eTrainVisualAnchors.BACK].position + frontOffset;

            previousVisual = wagonVisual;
        }
    }

    public Material DuplicateTrainMaterial()
    {
        return new Material(m_TrainMaterial);
    }

    public void SetTrainMaterial(Material material)
    {
        for (int i = 0; i < m_TrainRenderers.Count; i++)
        {
            m_TrainRenderers[i].sharedMaterial = material;
        }
    }

    public void RevertMaterial()
    {
        SetTrainMaterial(m_TrainMaterial);
    }
    #endregion
}
