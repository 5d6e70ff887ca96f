using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelraTia.PackDefinitionModule;
using TelraTia.StoreFront;
using TelraTia.Videos.VideoResources;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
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
        // That pack has no video: its own voice-over presents it.
        Assert.Same(RaceLayout.Get<AudioClip>(Resources.Load<VoiceoverResource>("Voiceovers/STORE_PACK_JAMES"), "m_AudioClip"), VoiceoverManager.Instance.GetComponent<AudioSource>().clip);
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

    // The store as the flow opens it at the named pack; the Percy pack's data holds a video here.
    internal static void OpenStore(string packName)
    {
        var data = Resources.Load<StorePackScriptableObject>("ScriptableObjects/StorePackScriptableObject").GetStorePackData("PercyPack");
        var video = ScriptableObject.CreateInstance<VideoResource>();
        video.Clip = Resources.Load<VideoClip>("Videos/ChillyCastlePack");
        typeof(StorePackScriptableObject.StorePackData).GetField("m_VideoResource", FIELDS).SetValue(data, video);

        Flow.TriggerAction("GO_TO_STORE", new Dictionary<string, object> { { LorvoliaStoreView.SNAP_TO_PACK_KEY, packName } });
        EngineHost.Frames(5);
    }
}
