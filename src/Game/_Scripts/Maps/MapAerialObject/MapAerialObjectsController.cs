/*
 * Spawns decorative flying objects over a map from a pool built once at startup. Awake creates one
 * hidden instance per inspector entry, then a repeating timer periodically starts idle objects
 * until the concurrent cap is reached. The pool and m_AerialData are parallel lists matched by
 * index, so an object and its flight settings share the same position i. StopAllAerialObjects
 * halts running flights and detaches the timer callback until StartSpawnTimer is called again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapAerialObjectsController : MonoBehaviour
{
    /// <summary>
    /// Maps each aerial kind to its Resources path; an entry whose kind is missing here makes the
    /// Awake lookup throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<MapAerialObject.eAerialObjects, String> AERIAL_OBJECT_PREFAB_PATH = new Dictionary<MapAerialObject.eAerialObjects, string>()
    {
        {MapAerialObject.eAerialObjects.FLYINGBIRD_RED, "Prefabs/Aerials/FlyingBird_Red"},
        {MapAerialObject.eAerialObjects.FLYINGBIRD_BLUE, "Prefabs/Aerials/FlyingBird_Blue"},
        {MapAerialObject.eAerialObjects.FLYINGBIRD_ORANGE, "Prefabs/Aerials/FlyingBird_Orange"},
        {MapAerialObject.eAerialObjects.ALBATROSS, "Prefabs/Aerials/Albatross"},
        {MapAerialObject.eAerialObjects.PIDGEON, "Prefabs/Aerials/Bird"},
        {MapAerialObject.eAerialObjects.SEAGULL, "Prefabs/Aerials/Seagull"},
        {MapAerialObject.eAerialObjects.STERNA, "Prefabs/Aerials/Sterna"},
        {MapAerialObject.eAerialObjects.HOT_AIR_BALLOON_1, "Prefabs/Aerials/HotAirBalloons 1"},
        {MapAerialObject.eAerialObjects.HOT_AIR_BALLOON_2, "Prefabs/Aerials/HotAirBalloons 2"},
        {MapAerialObject.eAerialObjects.HOT_AIR_BALLOON_3, "Prefabs/Aerials/HotAirBalloons 3"},
        {MapAerialObject.eAerialObjects.HOT_AIR_BALLOON_4, "Prefabs/Aerials/HotAirBalloons 4"},
    };

    /// <summary>
    /// Delays only the first spawn attempt after Awake; every later attempt waits DEFAULT_WAIT_TIME
    /// instead.
    /// </summary>
    [SerializeField] protected float FIRST_TIME_WAIT_TIME;
    [SerializeField] protected float DEFAULT_WAIT_TIME;
    /// <summary>
    /// With zero or a negative value the cap check in OnSpawnTimerDone never passes, so nothing
    /// ever flies.
    /// </summary>
    [SerializeField] protected int MAX_CONCURENT_FLYING_OBJECTS;
    /// <summary>
    /// Each entry yields exactly one pooled object, and its order here fixes that object's index in
    /// m_AerialObjects.
    /// </summary>
    [SerializeField] protected List<AerialData> m_AerialData = new List<AerialData>();

    protected List<MapAerialObject> m_AerialObjects = new List<MapAerialObject>();
    protected Timer m_SpawnAerialObjectTimer = new Timer(0, false);

    /// <summary>
    /// False after StopAllAerialObjects has stopped the timer, or while the timer is paused.
    /// </summary>
    public bool IsActive => m_SpawnAerialObjectTimer.IsStarted && !m_SpawnAerialObjectTimer.IsPaused;

    protected virtual void Update()
    {
        // The spawn timer is ticked from here each frame, so spawning relies on this component's
        // Update running.
        m_SpawnAerialObjectTimer.Update();
    }

    private void Awake()
    {
        for(int i = 0; i < m_AerialData.Count; i++)
        {
            // One instance is created per entry even when several entries share the same kind.
            MapAerialObject aerialObject = GameObject.Instantiate<MapAerialObject>(Resources.Load<MapAerialObject>(AERIAL_OBJECT_PREFAB_PATH[m_AerialData[i].AerialObject]));
            // worldPositionStays is true, so the instance keeps its prefab world pose under the
            // controller.
            aerialObject.transform.SetParent(transform, true);
            aerialObject.gameObject.SetActive(false);
            m_AerialObjects.Add(aerialObject);
        }

        // Started only after the pool is complete, so the callback never sees a partly filled
        // list.
        StartSpawnTimer(FIRST_TIME_WAIT_TIME);
    }

    public void StartSpawnTimer(float waitTime)
    {
        // Stopping first lets a call made while the timer is running restart it with the new wait.
        m_SpawnAerialObjectTimer.Stop();
        m_SpawnAerialObjectTimer.m_OnDone = OnSpawnTimerDone;
        m_SpawnAerialObjectTimer.IsHandlingPauseManager = true;
        m_SpawnAerialObjectTimer.Start(waitTime);
    }

    public void StopAllAerialObjects()
    {
        for(int i = 0; i < m_AerialObjects.Count; i++)
        {
            // The null check skips pooled objects destroyed elsewhere; only objects mid-flight are
            // stopped and hidden.
            if(m_AerialObjects[i] != null && m_AerialObjects[i].IsPlayingSequence)
            {
                m_AerialObjects[i].StopSequence();
                m_AerialObjects[i].gameObject.SetActive(false);
            }
        }

        m_SpawnAerialObjectTimer.Stop();
        // Spawning stays off from here until StartSpawnTimer reassigns the callback.
        m_SpawnAerialObjectTimer.m_OnDone = null;
    }

    protected virtual void OnSpawnTimerDone()
    {
        for(int i = 0; i < m_AerialObjects.Count; i++)
        {
            // The cap is recounted on each iteration and idle objects are tried in list order, so
            // earlier entries get priority; e.g. with cap 2 and only entry 2 playing, entry 0 is
            // started first.
            if(GetNumberOfPlayingAerialObjects() < MAX_CONCURENT_FLYING_OBJECTS && !m_AerialObjects[i].IsPlayingSequence)
            {
                // Flight settings come from the same index, relying on the parallel order built in
                // Awake.
                m_AerialObjects[i].PlaySequence(m_AerialData[i]);
            }
        }

        // Rearms the timer the same way StartSpawnTimer does, but with DEFAULT_WAIT_TIME, so spawn
        // attempts repeat until StopAllAerialObjects.
        m_SpawnAerialObjectTimer.Stop();
        m_SpawnAerialObjectTimer.m_OnDone = OnSpawnTimerDone;
        m_SpawnAerialObjectTimer.IsHandlingPauseManager = true;
        m_SpawnAerialObjectTimer.Start(DEFAULT_WAIT_TIME);
    }

    protected int GetNumberOfPlayingAerialObjects()
    {
        // A linear scan over the whole pool on every call.
        int count = 0;

        for (int i = 0; i < m_AerialObjects.Count; i++)
        {
            if (m_AerialObjects[i].IsPlayingSequence)
                count++;
        }

        return count;
    }

    [Serializable]
    public class AerialData
    {
        public MapAerialObject.eAerialObjects AerialObject => m_AerialObject;
        public bool IsInfintiePath => m_IsInfintiePath;
        public List<Transform> Waypoints => m_Waypoints;
        public Transform CenterPoint => m_ParentCenterPoint;
        public bool CreateClosedLoop => m_CreateClosedLoop;
        public bool RandomizeRotation => m_RandomizeRotation;
        public bool PreserveWordRotation => m_PreserveWorldRotation;

        [SerializeField] protected MapAerialObject.eAerialObjects m_AerialObject;
        [SerializeField] protected Transform m_ParentCenterPoint;
        [SerializeField] protected bool m_CreateClosedLoop;
        [SerializeField] protected bool m_IsInfintiePath;
        [SerializeField] protected bool m_RandomizeRotation = true;
        [SerializeField] protected bool m_PreserveWorldRotation;
        [SerializeField] protected List<Transform> m_Waypoints = new List<Transform>();
    }
}
