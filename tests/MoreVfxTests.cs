using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// More of the train's effects and the small visuals, laid out in code as their prefabs and scenes hold them.
public class MoreVfxTests : EngineTest
{
    static T Part<T>(Component parent, string name, Vector3 localPosition) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go.AddComponent<T>();
    }

    [Fact]
    public void TheWaterBoostRaisesTheTrainOnAWaveCarriedByItsWagonsAndCleansUp()
    {
        StartApplicationServices();
        Scenes.BoostPrefabs();
        List<TrackPath> left, right;
        RaceUtilities track = Track(4000f, out left, out right);
        // Gordon's visual prefab names its train, whose boost is the water.
        Set(Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[GameEnums.eTrainIDs.GORDON]), "m_TrainID", GameEnums.eTrainIDs.GORDON);
        // The train's visual rides on its vehicle, as in the train's prefab.
        var trainPrefab = Resources.Load<TrainController>("Prefabs/Trains/BasicTrain");
        trainPrefab.TrainVisualAnchor.SetParent(Get<GGTVehicleBase>(trainPrefab, "m_TrainVehicle").transform, false);
        TrainController train = Train(GameEnums.eTrainIDs.GORDON);
        PlaceOnStart(track, train);

        // Placed with the train, its wagons are on the rails behind it, the water hidden.
        TrainVFXController vfx = train.TrainVisual.TrainVFXController;
        var water = Assert.IsType<WaterBoostVFX>(vfx.CurrentBoostVFX);
        var wagons = Get<List<Wagon>>(water, "m_Wagons");
        var plane = Get<SkewPlane>(water, "m_WaterPlane");
        var wave = Get<List<ParticleSystem>>(water, "m_WaveFrontParticles")[0];
        Material waterMaterial = Get<Renderer>(water, "m_WaterPlaneRenderer").sharedMaterial;
        Transform body = train.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
        Assert.All(wagons, w => Assert.Same(left[0], w.CurrentTrackPath));
        Assert.False(plane.gameObject.activeSelf);

        // Off the line, the train boosts: the wave rises over the wagons (its clip opens fully), the front plays and
        // the train rides up.
        train.SetState(eTrainStateID.RACE_START);
        train.SetState(eTrainStateID.BOOST);
        Assert.True(water.IsActive);
        Assert.True(plane.gameObject.activeSelf);
        Assert.True(wave.isPlaying);
        Assert.Equal(1f, waterMaterial.GetFloat("_OverallTransparency"));
        EngineHost.Wait(1.2f);
        Assert.Equal(-1f, waterMaterial.GetFloat("_ClipValue"), 3);
        Assert.Equal(2f, body.localPosition.y, 2);
        float travelled = train.TotalDistance;
        Assert.True(travelled > 1f, "the train stays put");

        // The wagons go along the rails with the train, the water's rows 3 units over them.
        for (int i = 0; i < wagons.Count; i++)
        {
            Assert.True(Vector3.Distance(wagons[i].transform.position + new Vector3(0f, 3f, 0f), plane.ControlPoints[i].transform.position) < 0.01f);
        }
        float wagonTravelled = wagons[0].TraveledDistance;
        EngineHost.Wait(0.5f);
        Assert.Equal(train.TotalDistance - travelled, wagons[0].TraveledDistance - wagonTravelled, 1);

        // The boost ends (the train back to tapping): the front stops, the water sinks and fades out, then hides; the
        // train comes down.
        while (train.TrainMovementContext.CurrentState == train.TrainMovementContext.GetState(eTrainStateID.BOOST)) EngineHost.Frame();
        Assert.False(water.IsActive);
        Assert.False(wave.isPlaying);
        EngineHost.Wait(1f);
        Assert.False(plane.gameObject.activeSelf);
        Assert.Equal(0f, waterMaterial.GetFloat("_OverallTransparency"), 3);
        Assert.Equal(0f, body.localPosition.y, 2);

        // Cleaned up with the race: the train's moves no longer drive the wagons along the rails.
        vfx.CleanUp();
        wagonTravelled = wagons[0].TraveledDistance;
        travelled = train.TotalDistance;
        EngineHost.Wait(0.5f);
        Assert.True(train.TotalDistance > travelled);
        Assert.Equal(wagonTravelled, wagons[0].TraveledDistance);
        Assert.DoesNotContain(Debug.Errors, e => e.Contains("Exception"));
    }

    // One flight of the map's birds: its bird, the centre it circles and its waypoints (a square at 20 units high).
    static MapAerialObjectsController.AerialData Flight(MapAerialObject.eAerialObjects bird, bool infinite, Vector3 centre)
    {
        var data = new MapAerialObjectsController.AerialData();
        var centrePoint = new GameObject(bird + "Centre").transform;
        centrePoint.position = centre;
        var waypoints = new List<Transform>();
        foreach (var corner in new[] { new Vector3(-30f, 20f, -30f), new Vector3(30f, 20f, -30f), new Vector3(30f, 20f, 30f), new Vector3(-30f, 20f, 30f) })
        {
            var waypoint = new GameObject("Waypoint").transform;
            waypoint.position = centre + corner;
            waypoints.Add(waypoint);
        }
        Set(data, "m_AerialObject", bird);
        Set(data, "m_ParentCenterPoint", centrePoint);
        Set(data, "m_CreateClosedLoop", true);
        Set(data, "m_IsInfintiePath", infinite);
        Set(data, "m_RandomizeRotation", false);
        Set(data, "m_Waypoints", waypoints);
        return data;
    }

    // A bird's prefab: its root is the container shown while it flies; the duration of one flight.
    static void LayOutBirdPrefab(string path, float duration)
    {
        var prefab = Resources.Load<MapAerialObject>(path);
        Set(prefab, "m_BaseContainer", prefab.transform);
        Set(prefab, "m_Duration", duration);
    }

    [Fact]
    public void MapBirdsSpawnFromTheirPrefabsOnTheTimerAndFlyTheirRoutes()
    {
        StartApplicationServices();
        LayOutBirdPrefab("Prefabs/Aerials/Seagull", 10f);
        LayOutBirdPrefab("Prefabs/Aerials/Sterna", 6f);
        LayOutBirdPrefab("Prefabs/Aerials/Albatross", 10f);

        // The map's controller: the first birds after 2 s, then every 5 s, no more than two in the air. The seagull
        // circles for ever, the sterna and the albatross fly their route once.
        var map = new GameObject("MapAerials");
        map.SetActive(false);
        var controller = map.AddComponent<MapAerialObjectsController>();
        Set(controller, "FIRST_TIME_WAIT_TIME", 2f);
        Set(controller, "DEFAULT_WAIT_TIME", 5f);
        Set(controller, "MAX_CONCURENT_FLYING_OBJECTS", 2);
        Set(controller, "m_AerialData", new List<MapAerialObjectsController.AerialData>
        {
            Flight(MapAerialObject.eAerialObjects.SEAGULL, true, new Vector3(0f, 0f, 0f)),
            Flight(MapAerialObject.eAerialObjects.STERNA, false, new Vector3(200f, 0f, 0f)),
            Flight(MapAerialObject.eAerialObjects.ALBATROSS, false, new Vector3(-200f, 0f, 0f)),
        });
        map.SetActive(true);
        var birds = new List<MapAerialObject>(map.GetComponentsInChildren<MapAerialObject>(true));
        Assert.Equal(3, birds.Count);
        Assert.All(birds, b => Assert.False(b.gameObject.activeSelf));

        EngineHost.Wait(1.5f);
        Assert.All(birds, b => Assert.False(b.IsPlayingSequence));

        // On the timer the first two take off, each from a corner of its route, and fly round it at its height.
        EngineHost.Wait(0.6f);
        Assert.True(controller.IsActive);
        MapAerialObject seagull = birds[0], sterna = birds[1], albatross = birds[2];
        Assert.True(seagull.IsPlayingSequence && seagull.gameObject.activeSelf);
        Assert.True(sterna.IsPlayingSequence && sterna.gameObject.activeSelf);
        Assert.False(albatross.IsPlayingSequence);
        Transform flyer = Get<Transform>(sterna, "m_AerialObjectTransform");
        var route = new List<Vector3>();
        for (int i = 0; i < 12; i++)
        {
            route.Add(flyer.position);
            EngineHost.Wait(0.5f);
        }
        Assert.All(route, p => Assert.Equal(20f, p.y, 1));
        foreach (var corner in new[] { new Vector3(170f, 20f, -30f), new Vector3(230f, 20f, -30f), new Vector3(230f, 20f, 30f), new Vector3(170f, 20f, 30f) })
        {
            Assert.Contains(route, p => Vector3.Distance(p, corner) < 12f);
        }

        // Its flight over, the sterna lands; at the next tick it flies again (the seagull still circling), the
        // albatross waiting for a free place in the sky.
        EngineHost.Wait(0.5f);
        Assert.False(sterna.IsPlayingSequence);
        Assert.True(seagull.IsPlayingSequence);
        EngineHost.Wait(5f);
        Assert.True(sterna.IsPlayingSequence);
        Assert.False(albatross.IsPlayingSequence);

        // Leaving the map stops them all.
        controller.StopAllAerialObjects();
        Assert.False(controller.IsActive);
        Assert.All(birds, b => Assert.False(b.IsPlayingSequence || b.gameObject.activeSelf));
        EngineHost.Wait(6f);
        Assert.All(birds, b => Assert.False(b.IsPlayingSequence));
        Assert.DoesNotContain(Debug.Errors, e => e.Contains("Exception"));
    }

    [Fact]
    public void TheWorldMaskTheRotatingPanelAndTheCullingGroupFollowWhatTheyWatch()
    {
        StartApplicationServices();

        // The world mask: its materials' clip centre and size follow the anchor each frame.
        var maskObject = new GameObject("Mask");
        maskObject.SetActive(false);
        var mask = maskObject.AddComponent<WorldMaskClipPositionUpdater>();
        var anchor = Part<Transform>(mask, "WorldAnchor", Vector3.zero);
        Set(mask, "m_WorldAnchor", anchor);
        Set(mask, "m_ULRenderer", new Material());
        Set(mask, "m_OLRenderer", new Material());
        maskObject.SetActive(true);
        anchor.position = new Vector3(3f, 4f, 5f);
        anchor.localScale = new Vector3(2f, 6f, 1f);
        EngineHost.Frame();
        foreach (var material in new[] { Get<Material>(mask, "m_ULRenderer"), Get<Material>(mask, "m_OLRenderer") })
        {
            Assert.Equal(new Vector4(3f, 4f, 0f, 0f), material.GetVector("_MaskCenter"));
            Assert.Equal(new Vector4(2f, 6f, 0f, 0f), material.GetVector("_MaskSize"));
        }
        anchor.position = new Vector3(-1f, 7f, 0f);
        EngineHost.Frame();
        Assert.Equal(new Vector4(-1f, 7f, 0f, 0f), Get<Material>(mask, "m_OLRenderer").GetVector("_MaskCenter"));

        // The rotating panel turns away by its hidden angle and back to where it stood, telling when it is done.
        var panelObject = new GameObject("Panel");
        panelObject.SetActive(false);
        panelObject.transform.localEulerAngles = new Vector3(0f, 0f, 10f);
        var panel = panelObject.AddComponent<RotatingUIPanel>();
        Set(panel, "m_HiddenPositionDiff", new Vector3(0f, 0f, 80f));
        Set(panel, "m_EaseType", DG.Tweening.Ease.Linear);
        panelObject.SetActive(true);
        var done = new List<bool>();
        panel.OnCompleteCallback = (hidden, p) => done.Add(hidden);
        panel.Hide(0.5f);
        EngineHost.Wait(0.25f);
        Assert.Equal(EliteUIPanel.ePanelStatus.HIDING, panel.CurrentStatus);
        Assert.InRange(panelObject.transform.localEulerAngles.z, 30f, 70f);
        EngineHost.Wait(0.35f);
        Assert.Equal(EliteUIPanel.ePanelStatus.HIDDEN, panel.CurrentStatus);
        Assert.Equal(90f, panelObject.transform.localEulerAngles.z, 1);
        Assert.Equal(Vector3.zero, panelObject.transform.localPosition);
        panel.Show(0.5f);
        EngineHost.Wait(0.6f);
        Assert.Equal(EliteUIPanel.ePanelStatus.SHOWN, panel.CurrentStatus);
        Assert.Equal(10f, panelObject.transform.localEulerAngles.z, 1);
        Assert.Equal(new List<bool> { true, false }, done);

        // The culling group: a prop 50 units ahead of the player's camera is drawn; the camera turned away, it is not,
        // and turned back, it is again.
        // (The race's loading has found the track's utilities by then.)
        UnityEngine.Object.Instantiate(Resources.Load<RaceUtilities>("Track"));
        Camera camera = RaceUtilities.Instance.LeftCameraStateMachineController.PlayerCamera;
        camera.transform.position = Vector3.zero;
        camera.transform.rotation = Quaternion.identity;
        var propObject = new GameObject("Prop");
        propObject.SetActive(false);
        propObject.transform.position = new Vector3(0f, 0f, 50f);
        var culling = propObject.AddComponent<LandanoCullingGroup>();
        var sphere = propObject.AddComponent<SphereCollider>();
        sphere.radius = 2f;
        var prop = propObject.AddComponent<MeshRenderer>();
        Set(culling, "m_SphereColliders", new List<SphereCollider> { sphere });
        Set(culling, "m_Renderers", new List<Renderer> { prop });
        propObject.SetActive(true);
        EngineHost.Frame();
        Assert.False(sphere.enabled);
        Assert.True(prop.enabled);
        camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        EngineHost.Frame();
        Assert.False(prop.enabled);
        camera.transform.rotation = Quaternion.Euler(0f, 20f, 0f);
        EngineHost.Frame();
        Assert.True(prop.enabled);
    }

    // A two-player race on a device whose benchmark scored it HIGH or LOW: the race scene's services with both trains,
    // and a track's prop groups, one loader a tier.
    static Dictionary<PropGroupController.ePropTier, PropGroupLoader> TwoPlayerRaceWithProps(bool highTier, out GameSceneServices scene)
    {
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.RenderScore = highTier ? 20 : 1;
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.LoadScore = 100;
        StartApplicationServices().GameStatusService.GameMode = GameEnums.eGameModes.TWO_PLAYERS;
        // The UI's camera, registered by its managed camera as the scene holds it.
        var guiCamera = new GameObject("GUICamera");
        guiCamera.SetActive(false);
        guiCamera.AddComponent<Camera>().orthographic = true;
        guiCamera.GetComponent<Camera>().orthographicSize = 3.84f;
        guiCamera.AddComponent<ManagedCamera>().m_CameraName = "GUICamera";
        guiCamera.SetActive(true);
        scene = StartGameSceneServices(Train(GameEnums.eTrainIDs.GORDON), Train(GameEnums.eTrainIDs.PERCY));

        var loaders = new Dictionary<PropGroupController.ePropTier, PropGroupLoader>();
        var props = new GameObject("Props");
        props.SetActive(false);
        foreach (PropGroupController.ePropTier tier in System.Enum.GetValues(typeof(PropGroupController.ePropTier)))
        {
            var loader = Part<PropGroupLoader>(props.transform, "Props" + tier, Vector3.zero);
            Set(loader, "m_PropGroupPath", "Props/Station_" + tier);
            Set(loader, "m_PropTier", tier);
            loaders[tier] = loader;
        }
        props.SetActive(true);
        return loaders;
    }

    static Transform SpeedLines(GameSceneServices scene, string field)
    {
        return Get<ParticleSystem>(Get<UISpeedLinesVFX>(scene.GameUIService, field), "m_ParticleSystem").transform;
    }

    [Fact]
    public void OnAHighTierEachPlayersSpeedLinesFillHisHalfAndThePropsOfEveryTierButSinglePlayersLoad()
    {
        var loaders = TwoPlayerRaceWithProps(true, out GameSceneServices scene);
        var loaded = new List<bool>();
        foreach (var loader in loaders.Values) loader.m_OnPropGroupLoaded = ok => loaded.Add(ok);

        // The speed lines: each side's cover its half of the screen (the GUI camera's view), centred on it.
        Camera gui = CameraManager.Instance.GUICamera;
        float width = gui.orthographicSize * 2f * gui.aspect, height = gui.orthographicSize * 2f;
        Transform left = SpeedLines(scene, "m_LeftPlayerSpeedLinesUI"), right = SpeedLines(scene, "m_RightPlayerSpeedLinesUI");
        Assert.Equal(new Vector3(width / 2f, 0f, height), left.localScale);
        Assert.Equal(new Vector3(-width / 4f, 0f, -0.5f), left.position);
        Assert.Equal(new Vector3(width / 4f, 0f, -0.5f), right.position);

        // The props: all but the single-player-only tier load, each reporting its time.
        EngineHost.Frames(3);
        Assert.NotNull(loaders[PropGroupController.ePropTier.Required].PropGroup);
        Assert.NotNull(loaders[PropGroupController.ePropTier.Tier1].PropGroup);
        Assert.NotNull(loaders[PropGroupController.ePropTier.Tier2].PropGroup);
        Assert.Null(loaders[PropGroupController.ePropTier.Tier3].PropGroup);
        Assert.Same(loaders[PropGroupController.ePropTier.Tier2].transform, loaders[PropGroupController.ePropTier.Tier2].PropGroup.transform.parent);
        Assert.All(loaders.Values, l => Assert.True(l.LoadTime >= 0));
        Assert.Equal(new List<bool> { true, true, true }, loaded);
    }

    [Fact]
    public void OnALowTierTheSpeedLinesAreLeftAloneAndOnlyTheRequiredPropsLoadInTwoPlayer()
    {
        var loaders = TwoPlayerRaceWithProps(false, out GameSceneServices scene);
        Assert.Equal(Vector3.one, SpeedLines(scene, "m_LeftPlayerSpeedLinesUI").localScale);
        EngineHost.Frames(3);
        Assert.NotNull(loaders[PropGroupController.ePropTier.Required].PropGroup);
        Assert.Null(loaders[PropGroupController.ePropTier.Tier1].PropGroup);
        Assert.Null(loaders[PropGroupController.ePropTier.Tier2].PropGroup);
        Assert.Null(loaders[PropGroupController.ePropTier.Tier3].PropGroup);
    }

    [Fact]
    public void TheDevTestSceneStartsTheRaceServicesAndDrivesBothPlayersAlongTheirLanes()
    {
        StartApplicationServices();

        // The dev scene: the race's services, a small level, and two players on their vehicles, each given the start
        // path of its lane.
        TestSceneView view = null;
        GameSceneServices services = null;
        List<TrackPath> left = null, right = null;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "TestSceneView") return;
            view = scene.GetRootGameObjects()[0].GetComponent<TestSceneView>();
            services = UnityEngine.Object.Instantiate(Scenes.RaceServicesPrefab());
            services.transform.SetParent(view.transform, false);
            Track(400f, out left, out right).transform.SetParent(view.transform, false);
            Set(view, "m_PlayerOneStartTrackPath", left[0]);
            Set(view, "m_PlayerTwoStartTrackPath", right[0]);
            Get<Player>(view, "m_PlayerOne").Vehicle.transform.position = new Vector3(0f, 0f, 10f);
            Get<Player>(view, "m_PlayerTwo").Vehicle.transform.position = new Vector3(-20f, 0f, 0f);
        };
        UnityEngine.SceneManagement.SceneManager.LoadScene("TestSceneView");
        EngineHost.Frames(2);
        Assert.NotNull(view);
        Player one = Get<Player>(view, "m_PlayerOne"), two = Get<Player>(view, "m_PlayerTwo");

        // Started: the race's services are up (the race waits in its first phase) and both players speed along.
        Assert.NotNull(services.RaceController.RaceContext.CurrentRaceState);
        Assert.Same(left[0], one.Vehicle.CurrentTrackPath);
        Assert.Same(right[0], two.Vehicle.CurrentTrackPath);
        EngineHost.Wait(2f);
        Assert.True(one.CurrentVelocity > 0f && two.CurrentVelocity > 0f);
        Assert.True(one.Vehicle.transform.position.z > 20f, "player one at " + one.Vehicle.transform.position);
        Assert.True(two.Vehicle.transform.position.z > 10f, "player two at " + two.Vehicle.transform.position);
        Assert.Equal(0f, one.Vehicle.transform.position.x, 2);
        Assert.DoesNotContain(Debug.Errors, e => e.Contains("Exception"));
    }
}
