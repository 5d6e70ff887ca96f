/*
 * Scene-wide race setup that chooses between the normal and reversed lane sets and drives their
 * lifecycle, along with the race gate, the ambient light and the track VFX and SFX handlers. At
 * edit time, UpdateInfos rebuilds each lane's path order and then redistributes every
 * track-attached anchor to the lanes of matching direction that contain its path. BakeVisual and
 * SetEditorTrackDefinition walk the dynamic track meshes of the normal lanes. At run time,
 * Initialize or Load picks the current lane set from the game status, and the lookup and distance
 * helpers read only that set.
 */
using System;
using System.Collections.Generic;
using TelraTia.GoGoLorvolia.Benchmarks;
using UnityEngine;

[ExecuteInEditMode]
public class RaceUtilities : MonoBehaviour

    #region protected fields and properties

{
    static protected RaceUtilities m_Instance = null;
    /// <summary>
    /// Searches the scene only while the cache is empty, and rejects an object already marked
    /// destroyed so that a pending Destroy does not hand out a dying instance.
    /// </summary>
    static public RaceUtilities Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<RaceUtilities>();

                if (m_Instance != null && m_Instance.m_IsDestroyed)
                {
                    m_Instance = null;
                }
            }

            return m_Instance;
        }
    }

    static public bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    [SerializeField]
    protected List<RaceLane> m_RaceLanes = new List<RaceLane>();

    [SerializeField]
    protected List<RaceLane> m_ReversedRaceLanes = new List<RaceLane>();

    [SerializeField]
    protected List<RacePreviewCameraSegment> m_RacePreviewCameraSegments = new List<RacePreviewCameraSegment>();

    [SerializeField]
    protected CameraStateMachineController m_LeftCameraStateMachineController;
    [SerializeField]
    protected CameraStateMachineController m_RightCameraStateMachineController;

    [Header("VFX and Lighting")]
    [SerializeField]
    protected TrackVFXHandler m_TrackVFXHandler;
    [SerializeField]
    protected TrackSFXHandler m_TrackSFXHandler;
    [SerializeField]
    protected AmbientLightController m_AmbientLightController;

    [SerializeField]
    protected RaceGate m_RaceGate = null;

    [SerializeField]
    protected Transform m_ReversedRaceGateAnchor = null;

    [SerializeField]
    [Range(0.01f, 0.1f)]
    protected float m_EditorDefinition = 0.025f;
    [Range(0.01f, 0.1f)]
    [SerializeField]
    protected float m_TrackDefinitionSD = 0.05f;
    [Range(0.01f, 0.1f)]
    [SerializeField]
    protected float m_TrackDefinitionHD = 0.1f;

    /// <summary>
    /// Either m_RaceLanes or m_ReversedRaceLanes, picked by Initialize or Load. It is null until
    /// one of them runs, so GetRaceLane and the other lookups below need one of those calls first.
    /// </summary>
    protected List<RaceLane> m_CurrentRaceLanes;

    /// <summary>
    /// Guards the ambient light so it is initialised once, even if Initialize runs again.
    /// </summary>
    protected bool m_IsInitialized = false;
    protected bool m_RequiresBake = false;

    protected bool m_IsDestroyed = false;

    [SerializeField]
    protected List<GameObject> m_ReverseOnlyObjects = new List<GameObject>();

    #endregion
    
    #region public properties

    public CameraStateMachineController LeftCameraStateMachineController
    {
        get { return m_LeftCameraStateMachineController; }
    }

    public CameraStateMachineController RightCameraStateMachineController
    {
        get { return m_RightCameraStateMachineController; }
    }

    public List<RacePreviewCameraSegment> RacePreviewCameraSegments { get { return m_RacePreviewCameraSegments; } }

    public RaceGate RaceGate { get { return m_RaceGate; } }

    public AmbientLightController AmbientLight { get { return m_AmbientLightController; } }

    public bool RequiresBake
    {
        set { m_RequiresBake = value; }
        get { return m_RequiresBake; }
    }

    #endregion

    #region protected functions

    /// <summary>
    /// Lowers RequiresBake when it is set; it does no baking itself.
    /// </summary>
    private void WillSaveActiveScene()
    {
        if(m_RequiresBake)
        {
            m_RequiresBake = false;
        }
    }

    protected void OnDestroy()
    {
        m_IsDestroyed = true;
    }

    #endregion

    #region public functions

    public void Initialize()
    {
        if (m_AmbientLightController != null && !m_IsInitialized)
        {
            m_AmbientLightController.Initialize();
        }

        if (ApplicationServices.Instance.GameStatusService.IsReversed == false)
        {

            // In a normal-direction race every reverse-only object is switched off; in a reversed
            // race their active state is left as the scene has it.
            for (int i = 0; i < m_ReverseOnlyObjects.Count; i++)
            {
                m_ReverseOnlyObjects[i].SetActive(false);
            }
        }


        if (m_RaceGate != null)
        {
            // The gate copies the anchor's world position and rotation and its local scale before
            // Init, so Init runs with the gate already in its reversed place.
            if(ApplicationServices.Instance.GameStatusService.IsReversed && m_ReversedRaceGateAnchor != null)
            {
                m_RaceGate.transform.position = m_ReversedRaceGateAnchor.position;
                m_RaceGate.transform.eulerAngles = m_ReversedRaceGateAnchor.eulerAngles;
                m_RaceGate.transform.localScale = m_ReversedRaceGateAnchor.localScale;
            }

            m_RaceGate.Init();
        }

        if (m_TrackVFXHandler != null)
        {
            m_TrackVFXHandler.Initialize();
        }

        if (m_TrackSFXHandler != null)
        {
            m_TrackSFXHandler.Initialize();
        }

        m_CurrentRaceLanes = ApplicationServices.Instance.GameStatusService.IsReversed ? m_ReversedRaceLanes : m_RaceLanes;

        if (m_CurrentRaceLanes != null)
        {
            for ( int i = 0; i < m_CurrentRaceLanes.Count; ++i)
            {
                // Only the current lane set is initialised; lanes of the other direction are left
                // untouched.
                m_CurrentRaceLanes[i].Initialize();
            }
        }

        m_IsInitialized = true;
    }

    public void CleanUp()
    {
        // Marked first so the Instance getter rejects this object until Unity finishes destroying
        // it.
        m_IsDestroyed = true;

        if (m_AmbientLightController != null)
        {
            m_AmbientLightController.CleanUp();
        }

        if(m_RaceGate != null)
        {
            m_RaceGate.Cleanup();
        }

        if (m_TrackVFXHandler != null)
        {
            m_TrackVFXHandler.CleanUp();
        }

        if (m_TrackSFXHandler != null)
        {
            m_TrackSFXHandler.CleanUp();
        }

        m_Instance = null;

        GameObject.Destroy(gameObject);
    }

    public void Load()
    {
        #region Setting current race lane if not yet set
        // Load can run before Initialize, so it picks the lane set itself when none has been
        // chosen yet.
        if (m_CurrentRaceLanes == null)
        {
            m_CurrentRaceLanes = ApplicationServices.Instance.GameStatusService.IsReversed ? m_ReversedRaceLanes : m_RaceLanes;
        }
        #endregion

        if (m_CurrentRaceLanes != null)
        {
            for (int i = 0; i < m_CurrentRaceLanes.Count; ++i)
            {
                m_CurrentRaceLanes[i].Load();
            }
        }
    }

    public void Reset()
    {
        if (m_CurrentRaceLanes != null)
        {
            for (int i = 0; i < m_CurrentRaceLanes.Count; ++i)
            {
                m_CurrentRaceLanes[i].Reset();
            }
        }
    }

    /// <summary>
    /// Paths and distances of both lane sets are refreshed before the events are redistributed.
    /// UpdateTrackEventsLists matches events against AllTrackPaths, and SortEvents orders them by
    /// the new lap order.
    /// </summary>
    public void UpdateInfos()
    {
        for (int i = 0; i < m_RaceLanes.Count; ++i)
        {
            m_RaceLanes[i].UpdateInfo();
        }

        for (int i = 0; i < m_ReversedRaceLanes.Count; ++i)
        {
            m_ReversedRaceLanes[i].UpdateInfo();
        }

        UpdateTrackEventsLists(m_RaceLanes);
        UpdateTrackEventsLists(m_ReversedRaceLanes);
    }

    public void ResnapTrackAttachedAnchors()
    {
        List<TrackAttachedAnchor> anchors = TrackAttachedEventController.Instance.TrackAttachedAnchors;

        for (int i = 0; i < anchors.Count; ++i)
        {
            anchors[i].Resnap();
        }
    }

    /// <summary>
    /// For each normal lane, every dynamic mesh path passes its props through BakeProps, with one
    /// dictionary threaded through all meshes of that lane and a fresh one for each lane. ratio is
    /// the overall progress: with 2 lanes of 4 paths, lane 1 path 1 gives p = 0.5, t = 0.5 and
    /// ratio = 0.5 + 0.25 = 0.75.
    /// </summary>
    public void BakeVisual()
    {
        ClearMeshes();

        float ratio = 0f;

        for(int i = 0; i < m_RaceLanes.Count; ++i)
        {
            Dictionary<string, float> returnObj = new Dictionary<string, float>();

            for(int j = 0; j < m_RaceLanes[i].AllTrackPaths.Count; ++j)
            {
                DynamicMeshTrackPath trackPath = m_RaceLanes[i].AllTrackPaths[j] as DynamicMeshTrackPath;

                if(trackPath != null)
                {
                    DynamicTrackMesh mesh = trackPath.PathRenderer as DynamicTrackMesh;

                    if(mesh != null)
                    {
                        float p = 1f / (m_RaceLanes.Count);

                        float t = ((float)j + 1) / m_RaceLanes[i].AllTrackPaths.Count;

                        ratio = i * p + t * p;
                        returnObj = mesh.BakeProps(returnObj);
                        SaveMeshes(mesh);
                    }
                }
            }
        }
    }

    /// <summary>
    /// An index at or past the current lane count gives null.
    /// </summary>
    public RaceLane GetRaceLane(int index)
    {
        if(index < m_CurrentRaceLanes.Count)
        {
            return m_CurrentRaceLanes[index];
        }

        return null;
    }

    public T GetTrackAttachedEventComponent<T>(int raceLaneIndex) where T : TrackAttachedEventComponent
    {
        if(raceLaneIndex < m_CurrentRaceLanes.Count)
        {
            return m_CurrentRaceLanes[raceLaneIndex].GetTrackAttachedEventComponent<T>();
        }

        return null;
    }

    /// <summary>
    /// Fraction of the whole race covered, computed as distance over lap distance times lap count;
    /// for example, 750 over a 500 lap with 3 laps gives 0.5. Returns NaN when the lane is null or
    /// not in the current set.
    /// </summary>
    public float GetTrainRatioOnRace(float trainTotalDistance, RaceLane raceLane)
    {
        if (raceLane != null && m_CurrentRaceLanes.Contains(raceLane))
        {
            float raceDistace = raceLane.LapDistance * ApplicationServices.Instance.GameStatusService.LapCount;
            return trainTotalDistance / raceDistace;
        }

        return float.NaN;
    }

    /// <summary>
    /// The result is not wrapped per lap, so it passes 1 after the first lap: 750 over a 500 lap
    /// gives 1.5.
    /// </summary>
    public float GetTrainRatioOnLap(float trainTotalDistance, RaceLane raceLane)
    {
        if (raceLane != null && m_CurrentRaceLanes.Contains(raceLane))
        {
            return trainTotalDistance / raceLane.LapDistance;
        }

        return float.NaN;
    }

    public float GetRaceLaneTotalDistance(RaceLane raceLane)
    {
        if (raceLane != null && m_CurrentRaceLanes.Contains(raceLane))
        {
            return raceLane.LapDistance * ApplicationServices.Instance.GameStatusService.LapCount;
        }

        return float.NaN;
    }

    /// <summary>
    /// Applies the editor definition to the meshes of the normal lanes only; reversed lanes are not
    /// visited.
    /// </summary>
    public void SetEditorTrackDefinition()
    {
        for (int i = 0; i < m_RaceLanes.Count; ++i)
        {
            for (int j = 0; j < m_RaceLanes[i].AllTrackPaths.Count; ++j)
            {
                DynamicMeshTrackPath path = m_RaceLanes[i].AllTrackPaths[j] as DynamicMeshTrackPath;

                if (path != null)
                {
                    DynamicTrackMesh mesh = path.PathRenderer as DynamicTrackMesh;

                    if (mesh != null)
                    {
                        mesh.SetTrackDefinition(m_EditorDefinition);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each lane's event list from every anchor in TrackAttachedEventController. Each
    /// anchor is resnapped first, then added to every lane of the same direction whose paths
    /// contain its path, so an event on a shared path joins each such lane. Anchors that are not a
    /// TrackAttachedEvent, or that have no path, are skipped. Lanes are then sorted, and their
    /// start event is looked up from the sorted list.
    /// </summary>
    protected void UpdateTrackEventsLists(List<RaceLane> raceLanes)
    {
        if (raceLanes == null) return;

        for (int i = 0; i < raceLanes.Count; ++i)
        {
            raceLanes[i].ClearTrackEvents();
        }

        List<TrackAttachedAnchor> anchors = TrackAttachedEventController.Instance.TrackAttachedAnchors;

        for (int i = 0; i < anchors.Count; ++i)
        {
            anchors[i].Resnap();

            TrackAttachedEvent attachedEvent = anchors[i] as TrackAttachedEvent;

            if (attachedEvent != null && attachedEvent.TrackPath != null)
            {
                for (int j = 0; j < raceLanes.Count; ++j)
                {
                    if ((attachedEvent.IsReversed && raceLanes[j].IsReversed) ||
                        (!attachedEvent.IsReversed && !raceLanes[j].IsReversed))
                    {
                        if (raceLanes[j].AllTrackPaths.Contains(attachedEvent.TrackPath))
                        {
                            raceLanes[j].AddTrackEvent(attachedEvent);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < raceLanes.Count; ++i)
        {
            raceLanes[i].SortEvents();
            raceLanes[i].UpdateStartTrackEvent();
        }
    }

    #region Automation
    private void ClearMeshes()
    {
       
    }

    private void SaveMeshes(DynamicTrackMesh mesh)
    {
        
    }

    /// <summary>
    /// Saves the extrusion mesh of each entry under the given definition name, skipping null
    /// entries and entries without a renderer.
    /// </summary>
    static private void SaveMeshes(IList<DynamicTrackMesh.TrackMeshData> datas, string definitionName)
    {
        for (int i = 0; i < datas.Count; ++i)
        {
            DynamicTrackMesh.TrackMeshData data = datas[i];

            if (data != null && data.m_MeshExtrusionRenderer != null)
            {
                data.m_MeshExtrusionRenderer.SaveMesh(definitionName);
            }
        }
    }
    #endregion
    #endregion
}
