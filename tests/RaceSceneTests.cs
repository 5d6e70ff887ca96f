using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The race scene, entered as the menus enter it: the VS loading screen, then GO_TO_GAMESCENE -> GameSceneView, whose
// track scene loads empty here; the test lays out what it would hold (the race's services, two lanes of rails with
// their start and lap events, the cameras' dolly tracks) when it loads.
public class RaceSceneTests : EngineTest
{
    internal static FlowManager Flow { get { return FlowManager.Instance; } }

    // Boots the game as the player does, up to the application services.
    internal static void Boot()
    {
        EngineHost.Boot("Boot", BootScene.Build);
        for (int i = 0; i < 3000 && ApplicationServices.IsInstanceNull; i++) EngineHost.Frame();
        Assert.False(ApplicationServices.IsInstanceNull);
        for (int i = 0; i < 3000 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++) EngineHost.Frame();
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.False(ApplicationServices.IsInstanceNull, "application services kept across scenes");
    }

    // A train's visual prefab holds the id of its train.
    static void TrainVisualPrefab(GameEnums.eTrainIDs id)
    {
        RaceLayout.Set(Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[id]), "m_TrainID", id);
    }

    // A track event on a path, with the components it fires.
    static void Event(GameObject lane, string name, TrackPath path, float ratio, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(lane.transform, false);
        var trackEvent = go.AddComponent<TrackAttachedEvent>();
        trackEvent.m_TrackPath = path;
        trackEvent.m_RatioOnPath = ratio;
        foreach (Type type in components)
        {
            trackEvent.TrackAttachedEventComponents.Add((TrackAttachedEventComponent)go.AddComponent(type));
        }
    }

    // One lane: a closed lap of four paths (two straights, 100 units unless a test asks for longer, joined by two
    // 40-unit turns, longer than a fast train goes in a frame: the next path is looked up from where the train
    // stood), the start and the lap line at its beginning.
    static RaceLane Lane(GameObject track, string name, float z, float straight)
    {
        // Built inactive, as a scene loads: the paths wake with their ids set.
        var lane = new GameObject(name);
        lane.SetActive(false);
        lane.transform.SetParent(track.transform, false);
        lane.transform.localPosition = new Vector3(0f, 0f, z);
        var a = RaceLayout.Path(lane.transform, name + "A", RaceLayout.Anchor(lane.transform, "A0", Vector3.zero, Vector3.left), RaceLayout.Anchor(lane.transform, "A1", new Vector3(straight, 0f, 0f), Vector3.right), name + "B");
        var b = RaceLayout.Path(lane.transform, name + "B", RaceLayout.Anchor(lane.transform, "B0", new Vector3(straight, 0f, 0f), Vector3.left), RaceLayout.Anchor(lane.transform, "B1", new Vector3(straight, 0f, 40f), Vector3.left), name + "C");
        RaceLayout.Path(lane.transform, name + "C", RaceLayout.Anchor(lane.transform, "C0", new Vector3(straight, 0f, 40f), Vector3.right), RaceLayout.Anchor(lane.transform, "C1", new Vector3(0f, 0f, 40f), Vector3.left), name + "D");
        RaceLayout.Path(lane.transform, name + "D", RaceLayout.Anchor(lane.transform, "D0", new Vector3(0f, 0f, 40f), Vector3.right), RaceLayout.Anchor(lane.transform, "D1", Vector3.zero, Vector3.right), name + "A");
        Event(lane, "Start", a, 0f, typeof(StartTrackAttachedEventComponent));
        Event(lane, "Lap", a, 0.5f, typeof(LapTrackAttachedEventComponent));
        var raceLane = lane.AddComponent<RaceLane>();
        RaceLayout.Set(raceLane, "m_StartTrackPath", a);
        RaceLayout.Set(raceLane, "m_SecondTrackPath", b);
        lane.SetActive(true);
        return raceLane;
    }

    // The scene's data reaches further down than the stand-in's filler goes: fill what is still empty below.
    static void FillDeeper(GameObject root)
    {
        var fill = typeof(GameObject).Assembly.GetType("UnityEngine.Serializer").GetMethod("FillObject", BindingFlags.Static | BindingFlags.NonPublic);
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
            {
                fill.Invoke(null, new object[] { t.gameObject, 1 });
            }
        }
    }

    // The track scene as it would be saved: the race's services and the level (two lanes), baked as the editor bakes it.
    static void LayOutTrack(Scene scene, float straight)
    {
        if (scene.name != "FunnelTunnel") return;
        GameObject root = scene.GetRootGameObjects()[0];

        var servicesPrefab = Resources.Load<GameSceneServices>("GameSceneServices");
        var context = servicesPrefab.RaceController.RaceContext.gameObject;
        if (context.transform.childCount == 0)
        {
            foreach (var state in new[] { Tuple.Create("NONE", typeof(RaceNoneState), ""), Tuple.Create("INIT", typeof(RaceInitState), "PREVIEW"),
                Tuple.Create("PREVIEW", typeof(RacePreviewState), "START"), Tuple.Create("START", typeof(RaceStartState), "RACING"),
                Tuple.Create("RACING", typeof(RaceRacingState), ""), Tuple.Create("END", typeof(RaceEndState), "") })
            {
                var go = new GameObject(state.Item1);
                go.transform.SetParent(context.transform, false);
                var raceState = (RaceBaseState)go.AddComponent(state.Item2);
                raceState.m_RaceStateId = state.Item1;
                raceState.m_NextRaceStateId = state.Item3;
            }
        }
        FillDeeper(servicesPrefab.gameObject);
        var cameras = (System.Collections.Generic.List<PlayerCamerasController>)typeof(GameCamerasController).GetField("m_PlayerCamerasControllers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(servicesPrefab.GameCamerasController);
        foreach (string side in new[] { "Left", "Right" })
        {
            if (cameras.Count == 2) break;
            var playerCameras = Resources.Load<PlayerCamerasController>("Cameras/" + side + "/PlayerCamerasController");
            playerCameras.transform.SetParent(servicesPrefab.GameCamerasController.transform, false);
            cameras.Add(playerCameras);
        }
        UnityEngine.Object.Instantiate(servicesPrefab).transform.SetParent(root.transform, false);

        var utilitiesPrefab = Resources.Load<RaceUtilities>("RaceUtilities");
        // The final cameras run along a dolly track.
        foreach (var dollyController in utilitiesPrefab.GetComponentsInChildren<TimeBasedDollyCameraController>(true))
        {
            var field = typeof(TimeBasedDollyCameraController).GetField("m_CinemachineVirtualCamera", BindingFlags.Instance | BindingFlags.NonPublic);
            var virtualCamera = (Cinemachine.CinemachineVirtualCamera)field.GetValue(dollyController);
            if (virtualCamera == null)
            {
                virtualCamera = dollyController.gameObject.AddComponent<Cinemachine.CinemachineVirtualCamera>();
                field.SetValue(dollyController, virtualCamera);
            }
            if (virtualCamera.GetComponent<Cinemachine.CinemachineTrackedDolly>() == null)
            {
                virtualCamera.gameObject.AddComponent<Cinemachine.CinemachineTrackedDolly>().m_Path = virtualCamera.gameObject.AddComponent<Cinemachine.CinemachinePath>();
            }
        }
        var utilities = UnityEngine.Object.Instantiate(utilitiesPrefab);
        utilities.transform.SetParent(root.transform, false);
        var lanes = new System.Collections.Generic.List<RaceLane> { Lane(utilities.gameObject, "Left", 0f, straight), Lane(utilities.gameObject, "Right", 60f, straight) };
        RaceLayout.Set(utilities, "m_RaceLanes", lanes);
        utilities.UpdateInfos();
    }

    // The VS loading screen prefab's seven rival stars.
    internal static GGTLoadingScreenRivalStars LoadingScreenStars()
    {
        var loading = Resources.Load<GGTLoadingScreen>("Prefabs/Loading/GGTLoading");
        var stars = (GGTLoadingScreenRivalStars)typeof(GGTLoadingScreen).GetField("m_RightStars", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading);
        var list = (System.Collections.Generic.List<GameObject>)typeof(GGTLoadingScreenRivalStars).GetField("m_RivalStars", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stars);
        for (int i = list.Count; i < 7; i++)
        {
            var star = new GameObject("Star" + i);
            star.transform.SetParent(stars.transform, false);
            list.Add(star);
        }
        // The reward's cogs wait hidden.
        foreach (string cog in new[] { "m_CogPiece1", "m_CogPiece2", "m_CogPiece3" })
        {
            ((GameObject)typeof(GGTLoadingScreen).GetField(cog, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading)).SetActive(false);
        }
        // Where the trains come from and where they crash.
        Action<string, float> place = (field, x) => ((Transform)typeof(GGTLoadingScreen).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading)).localPosition = new Vector3(x, 0f, 0f);
        place("m_LeftTrainOutViewPosition", -1000f);
        place("m_LeftTrainInViewPosition", -300f);
        place("m_LeftTrainFinalViewPosition", -200f);
        place("m_RightTrainOutViewPosition", 1000f);
        place("m_RightTrainInViewPosition", 300f);
        place("m_RightTrainFinalViewPosition", 200f);
        return stars;
    }

    // A single-player race against a level-5 rival for two cogs (or a two-player race), picked from the menus.
    internal static void PickRace(GameEnums.eGameModes mode = GameEnums.eGameModes.SINGLE_PLAYER, float straight = 100f)
    {
        var status = ApplicationServices.Instance.GameStatusService;
        // The mode first: choosing it clears the trains and track picked.
        status.GameMode = mode;
        status.TrainData1 = status.TrainCollection.FindById(GameEnums.eTrainIDs.LORVOLIA);
        status.TrainData2 = status.TrainCollection.FindById(GameEnums.eTrainIDs.NIA);
        status.TrackData = status.TrackCollection.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL);
        status.CurrentMissionReward = 2;
        status.RivalLevel = 5;
        TrainVisualPrefab(GameEnums.eTrainIDs.LORVOLIA);
        TrainVisualPrefab(GameEnums.eTrainIDs.NIA);
        SceneManager.sceneLoaded += (scene, loadMode) => LayOutTrack(scene, straight);

        // The train prefab's parts point at its own vehicle (the prefab's vehicle field: Vehicle is set on Awake).
        var train = Resources.Load<TrainController>("Prefabs/Trains/BasicTrain");
        foreach (var anchors in train.GetComponentsInChildren<TrainCameraAnchorController>(true))
        {
            RaceLayout.Set(anchors, "m_VehicleBase", RaceLayout.Get<GGTVehicleBase>(train, "m_TrainVehicle"));
        }
    }

    // As the track selection does: the loading screen, and once it has shown, the race scene.
    internal static void ShowLoadingScreenThenRace()
    {
        Action onShown = null;
        onShown = () =>
        {
            ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown -= onShown;
            Flow.TriggerAction("GO_TO_GAMESCENE", null, null, LoadSceneMode.Single);
        };
        ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown += onShown;
        ApplicationServices.Instance.LoadingScreenService.Show();
    }

    [Fact]
    public void PickingARaceShowsTheVersusScreenThenLoadsTheTrackAndBothTrains()
    {
        Boot();
        PickRace();
        var stars = LoadingScreenStars();
        ShowLoadingScreenThenRace();

        // The trains come in from both sides and crash together; then the rival's stars, the reward's cogs and the VS logo.
        var screen = UnityEngine.Object.FindObjectOfType<GGTLoadingScreen>();
        var trains = screen.GetComponentsInChildren<TrainVisual>();
        Assert.Equal(2, trains.Length);
        Assert.Equal(-1000f, trains[0].transform.localPosition.x, 1);
        Assert.Equal(1000f, trains[1].transform.localPosition.x, 1);
        Assert.False(screen.transform.Find("m_RightStars").gameObject.activeSelf);
        EngineHost.Wait(1.5f);
        Assert.Equal(-200f, trains[0].transform.localPosition.x, 1);
        Assert.Equal(200f, trains[1].transform.localPosition.x, 1);
        // Rival level 5: the pattern 0011111.
        var shownStars = screen.transform.Find("m_RightStars");
        Assert.True(shownStars.gameObject.activeSelf);
        for (int i = 0; i < 7; i++)
        {
            Assert.Equal(i < 5, shownStars.Find("Star" + i).gameObject.activeSelf);
        }
        Assert.True(screen.transform.Find("m_CogPiece1").gameObject.activeSelf);
        Assert.True(screen.transform.Find("m_CogPiece2").gameObject.activeSelf);
        Assert.False(screen.transform.Find("m_CogPiece3").gameObject.activeSelf);
        Assert.True(screen.transform.Find("m_VSLogo").gameObject.activeSelf);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        // Two seconds after the logo, the race scene: the track, both trains with their visuals, and the loading screen gone.
        EngineHost.Wait(3f);
        Assert.Equal("GAME_SCENE", Flow.CurrentView.Key);
        Assert.True(SceneManager.GetSceneByName("FunnelTunnel").isLoaded);
        var loading = UnityEngine.Object.FindObjectOfType<GameSceneLoadingManager>();
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, loading.TrainControllerOne.TrainVisual.TrainID);
        Assert.Equal(GameEnums.eTrainIDs.NIA, loading.TrainControllerTwo.TrainVisual.TrainID);
        Assert.True(UnityEngine.Object.FindObjectOfType<GGTLoadingScreen>() == null);
    }
}
