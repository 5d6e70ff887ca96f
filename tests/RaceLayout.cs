using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A small level laid out in code as a track scene holds it (straight rails, a lane, its events), and the
// application and race-scene services as their scenes hold them.
public static class RaceLayout
{
    // Sets a serialized field, as scene or prefab data would.
    public static void Set(object target, string field, object value)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    // What the scene's data gives the fields the filler leaves null: deeper objects than it goes, and a mesh
    // renderer where a renderer is asked for.
    public const int ListLength = 6;

    public static void GiveRenderers(GameObject root)
    {
        MethodInfo fill = typeof(Object).Assembly.GetType("UnityEngine.Serializer").GetMethod("Fill", BindingFlags.Static | BindingFlags.NonPublic);
        MethodInfo make = typeof(Object).Assembly.GetType("UnityEngine.Serializer").GetMethod("DefaultFor", BindingFlags.Static | BindingFlags.NonPublic);
        for (int pass = 0; pass < 3; pass++)
        {
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                fill.Invoke(null, new object[] { behaviour, 0 });
                // Lists the scene fills: a few items each (zones, sprites, notches).
                for (System.Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
                        var list = f.GetValue(behaviour) as System.Collections.IList;
                        System.Type item = f.FieldType.GetGenericArguments()[0];
                        if (list == null || list.Count > 0 || item.IsAbstract || item == typeof(string)) continue;
                        if (!typeof(Component).IsAssignableFrom(item) && item != typeof(GameObject) && !(item.IsClass && item.IsDefined(typeof(System.SerializableAttribute), false)) && !(item.IsValueType && !item.IsPrimitive && !item.IsEnum && item.IsDefined(typeof(System.SerializableAttribute), false))) continue;
                        for (int i = 0; i < ListLength; i++)
                        {
                            object value = item.IsValueType ? System.Activator.CreateInstance(item) : make.Invoke(null, new object[] { item, f.Name + i, behaviour, 0 });
                            if (value != null) list.Add(value);
                        }
                    }
                }
            }
        }
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            for (System.Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType == typeof(Renderer) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && (Object)f.GetValue(behaviour) == null)
                    {
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(behaviour.transform, false);
                        f.SetValue(behaviour, child.AddComponent<MeshRenderer>());
                    }
                }
            }
        }
    }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    public static T Get<T>(object target, string field)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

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
        GameSceneServices services = Object.Instantiate(Resources.Load<GameSceneServices>("GameSceneServices"));
        GiveRenderers(services.gameObject);
        // The tachometer's needle is the one its dial turns, its tip a child of it.
        foreach (Tachometer tachometer in services.GetComponentsInChildren<Tachometer>(true))
        {
            Transform needle = Get<Transform>(Get<DialController>(tachometer, "m_NeedleDial"), "m_NeedleAnchor");
            Set(tachometer, "m_NeedleAnchor", needle);
            Transform tip = Get<Transform>(tachometer, "m_NeedlePointAnchor");
            tip.SetParent(needle, false);
            tip.localPosition = new Vector3(-1f, 0f, 0f);
        }
        services.TimeScaleService.Init();
        services.GameUIService.Init();
        services.GameSceneAudioService.Init();
        services.PlayerEvaluationService.Init();
        Call(services.RaceController, "AssignTrains", left, right);
        Call(services.RaceController, "InitTrains");
        return services;
    }

    public static TrackAnchor Anchor(Transform parent, string name, Vector3 position, Vector3 outward)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.LookRotation(outward);
        var anchor = go.AddComponent<TrackAnchor>();
        anchor.m_AnchorPosition = go.transform;
        return anchor;
    }

    public static TrackPath Path(Transform parent, string id, TrackAnchor start, TrackAnchor end, params string[] connectingPaths)
    {
        var go = new GameObject("Path" + id);
        go.transform.SetParent(parent, false);
        var path = go.AddComponent<TrackPath>();
        path.m_Id = id;
        path.m_StartAnchor = start;
        path.m_EndAnchor = end;
        path.m_ConnectingPaths.AddRange(connectingPaths);
        return path;
    }

    // An event at a ratio on a path holding the given components (made as children of the event).
    public static TrackAttachedEvent Event(TrackPath path, float ratio, string name, params System.Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(path.transform, false);
        var trackEvent = go.AddComponent<TrackAttachedEvent>();
        trackEvent.m_TrackPath = path;
        trackEvent.m_RatioOnPath = ratio;
        var list = Get<List<TrackAttachedEventComponent>>(trackEvent, "m_TrackAttachedEventComponents");
        foreach (System.Type type in components)
        {
            var child = new GameObject(type.Name);
            child.transform.SetParent(go.transform, false);
            list.Add((TrackAttachedEventComponent)child.AddComponent(type));
        }
        go.SetActive(true);
        return trackEvent;
    }

    // A lane: a square loop of four straight paths of the given side, starting at the origin of the lane going +z;
    // its first event holds the start marker. Ids are prefixed by the lane's name.
    public static RaceLane Lane(Transform track, string name, Vector3 origin, float side, out List<TrackPath> paths)
    {
        var laneObject = new GameObject(name);
        laneObject.SetActive(false);
        laneObject.transform.SetParent(track, false);
        laneObject.transform.localPosition = origin;
        Vector3[] corners = { Vector3.zero, new Vector3(0f, 0f, side), new Vector3(side, 0f, side), new Vector3(side, 0f, 0f) };
        paths = new List<TrackPath>();
        for (int i = 0; i < 4; i++)
        {
            Vector3 from = corners[i], to = corners[(i + 1) % 4];
            Vector3 direction = (to - from).normalized;
            paths.Add(Path(laneObject.transform, name + i,
                Anchor(laneObject.transform, name + "Start" + i, from, -direction),
                Anchor(laneObject.transform, name + "End" + i, to, direction),
                name + ((i + 1) % 4), name + ((i + 3) % 4)));
        }
        var lane = laneObject.AddComponent<RaceLane>();
        Set(lane, "m_StartTrackPath", paths[0]);
        Set(lane, "m_SecondTrackPath", paths[1]);
        laneObject.SetActive(true);
        Event(paths[0], 0.1f, name + "Start", typeof(StartTrackAttachedEventComponent));
        return lane;
    }

    // The track scene: two lanes side by side under a RaceUtilities, baked as the editor bakes them (UpdateInfos).
    public static RaceUtilities Track(float side, out List<TrackPath> left, out List<TrackPath> right)
    {
        RaceUtilities utilities = Object.Instantiate(Resources.Load<RaceUtilities>("Track"));
        RaceLane leftLane = Lane(utilities.transform, "L", Vector3.zero, side, out left);
        RaceLane rightLane = Lane(utilities.transform, "R", new Vector3(-20f, 0f, -20f), side + 40f, out right);
        Get<List<RaceLane>>(utilities, "m_RaceLanes").AddRange(new[] { leftLane, rightLane });
        utilities.UpdateInfos();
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
    // The race scene's services as the track scene holds them once the race scene test has laid them out: the
    // lists and renderers the filler leaves empty, the tachometer's needle turning with its dial.
    public static void FillRaceSceneServices(GameSceneServices services)
    {
        GiveRenderers(services.gameObject);
        foreach (Tachometer tachometer in services.GetComponentsInChildren<Tachometer>(true))
        {
            Transform needle = Get<Transform>(Get<DialController>(tachometer, "m_NeedleDial"), "m_NeedleAnchor");
            Set(tachometer, "m_NeedleAnchor", needle);
            Transform tip = Get<Transform>(tachometer, "m_NeedlePointAnchor");
            tip.SetParent(needle, false);
            tip.localPosition = new Vector3(-1f, 0f, 0f);
        }
    }
}
