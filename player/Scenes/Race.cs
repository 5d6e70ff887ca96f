// The race scenes' content: the versus loading screen prefab (the rival's seven stars, the reward's cogs waiting
// hidden, where the trains come from and where they crash), the game scene's train prefab (its parts on its own
// vehicle, which fires the track's events) and the race's services as the track scene holds them (the race phases
// NONE to END, the two players' cameras, the HUD's parts, the tachometers' needles).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    const int RIVAL_STARS = 7;

    // Loaded by the boot services' loading screen service.
    static void VersusLoadingScreen()
    {
        var loading = Resources.Load<GGTLoadingScreen>("Prefabs/Loading/GGTLoading");
        var stars = (GGTLoadingScreenRivalStars)Get(loading, "m_RightStars");
        var list = (List<GameObject>)Get(stars, "m_RivalStars");
        for (int i = list.Count; i < RIVAL_STARS; i++)
        {
            var star = new GameObject("Star" + i);
            star.transform.SetParent(stars.transform, false);
            list.Add(star);
        }
        // The reward's cogs wait hidden.
        foreach (string cog in new[] { "m_CogPiece1", "m_CogPiece2", "m_CogPiece3" })
        {
            ((GameObject)Get(loading, cog)).SetActive(false);
        }
        // Where the trains come from, where they crash and where they end.
        Action<string, float> place = (field, x) => ((Transform)Get(loading, field)).localPosition = new Vector3(x, 0f, 0f);
        place("m_LeftTrainOutViewPosition", -1000f);
        place("m_LeftTrainInViewPosition", -300f);
        place("m_LeftTrainFinalViewPosition", -200f);
        place("m_RightTrainOutViewPosition", 1000f);
        place("m_RightTrainInViewPosition", 300f);
        place("m_RightTrainFinalViewPosition", 200f);
    }

    // The game scene loads the train prefab: its parts point at its own vehicle, which fires the track's events.
    static void GameScene(GameObject root)
    {
        var train = Resources.Load<TrainController>("Prefabs/Trains/BasicTrain");
        var vehicle = (GGTVehicleBase)Get(train, "m_TrainVehicle");
        Set(vehicle, "m_TriggerTrackAttachedEvents", true);
        foreach (TrainCameraAnchorController anchors in train.GetComponentsInChildren<TrainCameraAnchorController>(true))
        {
            Set(anchors, "m_VehicleBase", vehicle);
        }
    }

    // The race's services prefab as the track scene holds it (made once).
    public static GameSceneServices RaceServicesPrefab()
    {
        var services = Resources.Load<GameSceneServices>("GameSceneServices");
        Transform context = services.RaceController.RaceContext.transform;
        if (context.childCount > 0) return services;

        // The race's phases, each naming the next.
        foreach (var state in new[] { Tuple.Create("NONE", typeof(RaceNoneState), ""), Tuple.Create("INIT", typeof(RaceInitState), "PREVIEW"),
            Tuple.Create("PREVIEW", typeof(RacePreviewState), "START"), Tuple.Create("START", typeof(RaceStartState), "RACING"),
            Tuple.Create("RACING", typeof(RaceRacingState), ""), Tuple.Create("END", typeof(RaceEndState), "") })
        {
            var go = new GameObject(state.Item1);
            go.transform.SetParent(context, false);
            var raceState = (RaceBaseState)go.AddComponent(state.Item2);
            raceState.m_RaceStateId = state.Item1;
            raceState.m_NextRaceStateId = state.Item3;
        }
        // Each player's cameras.
        var cameras = (List<PlayerCamerasController>)Get(services.GameCamerasController, "m_PlayerCamerasControllers");
        foreach (string side in new[] { "Left", "Right" })
        {
            var playerCameras = Resources.Load<PlayerCamerasController>("Cameras/" + side + "/PlayerCamerasController");
            playerCameras.transform.SetParent(services.GameCamerasController.transform, false);
            cameras.Add(playerCameras);
        }

        // The HUD's parts, a few levels deeper than the filling goes, with their lists and renderers.
        for (int pass = 0; pass < 3; pass++)
        {
            EngineHost.FillDeeper(services.gameObject);
            foreach (MonoBehaviour behaviour in services.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Entries(behaviour);
            }
        }

        // The tachometers' needles are the ones their dials turn, each needle's tip a child of it.
        foreach (Tachometer tachometer in services.GetComponentsInChildren<Tachometer>(true))
        {
            var needle = (Transform)Get(Get(tachometer, "m_NeedleDial"), "m_NeedleAnchor");
            Set(tachometer, "m_NeedleAnchor", needle);
            var tip = (Transform)Get(tachometer, "m_NeedlePointAnchor");
            tip.SetParent(needle, false);
            tip.localPosition = new Vector3(-1f, 0f, 0f);
        }
        return services;
    }

    // The lists a HUD part holds have an entry per stat level (a base zone and five upgrades: meter zones, notches,
    // sprites); a renderer it asks for is a mesh renderer.
    const int STAT_LEVELS = 6;

    static void Entries(MonoBehaviour behaviour)
    {
        for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(Any))
            {
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                if (field.FieldType == typeof(Renderer) && (UnityEngine.Object)field.GetValue(behaviour) == null)
                {
                    field.SetValue(behaviour, Entry(typeof(Renderer), field.Name, behaviour.transform));
                }
                var list = field.GetValue(behaviour) as IList;
                if (list == null || list.Count > 0 || !field.FieldType.IsGenericType) continue;
                for (int i = 0; i < STAT_LEVELS; i++)
                {
                    object entry = Entry(field.FieldType.GetGenericArguments()[0], field.Name + i, behaviour.transform);
                    if (entry == null) break;
                    list.Add(entry);
                }
            }
        }
    }

    // One entry of a list: a child holding the part, or a plain item whose parts are children.
    static object Entry(Type type, string name, Transform parent)
    {
        if (type == typeof(Renderer)) type = typeof(MeshRenderer);
        if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            if (type == typeof(GameObject)) return child;
            return type == typeof(Transform) ? child.transform : child.AddComponent(type);
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (!type.IsClass || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false)) return null;
        object item = Activator.CreateInstance(type, true);
        foreach (FieldInfo field in type.GetFields(Any))
        {
            if (field.GetValue(item) == null) field.SetValue(item, Entry(field.FieldType, field.Name, parent));
        }
        return item;
    }
}
