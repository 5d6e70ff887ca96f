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

        RaceControls(services.GameUIService);

        // The go buttons' dials: the needle turning from its first zone's start, each zone ending 22° further round.
        foreach (AccelerationButton button in services.GetComponentsInChildren<AccelerationButton>(true))
        {
            var needle = (Transform)Get(Get(button, "m_Dial"), "m_NeedleAnchor");
            var zones = (IList)Get(button, "m_GoMeterZones");
            ((Transform)Get(zones[0], "ZoneStartAnchor")).position = needle.position + Vector3.left;
            for (int i = 0; i < zones.Count; i++)
            {
                float angle = (i + 1) * 22f * Mathf.Deg2Rad;
                ((Transform)Get(zones[i], "ZoneEndAnchor")).position = needle.position + new Vector3(-Mathf.Cos(angle), Mathf.Sin(angle), 0f);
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

    // What a player touches in a race (GUI units): each player's controls at his side of the screen (the single
    // player's on the right), the tap area low and the boost and event buttons above it; the pause button in its
    // panel at the top corner away from the player's controls (the other corner once sides are switched, the middle
    // in two-player); the fly-by's skip button; the pause menu's and the end menu's buttons in the middle.
    static void RaceControls(GameUIService ui)
    {
        foreach (var side in new[] { Tuple.Create("m_LeftPlayerControls", -400f), Tuple.Create("m_RightPlayerControls", 400f) })
        {
            var controls = (PlayerControls)Get(ui, side.Item1);
            controls.transform.position = new Vector3(side.Item2, -250f, 0f);
            Touchable(controls, "m_TapButton", side.Item2, -250f, 220f, 220f);
            Touchable(controls, "m_BoostButton", side.Item2, -30f, 150f, 150f);
            Touchable(controls, "m_EventButton", side.Item2, 120f, 150f, 150f);
        }
        ((Transform)Get(ui, "m_SinglePlayerPausePanelAnchor")).position = new Vector3(-450f, 330f, 0f);
        ((Transform)Get(ui, "m_SinglePlayerPausePanelSwitchAnchor")).position = new Vector3(450f, 330f, 0f);
        ((Transform)Get(ui, "m_MultiplayerPausePanelAnchor")).position = new Vector3(0f, 330f, 0f);
        var pausePanel = (Transform)Get(ui, "m_PauseButtonPanelContainer");
        pausePanel.position = new Vector3(-450f, 330f, 0f);
        ((Component)Get(ui, "m_PauseButton")).transform.SetParent(pausePanel, false);
        Touchable(ui, "m_PauseButton", -450f, 330f, 100f, 100f);
        Touchable(ui, "m_RacePreviewSkipButton", 0f, -300f, 200f, 100f);

        // The pause menu holds its single-player and its two-player set of buttons, one set shown at a time.
        PauseMenuController pause = ui.PauseMenuController;
        var menu = (GameObject)Get(pause, "m_Container");
        foreach (string set in new[] { "SP", "MP" })
        {
            var container = (GameObject)Get(pause, set == "SP" ? "m_SingleplayerContainer" : "m_MultiplayerContainer");
            container.transform.SetParent(menu.transform, false);
            string[] buttons = { "m_PauseResumeButton", "m_PauseRestartButton", "m_PauseCharacterSelectButton", "m_PauseSwitchControlsButton" };
            for (int i = 0; i < (set == "SP" ? 4 : 3); i++)
            {
                var button = (Component)Get(pause, buttons[i] + set);
                button.transform.SetParent(container.transform, false);
                Touchable(button, 0f, 100f - 100f * i, 200f, 80f);
            }
        }

        Touchable(ui, "m_EndRaceRestartButton", -200f, -100f, 150f, 150f);
        Touchable(ui, "m_EndRaceCharacterSelectButton", 0f, -100f, 150f, 150f);
        Touchable(ui, "m_EndRaceQuitOrMapSelectionButton", 200f, -100f, 150f, 150f);

        // The HUD is seen, and touched, through the GUI camera only, as the menus are.
        OnGuiLayer(ui.gameObject);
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

    // One entry of a list: a child holding the part, or a plain item (class or struct) whose parts are children.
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
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false)) return null;
        object item = Activator.CreateInstance(type, true);
        foreach (FieldInfo field in type.GetFields(Any))
        {
            if (field.GetValue(item) == null) field.SetValue(item, Entry(field.FieldType, field.Name, parent));
        }
        return item;
    }
}
