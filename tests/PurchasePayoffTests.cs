using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using TelraTia.PackDefinitionModule;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

// The purchase payoff: a test-approved buy of a single pack on the store screen plays the pack's cards, its train leaves,
// the payoff ends and the store closes.
public class PurchasePayoffTests : EngineTest
{
    [Fact]
    public void AnApprovedBuyOfAPackFliesItsCardsToTheCollectionAndEndsThePayoff()
    {
        // Opened from the settings (the parents' side), the buy button needs no age gate.
        MissionMapTests.Boot();
        FlowManager.Instance.TriggerAction("GO_TO_SETTINGS");
        EngineHost.Frames(5);
        // The store pack prefab's buy button buys through the pack's own controller.
        var pack = Resources.Load<LorvoliaStoreScrollDataItem>("Prefabs/Store/StorePack");
        MissionMapTests.FillDeeper(pack.gameObject);
        typeof(TelraTia.StoreFront.StoreBuyButton).GetField("m_PackController", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pack.BuyButton, pack.StorePackController);
        StoreBrowseTests.OpenStore("PercyPack");
        EngineHost.Wait(3f);
        var store = Object.FindObjectOfType<LorvoliaStoreView>();
        // The payoff's card anchor for a single train's pack.
        var payoffAnchors = (List<Transform>)typeof(StorePayoff).GetField("m_SinglePackCardAnchors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<StorePayoff>());
        payoffAnchors.Add(new GameObject("m_SinglePackCardAnchor").transform);
        payoffAnchors[0].SetParent(Object.FindObjectOfType<StorePayoff>().transform, false);
        var controller = Object.FindObjectOfType<LorvoliaStoreScrollItemController>();
        var item = (LorvoliaStoreScrollDataItem)controller.ScrollData.GetScrollDataItemItemByItemId("PercyPack");
        Assert.False(item.BuyButton.IsAgeGateEnabled);
        // A single train's pack holds the one preview track its train runs on.
        var tracks = item.StorePackPresentationController.StoreCharacterPreviewTrackControllers;
        tracks.RemoveAll(t => t.ActiveTrain == null);

        UnityPurchasing.ApproveNextPurchaseForTests();
        var button = item.BuyButton.transform.Find("m_Button").GetComponent<UIButton>();
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
        EngineHost.Frames(1);
        Assert.True(PackStoreUtility.IsProductPurchased("PercyPack"));
        Assert.Equal("STORE", FlowManager.Instance.CurrentView.Key);

        // The payoff plays when the store regains focus (the purchase dialog gone).
        store.GainFocus(new Dictionary<string, object>());
        // (The store's own payoff-done handler runs after the test notes the payoff's end.)
        var payoff = Object.FindObjectOfType<StorePayoff>();
        var storeDone = payoff.m_OnPayoffDone;
        bool done = false;
        payoff.m_OnPayoffDone = () => { done = true; storeDone(); };
        var cards = item.StorePackPresentationController.StorePackCardsController.Cards;
        bool shown = false;
        for (int i = 0; i < 600 && !done; i++)
        {
            EngineHost.Frame();
            shown |= cards.Count > 0 && cards[0] != null && cards[0].gameObject.activeInHierarchy;
        }
        EngineHost.Frames(5);
        Assert.True(shown);
        Assert.True(done);
        // The payoff done, the store closes back to where it was opened from.
        Assert.Equal("SETTINGS", FlowManager.Instance.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<LorvoliaStoreView>());
    }
}
