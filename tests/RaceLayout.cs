using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A small level laid out in code as a track scene holds it (straight rails, a lane, its events), and the
// application and race-scene services as their scenes hold them.
public static class RaceLayout
{
    // Sets a serialized field, as scene or prefab data would.
    public static void Set(object target, string field, object value) { Scenes.Set(target, field, value); }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    public static T Get<T>(object target, string field) { return (T)Scenes.Get(target, field); }

    // The application's services, started as GameRelatedInitializerView starts them.
    public static ApplicationServices StartApplicationServices()
    {
        ApplicationServices services = Object.Instantiate(Resources.Load<ApplicationServices>("ApplicationServices"));
        services.Init();
        return services;
    }

    // The race's services over the laid-out track with the train against Percy, the train placed as the race's init
    // state places it: on its lane's start marker (lane 0).
    public static void PlaceOnStart(RaceUtilities track, TrainController train)
    {
        StartGameSceneServices(train, Train(GameEnums.eTrainIDs.PERCY));
        track.Load();
        track.Initialize();
        train.RaceLane = track.GetRaceLane(0);
        TrackAttachedEvent start = train.RaceLane.StartEventComponent.TrackAttachedEvent;
        train.SetState(eTrainStateID.INIT);
        train.InitPosition(start.TrackPath, start.transform);
    }

    // The race scene's services the trains work with, started as GameSceneServices.Init starts them (the cameras
    // and the race phases, which need the scene's camera rigs, are left out), with the two trains in the race.
    public static GameSceneServices StartGameSceneServices(TrainController left, TrainController right)
    {
        GameSceneServices services = Object.Instantiate(Scenes.RaceServicesPrefab());
        services.TimeScaleService.Init();
        services.GameUIService.Init();
        services.GameSceneAudioService.Init();
        services.PlayerEvaluationService.Init();
        Call(services.RaceController, "AssignTrains", left, right);
        Call(services.RaceController, "InitTrains");
        return services;
    }

    // The track scene's rails and events (player/Scenes/Track.cs).
    public static TrackAnchor Anchor(Transform parent, string name, Vector3 position, Vector3 outward) { return Scenes.Anchor(parent, name, position, outward); }

    public static TrackPath Path(Transform parent, string id, TrackAnchor start, TrackAnchor end, params string[] connectingPaths) { return Scenes.Path(parent, id, start, end, connectingPaths); }

    public static TrackAttachedEvent Event(TrackPath path, float ratio, string name, params System.Type[] components) { return Scenes.Event(path, ratio, name, components); }

    // The track scene's two lanes (player/Scenes/Track.cs) under a RaceUtilities, without their lap lines; the
    // paths of each lane in order from its start.
    public static RaceUtilities Track(float side, out List<TrackPath> left, out List<TrackPath> right)
    {
        RaceUtilities utilities = Object.Instantiate(Scenes.RaceUtilitiesPrefab());
        List<RaceLane> lanes = Scenes.Lanes(utilities, side);
        left = new List<TrackPath>(lanes[0].GetComponentsInChildren<TrackPath>());
        right = new List<TrackPath>(lanes[1].GetComponentsInChildren<TrackPath>());
        return utilities;
    }

    // A train as GameSceneLoadingManager spawns it: the BasicTrain prefab with the character's visual.
    public static TrainController Train(GameEnums.eTrainIDs id)
    {
        TrainController train = Object.Instantiate(Resources.Load<TrainController>("Prefabs/Trains/BasicTrain"));
        TrainVisual visual = Object.Instantiate(Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[id]));
        visual.transform.parent = train.TrainVisualAnchor;
        visual.transform.localPosition = Vector3.zero;
        visual.transform.localEulerAngles = Vector3.zero;
        train.TrainVisual = visual;
        train.TrainId = id;
        // No camera rig follows it here (the cameras are not in these tests).
        Set(train, "m_TrainCameraAnchorController", null);
        return train;
    }
}
