/*
 * Loads and unloads the race content as coroutines. Load additively loads the track scene chosen
 * from the game status, or a default, and queues async resource loads for two trains, their
 * visuals and their wagons. It then waits until all queued operations finish, instantiates and
 * wires everything, and fires the loading callback. Unload destroys the spawned trains and the
 * listed wagons, unloads the track scene, waits, then fires the unloading callback. Both
 * coroutines clear and reuse m_AsyncOperations as their wait list, and callers hook in through the
 * two public action fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneLoadingManager : MonoBehaviour
{
    /// <summary>
    /// Invoked once at the end of Load, after both trains and their wagons exist; a null field
    /// means no listener.
    /// </summary>
    public System.Action m_OnLoadingCompleted;
    public System.Action m_OnUnloadingCompleted;

    protected TrainController m_TrainControllerOne = null;
    public TrainController TrainControllerOne
    {
        get
        {
            return m_TrainControllerOne;
        }
    }

    protected TrainController m_TrainControllerTwo = null;
    public TrainController TrainControllerTwo
    {
        get
        {
            return m_TrainControllerTwo;
        }
    }

    /// <summary>
    /// Used whenever TrackData is null, in both Load and Unload, so the two pick the same scene
    /// name.
    /// </summary>
    protected readonly GameEnums.eTrackTypes DEFAULT_TRACK = GameEnums.eTrackTypes.FUNNEL_TUNNEL;

    /// <summary>
    /// Wagons that Unload destroys, walking from the end; OnDestroy empties these lists and sets
    /// them to null.
    /// </summary>
    protected List<Wagon> m_TrainOneWagons = new List<Wagon>();
    protected List<Wagon> m_TrainTwoWagons = new List<Wagon>();

    /// <summary>
    /// Every scene or resource operation the running coroutine must wait for;
    /// AreAllAsyncOperationDone polls it.
    /// </summary>
    protected List<AsyncOperation> m_AsyncOperations = new List<AsyncOperation>();

    protected void OnDestroy()
    {
        m_OnLoadingCompleted = null;
        m_OnUnloadingCompleted = null;

        m_TrainControllerOne = null;
        m_TrainControllerTwo = null;

        if (m_TrainOneWagons != null)
        {
            m_TrainOneWagons.Clear();
            m_TrainOneWagons = null;
        }

        if (m_TrainTwoWagons != null)
        {
            m_TrainTwoWagons.Clear();
            m_TrainTwoWagons = null;
        }

        if (m_AsyncOperations != null)
        {
            m_AsyncOperations.Clear();
            m_AsyncOperations = null;
        }
    }
    
    public IEnumerator Load()
    {
        // Cleared first so operations from an earlier Load or Unload are not waited on again.
        m_AsyncOperations.Clear();

        GameEnums.eTrackTypes trackSceneType = DEFAULT_TRACK;
        if (ApplicationServices.Instance.GameStatusService.TrackData != null)
        {
            trackSceneType = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;
        }

        //Load Track First & Always
        m_AsyncOperations.Add(SceneManager.LoadSceneAsync(GameConstants.TRACK_IDS_TO_SCENE_NAME[trackSceneType], LoadSceneMode.Additive));

        // Load Player One Train
        GameEnums.eTrainIDs trainOneID = GameEnums.eTrainIDs.LORVOLIA;
        // Player one defaults to LORVOLIA; when TrainData1 is unset, the matching collection entry
        // is written back so the status matches the train that gets spawned.
        GGTTrainDataItem trainOneData = ApplicationServices.Instance.GameStatusService.TrainData1;
        if (trainOneData != null)
        {
            trainOneID = trainOneData.TrainID;
        }
        else
        {
            ApplicationServices.Instance.GameStatusService.TrainData1 = ApplicationServices.Instance.GameStatusService.TrainCollection.FindById(trainOneID);
        }
        
        // Both trains use the same BasicTrain controller prefab; only the visual prefab depends on
        // the train id.
        ResourceRequest playerOneResourceRequest = Resources.LoadAsync<TrainController>("Prefabs/Trains/BasicTrain");
        m_AsyncOperations.Add(playerOneResourceRequest);

        ResourceRequest playerOneVisualResourceRequest = Resources.LoadAsync<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[trainOneID]);
        m_AsyncOperations.Add(playerOneVisualResourceRequest);

        List<ResourceRequest> playerOneWagonsResourceRequests = null;
        List<ResourceRequest> playerOneWagonsVisualResourceRequests = null;
        // Trains without a wagon entry leave both request lists null, and spawning then skips
        // wagons. A train with three wagon paths queues six requests: three BasicWagon loads and
        // three visuals, matched by index.
        if (GameConstants.TRAIN_IDS_TO_WAGON_PREFAB_PATH.ContainsKey(trainOneID))
        {
            List<string> trainWagons = GameConstants.TRAIN_IDS_TO_WAGON_PREFAB_PATH[trainOneID];
            playerOneWagonsResourceRequests = new List<ResourceRequest>(trainWagons.Count);
            playerOneWagonsVisualResourceRequests = new List<ResourceRequest>(trainWagons.Count);

            for (int i = 0; i < trainWagons.Count; i++)
            {
                ResourceRequest wagonResourceRequest = Resources.LoadAsync<Wagon>("Prefabs/Wagons/BasicWagon");
                playerOneWagonsResourceRequests.Add(wagonResourceRequest);
                m_AsyncOperations.Add(wagonResourceRequest);

                ResourceRequest wagonVisualResourceRequest = Resources.LoadAsync<TrainVisual>(trainWagons[i]);
                playerOneWagonsVisualResourceRequests.Add(wagonVisualResourceRequest);
                m_AsyncOperations.Add(wagonVisualResourceRequest);
            }
        }

        // Load Player Two Train
        GameEnums.eTrainIDs trainTwoID = GameEnums.eTrainIDs.LORVOLIA;
        // Same selection as player one, using TrainData2 and the same LORVOLIA default.
        GGTTrainDataItem trainTwoData = ApplicationServices.Instance.GameStatusService.TrainData2;
        if (trainTwoData != null)
        {
            trainTwoID = trainTwoData.TrainID;
        }
        else
        {
            ApplicationServices.Instance.GameStatusService.TrainData2 = ApplicationServices.Instance.GameStatusService.TrainCollection.FindById(trainTwoID);
        }

        ResourceRequest playerTwoResourceRequest = Resources.LoadAsync<TrainController>("Prefabs/Trains/BasicTrain");
        m_AsyncOperations.Add(playerTwoResourceRequest);

        ResourceRequest playerTwoVisualResourceRequest = Resources.LoadAsync<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[trainTwoID]);
        m_AsyncOperations.Add(playerTwoVisualResourceRequest);

        List<ResourceRequest> playerTwoWagonsResourceRequests = null;
        List<ResourceRequest> playerTwoWagonsVisualResourceRequests = null;
        if (GameConstants.TRAIN_IDS_TO_WAGON_PREFAB_PATH.ContainsKey(trainTwoID))
        {
            List<string> trainWagons = GameConstants.TRAIN_IDS_TO_WAGON_PREFAB_PATH[trainTwoID];
            playerTwoWagonsResourceRequests = new List<ResourceRequest>(trainWagons.Count);
            playerTwoWagonsVisualResourceRequests = new List<ResourceRequest>(trainWagons.Count);

            for (int i = 0; i < trainWagons.Count; i++)
            {
                ResourceRequest wagonResourceRequest = Resources.LoadAsync<Wagon>("Prefabs/Wagons/BasicWagon");
                playerTwoWagonsResourceRequests.Add(wagonResourceRequest);
                m_AsyncOperations.Add(wagonResourceRequest);

                ResourceRequest wagonVisualResourceRequest = Resources.LoadAsync<TrainVisual>(trainWagons[i]);
                playerTwoWagonsVisualResourceRequests.Add(wagonVisualResourceRequest);
                m_AsyncOperations.Add(wagonVisualResourceRequest);
            }
        }

        // Yields one frame at a time until every queued scene and resource operation reports done;
        // the .asset values read below depend on this.
        while (!AreAllAsyncOperationDone())
        {
            yield return null;
        }

        // Spawn and setup player one train
        m_TrainControllerOne = Instantiate(playerOneResourceRequest.asset) as TrainController;
        m_TrainControllerOne.transform.parent = transform;

        // The visual is parented to the controller's TrainVisualAnchor with zeroed local position
        // and rotation, so it sits exactly on the anchor.
        TrainVisual trainOneVisual = Instantiate(playerOneVisualResourceRequest.asset) as TrainVisual;
        trainOneVisual.transform.parent = m_TrainControllerOne.TrainVisualAnchor;
        trainOneVisual.transform.localPosition = Vector3.zero;
        trainOneVisual.transform.localEulerAngles = Vector3.zero;
        m_TrainControllerOne.TrainVisual = trainOneVisual;
        m_TrainControllerOne.TrainId = trainOneID;

        if (playerOneWagonsResourceRequests != null)
        {
            // The same index reads both request lists, which were filled together and have equal
            // length.
            for (int i = 0; i < playerOneWagonsResourceRequests.Count; i++)
            {
                Wagon wagon = Instantiate(playerOneWagonsResourceRequests[i].asset) as Wagon;
                wagon.transform.parent = transform;

                TrainVisual wagonVisual = Instantiate(playerOneWagonsVisualResourceRequests[i].asset) as TrainVisual;
                wagonVisual.transform.parent = wagon.TrainVisualAnchor;
                wagonVisual.transform.localPosition = Vector3.zero;
                wagonVisual.transform.localEulerAngles = Vector3.zero;

                wagon.TrainVisual = wagonVisual;
                // Each wagon gets a back reference to its controller and is registered on it,
                // while its transform is parented to this manager rather than to the train.
                wagon.TrainController = m_TrainControllerOne;
                m_TrainControllerOne.AddWagon(wagon);
            }
        }

        // Spawn and setup player two train
        m_TrainControllerTwo = Instantiate(playerTwoResourceRequest.asset) as TrainController;
        m_TrainControllerTwo.transform.parent = transform;

        TrainVisual trainTwoVisual = Instantiate(playerTwoVisualResourceRequest.asset) as TrainVisual;
        trainTwoVisual.transform.parent = m_TrainControllerTwo.TrainVisualAnchor;
        trainTwoVisual.transform.localPosition = Vector3.zero;
        trainTwoVisual.transform.localEulerAngles = Vector3.zero;
        m_TrainControllerTwo.TrainVisual = trainTwoVisual;
        m_TrainControllerTwo.TrainId = trainTwoID;

        if (playerTwoWagonsResourceRequests != null)
        {
            for (int i = 0; i < playerTwoWagonsResourceRequests.Count; i++)
            {
                Wagon wagon = Instantiate(playerTwoWagonsResourceRequests[i].asset) as Wagon;
                wagon.transform.parent = transform;

                TrainVisual wagonVisual = Instantiate(playerTwoWagonsVisualResourceRequests[i].asset) as TrainVisual;
                wagonVisual.transform.parent = wagon.TrainVisualAnchor;
                wagonVisual.transform.localPosition = Vector3.zero;
                wagonVisual.transform.localEulerAngles = Vector3.zero;

                wagon.TrainVisual = wagonVisual;
                wagon.TrainController = m_TrainControllerTwo;
                m_TrainControllerTwo.AddWagon(wagon);
            }
        }

        // RaceUtilities is loaded only when an instance exists, after both trains are built and
        // before the completion callback.
        if (RaceUtilities.Instance != null)
        {
            RaceUtilities.Instance.Load();
        }

        OnLoadingCompleted();
    }

    /// <summary>
    /// Expects a finished Load: both controllers are dereferenced and destroyed directly.
    /// </summary>
    public IEnumerator Unload()
    {
        //Unload spawned trains
        Destroy(m_TrainControllerOne.gameObject);
        Destroy(m_TrainControllerTwo.gameObject);

        //Unload train wagons
        if (m_TrainOneWagons != null)
        {
            // Walks from the last wagon to the first.
            for (int i = m_TrainOneWagons.Count - 1; i >= 0; i--)
            {
                Destroy(m_TrainOneWagons[i].gameObject);
            }
        }

        if (m_TrainTwoWagons != null)
        {
            for (int i = m_TrainTwoWagons.Count - 1; i >= 0; i--)
            {
                Destroy(m_TrainTwoWagons[i].gameObject);
            }
        }

        //Unload scene
        m_AsyncOperations.Clear();

        // The scene name is recomputed rather than stored, so it matches the loaded track only
        // while TrackData is unchanged since Load.
        GameEnums.eTrackTypes trackSceneType = DEFAULT_TRACK;
        if (ApplicationServices.Instance.GameStatusService.TrackData != null)
        {
            trackSceneType = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;
        }

        m_AsyncOperations.Add(SceneManager.UnloadSceneAsync(GameConstants.TRACK_IDS_TO_SCENE_NAME[trackSceneType]));

        while (!AreAllAsyncOperationDone())
        {
            yield return null;
        }

        OnUnloadCompleted();
    }

    /// <summary>
    /// Returns true for an empty list and stops scanning at the first unfinished operation.
    /// </summary>
    protected bool AreAllAsyncOperationDone()
    {
        bool done = true;

        for (int i = 0; i < m_AsyncOperations.Count; i++)
        {
            if (!(m_AsyncOperations[i].isDone))
            {
                done = false;
                break;
            }
        }

        return done;
    }

    #region Callbacks
    /// <summary>
    /// Null-checked, so loading completes even when no listener is set.
    /// </summary>
    protected void OnLoadingCompleted()
    {
        if (m_OnLoadingCompleted != null)
        {
            m_OnLoadingCompleted();
        }
    }

    protected void OnUnloadCompleted()
    {
        if (m_OnUnloadingCompleted != null)
        {
            m_OnUnloadingCompleted();
        }
    }
    #endregion
}
