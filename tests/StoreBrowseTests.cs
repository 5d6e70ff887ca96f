using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelraTia.PackDefinitionModule;
using TelraTia.StoreFront;
using TelraTia.Videos.VideoResources;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

// The store screen as the flow opens it: its packs scroll in the store's priority order, one centred at a time.
public class StoreBrowseTests : EngineTest
{
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static FlowManager Flow { get { return FlowManager.Instance; } }

    [Fact]
    public void TheStoreOpensCentredOnTheNamedPackWhichPresentsItsTrainsAndVideo()
    {
        MissionMapTests.Boot();
        OpenStore("PercyPack");
        Assert.Equal("STORE", Flow.CurrentView.Key);

        // Every pack is unowned: they scroll in the store's priority order.
        var controller = Object.FindObjectOfType<LorvoliaStoreScrollItemController>();
        var ids = controller.ScrollData.ComponentList.Select(c => c.ItemId).ToList();
        Assert.Equal(GameConstants.STORE_PRIORITY_PACK_ORDER, ids);

        // The named pack comes to the centre; it shows its trains' tracks and plays its video.
        var presentation = ((LorvoliaStoreScrollDataItem)controller.ScrollData.GetScrollDataItemItemByItemId("PercyPack")).StorePackPresentationController;
        var player = presentation.StoreVideoController.transform.Find("m_LandanoVideoPlayer/m_Player").GetComponent<VideoPlayer>();
        bool played = false;
        for (int i = 0; i < 240; i++)
        {
            EngineHost.Frame();
            played |= player.isPlaying;
        }
        Assert.True(RaceLayout.Get<bool>(presentation, "m_IsActive"));
        Assert.True(played);
        Assert.Equal("PercyPack", Centred(controller).ItemId);

        // A scroll to the next pack stops the presentation and starts that pack's.
        controller.ScrollToNext();
        EngineHost.Wait(3f);
        Assert.Equal("JamesPack", Centred(controller).ItemId);
        Assert.False(RaceLayout.Get<bool>(presentation, "m_IsActive"));
        Assert.True(RaceLayout.Get<bool>(Centred(controller).StorePackPresentationController, "m_IsActive"));
        // (The train visuals hold no possible stunts here: their empty stunt bags' complaint is left out.)
        Assert.Empty(Debug.Errors.Where(e => !e.StartsWith("There are no elements added to the Probability Shuffle Bag")));
    }

    [Fact]
    public void FromTheMainMenuABuyAsksTheAgeGateWhoseAdultAnswerBuysUnpaidAndWhoseFailureClosesTheStore()
    {
        MissionMapTests.Boot();
        for (int i = 0; i < 300 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++) EngineHost.Frame();
        OpenStore("PercyPack");
        EngineHost.Wait(3f);
        var controller = Object.FindObjectOfType<LorvoliaStoreScrollItemController>();
        var item = (LorvoliaStoreScrollDataItem)controller.ScrollData.GetScrollDataItemItemByItemId("PercyPack");
        var button = item.BuyButton.transform.Find("m_Button").GetComponent<UIButton>();
        var failed = new List<string>();
        StoreFrontUnityIAPUtility.Instance.PurchaseFailed += id => failed.Add(id);

        // An adult's birth year: the gate closes back to the store, which buys, and the store answers unpaid.
        MissionMapTests.Tap(button);
        EngineHost.Frames(3);
        Assert.Equal("AGE_GATE", Flow.CurrentView.Key);
        Assert.Empty(failed);
        AdsTests.AnswerBirthYear(Object.FindObjectOfType<TelraTia.AgeGates.Legacy.Views.BirthYearAgeGateView>(), 1980);
        EngineHost.Frames(5);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(new[] { "PercyPack" }, failed);
        Assert.False(PackStoreUtility.IsProductPurchased("PercyPack"));

        // A child's: no purchase, and the store closes back to the main menu.
        MissionMapTests.Tap(button);
        EngineHost.Frames(3);
        AdsTests.AnswerBirthYear(Object.FindObjectOfType<TelraTia.AgeGates.Legacy.Views.BirthYearAgeGateView>(), System.DateTime.Now.Year - 6);
        EngineHost.Frames(5);
        Assert.Equal(new[] { "PercyPack" }, failed);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
    }

    static LorvoliaStoreScrollDataItem Centred(ScrollItemController controller)
    {
        return (LorvoliaStoreScrollDataItem)controller.ScrollData.ComponentList[controller.ScrollItemReferenceIndex[controller.SelectedIndex]];
    }

    internal static void OpenStore(string packName)
    {
        // The store pack prefab: its preview tracks, cards and box as the prefab holds them.
        var pack = Resources.Load<LorvoliaStoreScrollDataItem>("Prefabs/Store/StorePack").gameObject;
        // Its collider sets the packs' spacing in the scroll.
        pack.AddComponent<BoxCollider>().size = new Vector3(400f, 300f, 1f);
        // A preview track for the train of a pack (the store's packs hold one train at most); its buy button buys
        // through the pack's own controller.
        MissionMapTests.FillDeeper(pack);
        var presentation = pack.GetComponent<LorvoliaStoreScrollDataItem>().StorePackPresentationController;
        RaceLayout.Set(pack.GetComponent<LorvoliaStoreScrollDataItem>().BuyButton, "m_PackController", pack.GetComponent<LorvoliaStoreScrollDataItem>().StorePackController);
        var track = new GameObject("m_StoreCharacterPreviewTrackController0");
        track.transform.SetParent(presentation.transform, false);
        presentation.StoreCharacterPreviewTrackControllers.Add(track.AddComponent<StoreCharacterPreviewTrackController>());
        LayOutPreviewTracks(pack);
        // A card anchor for a single train's pack.
        RaceLayout.Get<List<Transform>>(presentation.StorePackCardsController, "m_CardAnchors").RemoveRange(1, 7);
        // The Percy pack's data holds its video.
        var data = Resources.Load<StorePackScriptableObject>("ScriptableObjects/StorePackScriptableObject").GetStorePackData("PercyPack");
        var video = ScriptableObject.CreateInstance<VideoResource>();
        video.Clip = Resources.Load<VideoClip>("Videos/ChillyCastlePack");
        typeof(StorePackScriptableObject.StorePackData).GetField("m_VideoResource", FIELDS).SetValue(data, video);

        SceneManager.sceneLoaded += LayOutStore;
        Flow.TriggerAction("GO_TO_STORE", new Dictionary<string, object> { { LorvoliaStoreView.SNAP_TO_PACK_KEY, packName } });
        EngineHost.Frames(5);
    }

    // The preview tracks under root (and the lists of parts they hold): each runs its rail pieces, 10 long,
    // from its start anchor to its end anchor 60 further.
    internal static void LayOutPreviewTracks(GameObject root)
    {
        MissionMapTests.FillLists(root);
        MissionMapTests.FillDeeper(root);
        MissionMapTests.FillLists(root);
        MissionMapTests.FillDeeper(root);
        foreach (var piece in root.GetComponentsInChildren<CharacterPreviewTrack>(true))
        {
            RaceLayout.Get<Transform>(piece, "m_EndAnchor").localPosition = new Vector3(10f, 0f, 0f);
        }
        foreach (var track in root.GetComponentsInChildren<StoreCharacterPreviewTrackController>(true))
        {
            RaceLayout.Get<List<CharacterPreviewTrack>>(track, "m_Tracks").RemoveRange(2, 6);
            RaceLayout.Get<Transform>(track, "m_StartAnchor").localPosition = new Vector3(-30f, 0f, 0f);
            RaceLayout.Get<Transform>(track, "m_EndAnchor").localPosition = new Vector3(30f, 0f, 0f);
        }
    }

    // The store scene: its scroll controller is the store's own, over the view's scroll data.
    static void LayOutStore(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "LorvoliaStoreView") return;
        SceneManager.sceneLoaded -= LayOutStore;
        var root = scene.GetRootGameObjects()[0];
        var view = root.GetComponent<LorvoliaStoreView>();
        var scrollData = RaceLayout.Get<LorvoliaStoreScrollData>(view, "m_ScrollData");
        var plain = RaceLayout.Get<ScrollItemController>(view, "m_ScrollItemController");
        var controller = plain.gameObject.AddComponent<LorvoliaStoreScrollItemController>();
        Object.DestroyImmediate(plain);
        typeof(LorvoliaStoreView).GetField("m_ScrollItemController", FIELDS).SetValue(view, controller);
        MissionMapTests.FillDeeper(root);
        typeof(ScrollItemController).GetField("m_ScrollData", FIELDS).SetValue(controller, scrollData);
        foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var field = type.GetField("m_ScrollData", FIELDS | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(ScrollData)) field.SetValue(behaviour, scrollData);
            }
        }
    }
}
