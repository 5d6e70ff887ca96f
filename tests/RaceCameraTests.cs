using System;
using System.Reflection;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The race's cameras, laid out in code as the race scene holds them: one rig a player (a Unity camera with its brain,
// a state-driven camera whose animator picks the shot, the train's targets, the FOV and final dolly helpers, the
// vignettes), the race utilities that hand the rigs to the game cameras service, and the services of the game.
public class RaceCameraTests : EngineTest
{
    static GameObject Child(GameObject parent, string name, Vector3 position, int layer = 0)
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    // The application's services, as the boot scene holds them; a Funnel Tunnel race.
    internal static ApplicationServices StartServices(GameEnums.eGameModes mode)
    {
        var services = UnityEngine.Object.Instantiate(Resources.Load<ApplicationServices>("ApplicationServices"));
        services.Init();
        services.GameStatusService.GameMode = mode;
        services.GameStatusService.TrackData = services.GameStatusService.TrackCollection.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL);
        return services;
    }

    // One player's rig. Its virtual cameras are on the player's own layer, which only its camera renders.
    class Rig
    {
        public CameraStateMachineController StateMachine;
        public PlayerCamerasController PlayerCameras;
        public Camera Camera;
        public Animator Animator;
        public CinemachineVirtualCamera Free, Final, Shot, Preview;
        public Transform PreviewLookAt;
        public CinemachineFollowZoom Zoom;
        public Renderer Vignette;
    }

    static Rig MakeRig(GameObject parent, string name, int layer)
    {
        var rig = new Rig();
        var root = Child(parent, name, Vector3.zero);
        rig.StateMachine = root.AddComponent<CameraStateMachineController>();

        var cameraObject = Child(root, "Camera", Vector3.zero);
        rig.Camera = cameraObject.AddComponent<Camera>();
        rig.Camera.cullingMask = 1 << layer;
        var brain = cameraObject.AddComponent<CinemachineBrain>();

        var followTarget = Child(root, "TrainFollowTarget", Vector3.zero).transform;
        var lookAtTarget = Child(root, "TrainLookAtTarget", Vector3.zero).transform;

        var stateDrivenObject = Child(root, "StateDrivenCamera", Vector3.zero, layer);
        rig.Animator = stateDrivenObject.AddComponent<Animator>();
        var stateDriven = stateDrivenObject.AddComponent<CinemachineStateDrivenCamera>();
        stateDriven.m_AnimatedTarget = rig.Animator;
        stateDriven.Follow = followTarget;
        stateDriven.LookAt = lookAtTarget;
        stateDriven.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);

        // INIT holds still over the start; FREE rides 10 units behind and 4 above the train's follow target, its zoom
        // kept within the FOV controller's range; FINAL rolls along a 30-unit dolly; SHOT is a track event's still shot.
        var init = Child(stateDrivenObject, "INIT", new Vector3(0f, 50f, 0f), layer).AddComponent<CinemachineVirtualCamera>();
        rig.Free = Child(stateDrivenObject, "FREE", Vector3.zero, layer).AddComponent<CinemachineVirtualCamera>();
        rig.Free.gameObject.AddComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0f, 4f, -10f);
        rig.Zoom = rig.Free.gameObject.AddComponent<CinemachineFollowZoom>();
        rig.Zoom.m_Width = 1000f;
        rig.Zoom.m_MinFOV = 62f;
        rig.Zoom.m_MaxFOV = 70f;
        rig.Final = Child(stateDrivenObject, "FINAL", Vector3.zero, layer).AddComponent<CinemachineVirtualCamera>();
        var dolly = Child(root, "FinalDollyPath", Vector3.zero).AddComponent<CinemachinePath>();
        dolly.m_Waypoints = new[]
        {
            new CinemachinePath.Waypoint { position = new Vector3(0f, 5f, 0f) },
            new CinemachinePath.Waypoint { position = new Vector3(30f, 5f, 0f) }
        };
        var trackedDolly = rig.Final.gameObject.AddComponent<CinemachineTrackedDolly>();
        trackedDolly.m_Path = dolly;
        trackedDolly.m_PositionUnits = CinemachinePathBase.PositionUnits.Distance;
        rig.Shot = Child(stateDrivenObject, "BRIDGE_SHOT", new Vector3(-20f, 30f, 0f), layer).AddComponent<CinemachineVirtualCamera>();
        // PREVIEW_SEGMENT_ONE flies 60 units along the track before the start, looking at a target of its own.
        rig.Preview = Child(stateDrivenObject, "PREVIEW_SEGMENT_ONE", Vector3.zero, layer).AddComponent<CinemachineVirtualCamera>();
        var previewPath = Child(root, "PreviewDollyPath", Vector3.zero).AddComponent<CinemachinePath>();
        previewPath.m_Waypoints = new[]
        {
            new CinemachinePath.Waypoint { position = new Vector3(0f, 10f, 0f) },
            new CinemachinePath.Waypoint { position = new Vector3(0f, 10f, 60f) }
        };
        var previewDolly = rig.Preview.gameObject.AddComponent<CinemachineTrackedDolly>();
        previewDolly.m_Path = previewPath;
        previewDolly.m_PositionUnits = CinemachinePathBase.PositionUnits.Distance;
        rig.PreviewLookAt = Child(root, "PreviewLookAt", Vector3.zero).transform;
        rig.Preview.LookAt = rig.PreviewLookAt;
        stateDriven.m_Instructions = new[]
        {
            new CinemachineStateDrivenCamera.Instruction { m_FullHash = Animator.StringToHash("PREVIEW_SEGMENT_ONE"), m_VirtualCamera = rig.Preview },
            new CinemachineStateDrivenCamera.Instruction { m_FullHash = Animator.StringToHash("INIT"), m_VirtualCamera = init },
            new CinemachineStateDrivenCamera.Instruction { m_FullHash = Animator.StringToHash("FREE"), m_VirtualCamera = rig.Free },
            new CinemachineStateDrivenCamera.Instruction { m_FullHash = Animator.StringToHash("FINAL"), m_VirtualCamera = rig.Final },
            new CinemachineStateDrivenCamera.Instruction { m_FullHash = Animator.StringToHash("BRIDGE_SHOT"), m_VirtualCamera = rig.Shot },
        };

        var finalDolly = Child(root, "FinalDolly", Vector3.zero).AddComponent<TimeBasedDollyCameraController>();
        RaceLayout.Set(finalDolly, "m_CinemachineVirtualCamera", rig.Final);
        RaceLayout.Set(finalDolly, "m_Duration", 2f);
        RaceLayout.Set(finalDolly, "m_EaseType", Ease.Linear);
        RaceLayout.Set(finalDolly, "m_EndDuration", 0.5f);
        var fov = Child(root, "Fov", Vector3.zero).AddComponent<CameraFovController>();
        RaceLayout.Set(fov, "m_CamerasFOV", new System.Collections.Generic.List<CinemachineFollowZoom> { rig.Zoom });

        RaceLayout.Set(rig.StateMachine, "m_PlayerCamera", rig.Camera);
        RaceLayout.Set(rig.StateMachine, "m_CinemachineBrain", brain);
        RaceLayout.Set(rig.StateMachine, "m_CinemachineStateMachineAnimator", rig.Animator);
        RaceLayout.Set(rig.StateMachine, "m_StateDrivenCamera", stateDriven);
        RaceLayout.Set(rig.StateMachine, "m_TrainFollowTarget", followTarget);
        RaceLayout.Set(rig.StateMachine, "m_TrainLookAtTarget", lookAtTarget);
        RaceLayout.Set(rig.StateMachine, "m_FinalTimeBasedDollyCameraController", finalDolly);
        RaceLayout.Set(rig.StateMachine, "m_CameraFovController", fov);

        // The player's half of the screen effects: its FX camera and its vignette.
        var playerCamerasObject = Child(parent, name + "PlayerCameras", Vector3.zero);
        rig.PlayerCameras = playerCamerasObject.AddComponent<PlayerCamerasController>();
        RaceLayout.Set(rig.PlayerCameras, "m_ScreenFXCamera", Child(playerCamerasObject, "ScreenFXCamera", Vector3.zero).AddComponent<Camera>());
        var vignetteObject = Child(playerCamerasObject, "Vignette", Vector3.zero);
        rig.Vignette = vignetteObject.AddComponent<MeshRenderer>();
        var vignette = vignetteObject.AddComponent<VignetteController>();
        RaceLayout.Set(vignette, "m_Renderer", rig.Vignette);
        RaceLayout.Set(rig.PlayerCameras, "m_VignetteController", vignette);
        return rig;
    }

    class Race
    {
        public ApplicationServices Services;
        public GameCamerasController Cameras;
        public Rig Left, Right;
        public VehicleBase TrainOne, TrainTwo;
    }

    // The race scene's cameras and two trains standing at the start, each camera target on its own train, as
    // TrainController.Init attaches them.
    static Race MakeRace(GameEnums.eGameModes mode)
    {
        var race = new Race { Services = StartServices(mode) };
        var scene = new GameObject("GameScene");
        scene.SetActive(false);
        race.Left = MakeRig(scene, "Left", 8);
        race.Right = MakeRig(scene, "Right", 9);
        var raceUtilities = Child(scene, "RaceUtilities", Vector3.zero).AddComponent<RaceUtilities>();
        RaceLayout.Set(raceUtilities, "m_LeftCameraStateMachineController", race.Left.StateMachine);
        RaceLayout.Set(raceUtilities, "m_RightCameraStateMachineController", race.Right.StateMachine);

        var gameSceneServices = Child(scene, "GameSceneServices", Vector3.zero).AddComponent<GameSceneServices>();
        race.Cameras = Child(scene, "GameCameras", Vector3.zero).AddComponent<GameCamerasController>();
        RaceLayout.Set(race.Cameras, "m_ScreenDivisionController", Child(scene, "ScreenDivision", Vector3.zero).AddComponent<ScreenDivisionController>());
        race.Cameras.GetType().GetField("m_PlayerCamerasControllers", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(race.Cameras, new System.Collections.Generic.List<PlayerCamerasController> { race.Left.PlayerCameras, race.Right.PlayerCameras });
        RaceLayout.Set(gameSceneServices, "m_GameCamerasController", race.Cameras);

        race.TrainOne = MakeTrain(scene, "TrainOne", new Vector3(-3f, 0f, 0f));
        race.TrainTwo = MakeTrain(scene, "TrainTwo", new Vector3(3f, 0f, 0f));
        scene.SetActive(true);

        race.Cameras.Init();
        race.Cameras.AssignVehicles(race.TrainOne, race.TrainTwo);
        foreach (var train in new[] { race.TrainOne, race.TrainTwo })
        {
            var anchors = train.GetComponent<TrainCameraAnchorController>();
            anchors.FollowTargetAnchor = train.transform.Find("FollowAnchor");
            anchors.VehicleCameraTarget = train.GetComponentInChildren<VehicleCameraTarget>();
            anchors.AttachTargetsOnTrain();
        }
        return race;
    }

    static VehicleBase MakeTrain(GameObject scene, string name, Vector3 position)
    {
        var train = Child(scene, name, position);
        var vehicle = train.AddComponent<VehicleBase>();
        Child(train, "FollowAnchor", position + new Vector3(0f, 2f, 0f));
        Child(train, "CameraTarget", position + new Vector3(0f, 1f, 5f)).AddComponent<VehicleCameraTarget>().enabled = false;
        RaceLayout.Set(train.AddComponent<TrainCameraAnchorController>(), "m_VehicleBase", vehicle);
        return vehicle;
    }

    [Fact]
    public void EachCameraFollowsItsTrainCutsToFreeAtTheStartAndTheWinnerGetsTheFinalDolly()
    {
        var race = MakeRace(GameEnums.eGameModes.TWO_PLAYERS);
        EngineHost.Frame();
        Near(new Vector3(0f, 50f, 0f), race.Left.Camera.transform.position);

        // The start: both cameras cut to FREE, behind and above their own train.
        int free = Animator.StringToHash("FREE");
        race.Cameras.PlayAnimatorState(race.TrainOne, free);
        race.Cameras.PlayAnimatorState(race.TrainTwo, free);
        EngineHost.Frame();
        Near(new Vector3(-3f, 6f, -10f), race.Left.Camera.transform.position);
        Near(new Vector3(3f, 6f, -10f), race.Right.Camera.transform.position);

        // The trains move on: each camera goes with its own.
        race.TrainOne.transform.position += new Vector3(0f, 0f, 40f);
        EngineHost.Frame();
        Near(new Vector3(-3f, 6f, 30f), race.Left.Camera.transform.position);
        Near(new Vector3(3f, 6f, -10f), race.Right.Camera.transform.position);
        Assert.True(Vector3.Dot(race.Left.Camera.transform.forward, Vector3.forward) > 0.9f);

        // Player one wins: its camera cuts to the FINAL dolly, which rolls its 30 units in 2 s, holds half a second
        // and reports; the other camera stays on its train.
        bool done = false;
        race.Cameras.PlayFinalCamera(race.TrainOne, () => done = true);
        EngineHost.Wait(1f);
        Assert.InRange(race.Left.Camera.transform.position.x, 13f, 17f);
        EngineHost.Wait(1.1f);
        Near(new Vector3(30f, 5f, 0f), race.Left.Camera.transform.position);
        Assert.False(done);
        EngineHost.Wait(0.5f);
        Assert.True(done);
        Near(new Vector3(3f, 6f, -10f), race.Right.Camera.transform.position);

        // A new race: back to the start shot and the dolly at its beginning.
        race.Cameras.Reset();
        EngineHost.Frame();
        Near(new Vector3(0f, 50f, 0f), race.Left.Camera.transform.position);
        Assert.Equal(0f, race.Left.Final.GetCinemachineComponent<CinemachineTrackedDolly>().m_PathPosition);
    }

    [Fact]
    public void BoostWidensTheFieldOfViewWithinTheTracksLimitAndResets()
    {
        var race = MakeRace(GameEnums.eGameModes.SINGLE_PLAYER);
        var fov = race.Left.StateMachine.CameraFovController;
        race.Cameras.PlayAnimatorState(race.TrainOne, Animator.StringToHash("FREE"));
        EngineHost.Frame();
        Assert.Equal(70f, race.Left.Camera.fieldOfView, 2);

        // A boost asks for 85..130 over half a second: on Funnel Tunnel the view opens up to 115 at most.
        fov.StartFovTransition(0.5f, Ease.Linear, 85f, 130f);
        EngineHost.Wait(0.25f);
        Assert.InRange(race.Left.Zoom.m_MaxFOV, 80f, 105f);
        EngineHost.Wait(0.5f);
        Assert.Equal(85f, race.Left.Zoom.m_MinFOV, 3);
        Assert.Equal(115f, race.Left.Zoom.m_MaxFOV, 3);
        Assert.Equal(115f, race.Left.Camera.fieldOfView, 2);

        // Boost over: it eases back to the scene's own range.
        fov.ResetFovTransition(0.5f, Ease.Linear);
        EngineHost.Wait(0.75f);
        Assert.Equal(62f, race.Left.Zoom.m_MinFOV, 3);
        Assert.Equal(70f, race.Left.Zoom.m_MaxFOV, 3);

        // On Chilly Castle the limit is 75.
        race.Services.GameStatusService.TrackData = race.Services.GameStatusService.TrackCollection.FindByType(GameEnums.eTrackTypes.CHILLY_CASTLE);
        fov.StartFovTransition(0.2f, Ease.Linear, 85f, 130f);
        EngineHost.Wait(0.5f);
        Assert.Equal(75f, race.Left.Zoom.m_MaxFOV, 3);
    }

    [Fact]
    public void TrackEventsCutToTheirShotAndTintTheVignetteOnlyForTheTrainInThem()
    {
        var race = MakeRace(GameEnums.eGameModes.SINGLE_PLAYER);
        race.Cameras.PlayAnimatorState(race.TrainOne, Animator.StringToHash("FREE"));
        var events = new GameObject("TrackEvent");
        var cut = events.AddComponent<CameraTrackAttachedEventComponent>();
        RaceLayout.Set(cut, "m_AnimatorStateName", "BRIDGE_SHOT");
        RaceLayout.Set(cut, "m_EndAnimatorStateName", "FREE");
        var vignette = events.AddComponent<VignetteTrackAttachedEventComponent>();
        RaceLayout.Set(vignette, "m_Color", new Color(0f, 0f, 0f, 0.6f));
        RaceLayout.Set(vignette, "m_EaseDuration", 0.5f);
        RaceLayout.Set(vignette, "m_EndEaseDuration", 0.5f);
        EngineHost.Frame();
        var vignetteMaterial = race.Left.Vignette.material;
        Assert.False(race.Left.Vignette.enabled);

        // Player one's train drives into the event: its camera cuts to the shot and its edges darken.
        cut.Trigger(race.TrainOne);
        vignette.Trigger(race.TrainOne);
        EngineHost.Frame();
        Near(new Vector3(-20f, 30f, 0f), race.Left.Camera.transform.position);
        Assert.True(race.Left.Vignette.enabled);
        EngineHost.Wait(0.6f);
        Assert.Equal(0.6f, vignetteMaterial.GetColor("_TintColor").a, 3);
        Assert.False(race.Right.Vignette.enabled);

        // Out of it: back behind the train, the vignette fades and switches off.
        cut.OnEndTrackAttachedEventTriggered(null, race.TrainOne);
        vignette.OnEndTrackAttachedEventTriggered(null, race.TrainOne);
        EngineHost.Wait(0.6f);
        Near(new Vector3(-3f, 6f, -10f), race.Left.Camera.transform.position);
        Assert.Equal(0f, vignetteMaterial.GetColor("_TintColor").a, 3);
        Assert.False(race.Left.Vignette.enabled);

        // A single-player shot is not cut to in a two-player race.
        RaceLayout.Set(cut, "m_IsForSinglePlayerOnly", true);
        race.Services.GameStatusService.GameMode = GameEnums.eGameModes.TWO_PLAYERS;
        cut.Trigger(race.TrainOne);
        EngineHost.Frame();
        Near(new Vector3(-3f, 6f, -10f), race.Left.Camera.transform.position);
    }

    [Fact]
    public void TwoPlayersSplitTheScreenAndTheWinnersHalfSlidesToFull()
    {
        var race = MakeRace(GameEnums.eGameModes.TWO_PLAYERS);
        var division = race.Cameras.ScreenDivisionController;
        division.SetScreenDivisionType(ScreenDivisionController.eScreenDivisionType.BOTH_CAMERA, 0f);
        Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), race.Left.Camera.rect);
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), race.Right.Camera.rect);
        Assert.Equal(race.Right.Camera.rect, race.Cameras.GetPlayerCamerasController(1).ScreenFXCamera.rect);

        // Player two wins: its half slides over the whole screen in a second, easing out (three quarters of the way
        // after a fifth of it), and the left camera stops.
        bool done = false;
        division.m_OnScreenDivisionDone = () => done = true;
        division.SetScreenDivisionType(ScreenDivisionController.eScreenDivisionType.CAMERA_RIGHT_ONLY, 1f);
        EngineHost.Wait(0.2f);
        Assert.InRange(race.Right.Camera.rect.width, 0.82f, 0.93f);
        Assert.True(race.Left.Camera.enabled);
        Assert.False(done);
        EngineHost.Wait(0.9f);
        Assert.True(done);
        Assert.Equal(new Rect(0f, 0f, 1f, 1f), race.Right.Camera.rect);
        Assert.Equal(0f, race.Left.Camera.rect.width);
        Assert.False(race.Left.Camera.enabled);
    }

    // The race scene's white screen (its renderer on the GUI) and the race's left train, as the race makes them.
    static WhiteScreenController MakeWhiteScreenAndRace(Race race)
    {
        var ui = new GameObject("GameUI").AddComponent<GameUIService>();
        var white = new GameObject("WhiteScreen");
        var whiteScreen = white.AddComponent<WhiteScreenController>();
        RaceLayout.Set(whiteScreen, "m_Renderer", Child(white, "WhiteRenderer", Vector3.zero).AddComponent<MeshRenderer>());
        whiteScreen.Init();
        RaceLayout.Set(ui, "m_WhiteScreenController", whiteScreen);
        var raceController = new GameObject("RaceController").AddComponent<RaceController>();
        var trainController = race.TrainOne.gameObject.AddComponent<TrainController>();
        trainController.enabled = false;
        RaceLayout.Set(trainController, "m_Vehicle", race.TrainOne);
        RaceLayout.Set(raceController, "m_TrainControllerLeft", trainController);
        RaceLayout.Set(GameSceneServices.Instance, "m_GameUIService", ui);
        RaceLayout.Set(GameSceneServices.Instance, "m_RaceController", raceController);
        return whiteScreen;
    }

    [Fact]
    public void ThePreviewFliesAlongTheTrackOverItsDurationAndSkipEndsItBehindAWhiteFlash()
    {
        var race = MakeRace(GameEnums.eGameModes.SINGLE_PLAYER);
        var whiteScreen = MakeWhiteScreenAndRace(race);

        // One segment of the fly-by: the camera rolls along its dolly in 3 s while its look-at target slides along
        // a path of its own (20 units beside the dolly).
        var segmentObject = new GameObject("PreviewSegmentOne");
        var dolly = segmentObject.AddComponent<TimeBasedDollyCameraController>();
        RaceLayout.Set(dolly, "m_CinemachineVirtualCamera", race.Left.Preview);
        RaceLayout.Set(dolly, "m_Duration", 3f);
        RaceLayout.Set(dolly, "m_EaseType", Ease.Linear);
        RaceLayout.Set(dolly, "m_EndDuration", 0f);
        var targetPath = segmentObject.AddComponent<CinemachinePath>();
        targetPath.m_Waypoints = new[]
        {
            new CinemachinePath.Waypoint { position = new Vector3(20f, 0f, 0f) },
            new CinemachinePath.Waypoint { position = new Vector3(20f, 0f, 60f) }
        };
        var segment = segmentObject.AddComponent<RacePreviewCameraSegment>();
        RaceLayout.Set(segment, "m_TimeBasedDollyCameraController", dolly);
        RaceLayout.Set(segment, "m_TargetCinemachinePath", targetPath);
        RaceLayout.Set(segment, "m_Target", race.Left.PreviewLookAt);
        int completed = 0;

        segment.Init();
        segment.m_OnCompleted = () => completed++;
        segment.Play();
        EngineHost.Frame();
        Near(new Vector3(0f, 10f, 0f), race.Left.Camera.transform.position, 1f);
        EngineHost.Wait(1.5f);
        Near(new Vector3(0f, 10f, 30f), race.Left.Camera.transform.position, 1f);
        Near(new Vector3(20f, 0f, 30f), race.Left.PreviewLookAt.position, 1f);
        Assert.True(Vector3.Dot(race.Left.Camera.transform.forward, (race.Left.PreviewLookAt.position - race.Left.Camera.transform.position).normalized) > 0.99f);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.HIDDEN, whiteScreen.CurrentStatus);
        Assert.Equal(0, completed);

        // At the end of the track the screen flashes white; once white, the segment is done and the white fades.
        EngineHost.Wait(1.6f);
        Near(new Vector3(0f, 10f, 60f), race.Left.Camera.transform.position);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.SHOWING, whiteScreen.CurrentStatus);
        EngineHost.Wait(0.3f);
        Assert.Equal(1, completed);
        EngineHost.Wait(0.3f);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.HIDDEN, whiteScreen.CurrentStatus);

        // Played again and skipped a second in: the white flash comes at once, the flight stops where it is and the
        // segment is done without flying the rest.
        segment.Init();
        segment.Play();
        EngineHost.Wait(1f);
        segment.Skip();
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.SHOWING, whiteScreen.CurrentStatus);
        EngineHost.Wait(0.3f);
        Assert.Equal(2, completed);
        float stoppedAt = race.Left.Camera.transform.position.z;
        Assert.InRange(stoppedAt, 20f, 30f);
        EngineHost.Wait(2f);
        Assert.Equal(stoppedAt, race.Left.Camera.transform.position.z, 3);
        Assert.Equal(2, completed);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.HIDDEN, whiteScreen.CurrentStatus);
    }

    [Fact]
    public void AfterAWinTheTrainDrivesOutBehindAWhiteFlashAndTheCogsSpinUntilThePayoffIsReady()
    {
        StartServices(GameEnums.eGameModes.SINGLE_PLAYER);
        var winnerVisual = UnityEngine.Object.Instantiate(Resources.Load<TrainVisual>("Prefabs/Trains/TrainVisual"));

        // The race's end loads the payoff camera, hands it the winner's train and starts its exit.
        var payoff = UnityEngine.Object.Instantiate(Resources.Load<PayoffTrainCamera>(PayoffTrainCamera.PAYOFF_TRAIN_CAMERA_PREFAB_PATH));
        var end = RaceLayout.Get<Transform>(payoff, "m_MovementEndAnchor");
        end.position = new Vector3(30f, 0f, 0f);
        var cog = RaceLayout.Get<Transform>(payoff, "m_SpinningCog1");
        var cogs = RaceLayout.Get<Transform>(payoff, "m_SpinningCogsContainer");
        payoff.Init(winnerVisual);
        Assert.Same(payoff.TrainVisualAnchor, winnerVisual.transform.parent);
        Assert.Equal(GameConstants.LayerRelated.PAYOFF_TRAIN_LAYER, winnerVisual.gameObject.layer);
        bool out_ = false;
        payoff.StartInitialMovement(() => out_ = true);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.SHOWN, payoff.WhiteScreenController.CurrentStatus);

        // The train drives out in three quarters of a second, turning as it goes; the cogs spin meanwhile.
        EngineHost.Wait(0.4f);
        Assert.InRange(payoff.TrainVisualAnchor.position.x, 15f, 29.9f);
        Assert.False(out_);
        EngineHost.Wait(0.4f);
        Assert.True(out_);
        Near(new Vector3(30f, 0f, 0f), payoff.TrainVisualAnchor.position);
        Assert.Equal(135f, payoff.TrainVisualAnchor.localEulerAngles.y, 1);
        float angle = cog.localEulerAngles.z;
        EngineHost.Wait(1f);
        Assert.NotEqual(angle, cog.localEulerAngles.z);
        Assert.True(cogs.gameObject.activeSelf);

        // The card payoff is ready: the white fades in a second, and the cogs stop and hide.
        payoff.OnCardPayoffReady();
        Assert.False(cogs.gameObject.activeSelf);
        angle = cog.localEulerAngles.z;
        EngineHost.Wait(1.1f);
        Assert.Equal(angle, cog.localEulerAngles.z);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.HIDDEN, payoff.WhiteScreenController.CurrentStatus);
    }

    [Fact]
    public void TheManualDollyFollowsTheTrainsProgressBetweenItsTwoEvents()
    {
        var race = MakeRace(GameEnums.eGameModes.SINGLE_PLAYER);
        race.Cameras.PlayAnimatorState(race.TrainOne, Animator.StringToHash("FREE"));

        // A 100-unit straight rail under player one's train, a start event at 20% of it and an end event at 60%; the
        // start event's dolly shot (the rig's 60-unit dolly camera) is cut to between them.
        var rail = new GameObject("Rail");
        rail.SetActive(false);
        var startAnchor = Child(rail, "Start", new Vector3(-3f, 0f, 0f)).AddComponent<TrackAnchor>();
        startAnchor.transform.rotation = Quaternion.LookRotation(Vector3.back);
        startAnchor.m_AnchorPosition = startAnchor.transform;
        var endAnchor = Child(rail, "End", new Vector3(-3f, 0f, 100f)).AddComponent<TrackAnchor>();
        endAnchor.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        endAnchor.m_AnchorPosition = endAnchor.transform;
        var path = Child(rail, "PathA", Vector3.zero).AddComponent<TrackPath>();
        path.m_Id = "A";
        path.m_StartAnchor = startAnchor;
        path.m_EndAnchor = endAnchor;

        var endEvent = Child(rail, "DollyEnd", new Vector3(-3f, 0f, 60f)).AddComponent<TrackAttachedEvent>();
        endEvent.m_TrackPath = path;
        endEvent.m_RatioOnPath = 0.6f;
        var startObject = Child(rail, "DollyStart", new Vector3(-3f, 0f, 20f));
        var dolly = startObject.AddComponent<ManualDollyCameraTrackAttachedComponent>();
        RaceLayout.Set(dolly, "m_AnimatorStateName", "PREVIEW_SEGMENT_ONE");
        RaceLayout.Set(dolly, "m_EndAnimatorStateName", "FREE");
        RaceLayout.Set(dolly, "m_CinemachineVirtualCamera", race.Left.Preview);
        var startEvent = startObject.AddComponent<TrackAttachedEvent>();
        startEvent.m_TrackPath = path;
        startEvent.m_RatioOnPath = 0.2f;
        RaceLayout.Set(startEvent, "m_EndTrackAttachedEvent", endEvent);
        startEvent.TrackAttachedEventComponents.Add(dolly);
        rail.SetActive(true);
        startEvent.Init();
        endEvent.Init();

        var train = race.TrainOne;
        train.InitPosition(path, new Vector3(-3f, 0f, 0f));
        train.MoveBy(20f);
        startEvent.Trigger(train);
        EngineHost.Frame();
        Near(new Vector3(0f, 10f, 0f), race.Left.Camera.transform.position);

        // Half-way between the events, the camera is half-way along its dolly; at the end event, at its end.
        train.MoveBy(20f);
        EngineHost.Frame();
        Near(new Vector3(0f, 10f, 30f), race.Left.Camera.transform.position);
        train.MoveBy(20f);
        EngineHost.Frame();
        Near(new Vector3(0f, 10f, 60f), race.Left.Camera.transform.position);

        // Past the end event: back behind the train, and the dolly goes back to its start after its delay.
        endEvent.Trigger(train);
        train.MoveBy(10f);
        EngineHost.Frame();
        Near(new Vector3(-3f, 6f, 60f), race.Left.Camera.transform.position);
        var trackedDolly = race.Left.Preview.GetCinemachineComponent<CinemachineTrackedDolly>();
        Assert.Equal(60f, trackedDolly.m_PathPosition, 2);
        EngineHost.Wait(0.6f);
        Assert.Equal(0f, trackedDolly.m_PathPosition);
        Assert.DoesNotContain(Debug.Errors, e => e.Contains("Exception"));
    }
}
