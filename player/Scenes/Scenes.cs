// What the unwritten scene and prefab files would hold beyond the engine stand-in's filling (DESIGN.md: scene
// content), applied as each scene loads: the right subclass in a field, list entries, the boot services' data,
// and each touch target's collider at its own place in the view of the camera that TouchManager raycasts with
// (the GUI camera: 1024 x 768 GUI units around the origin). One method a scene, named after it; the player and
// the tests use this same content. Art stays blank placeholders.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    // The layer of the menus' objects, which only the GUI camera sees.
    public const string GUI_LAYER = "GUI";

    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // The boot scene's builder calls this: each scene loaded after it gets its content.
    public static void Apply()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            switch (root.name)
            {
                case "GameRelatedInitializerView": Services(root); VersusLoadingScreen(); break;
                case "MainMenuView": MainMenu(root); break;
                case "PlayerSelectionView": PlayerSelection(root); break;
                case "TwoPlayerSelectionView": TwoPlayerSelection(root); break;
                case "TrackSelectionView": TrackSelection(root); break;
                case "CardCollectionView": CardCollection(root); break;
                case "LorvoliaStoreView": Store(root); break;
                case "TelraTia.AgeGates.Legacy.Views.BirthYearAgeGateView": AgeGate(root); break;
                case "MissionSelectionView": MissionSelection(root); break;
                case "CardEvolutionSceneView": CardEvolution(root); break;
                case "SettingsView": Settings(root); break;
                case "TwoPlayersLockedPopupView": TwoPlayersLockedPopup(root); break;
                case "TelraTia.BelnoTra.Views.Dialogs.DialogPromptView": DialogPrompt(root); break;
                case "VideoPlayerView": VideoPlayer(root); break;
                case "GameSceneView": GameScene(root); BoostPrefabs(); break;
                default: if (IsTrackScene(root.name)) Track(root); break;
            }
            if (root.GetComponent<View>() != null && root.GetComponent<GameSceneView>() == null)
            {
                OnGuiLayer(root);
            }
        }
    }

    #region Helpers

    public static object Get(object target, string field)
    {
        return Field(target, field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    static FieldInfo Field(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, Any);
            if (info != null) return info;
        }
        throw new ArgumentException(field);
    }

    // A touch target: put at (x, y) in GUI units, keeping its depth, with a collider of the given size.
    static T Touchable<T>(T target, float x, float y, float width, float height) where T : Component
    {
        Vector3 position = target.transform.position;
        target.transform.position = new Vector3(x, y, position.z);
        BoxCollider collider = target.GetComponent<BoxCollider>() ?? target.gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(width, height, 1f);
        return target;
    }

    // An object, with its children, seen and touched through the GUI camera only.
    static void OnGuiLayer(GameObject target)
    {
        GenericFunctions.SetLayerRecursively(target, LayerMask.NameToLayer(GUI_LAYER));
    }

    // The touch target that the owner's serialized field holds.
    static Component Touchable(Component owner, string field, float x, float y, float width, float height)
    {
        return Touchable((Component)Get(owner, field), x, y, width, height);
    }

    #endregion
}
