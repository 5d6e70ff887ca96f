using System;
using System.Collections.Generic;
using System.Linq;
using TelraTia.PackDefinitionModule;
using TelraTia.StoreFront;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

// The purchase payoff: a test-approved buy on the store screen plays the payoff (a single pack's cards and train, or the
// unlock-all pack's parade of the newly owned trains), the payoff ends and the store closes back to where it was opened from.
public class PurchasePayoffTests : EngineTest
{
    [Fact]
    public void AnApprovedBuyOfAPackFliesItsCardsToTheCollectionAndEndsThePayoff()
    {
        OpenStoreFromSettings("PercyPack");
        var controller = Object.FindObjectOfType<LorvoliaStoreScrollItemController>();
        var item = (LorvoliaStoreScrollDataItem)controller.ScrollData.GetScrollDataItemItemByItemId("PercyPack");

        var cards = item.StorePackPresentationController.StorePackCardsController.Cards;
        bool shown = false;
        BuyAndPlayPayoff(item.BuyButton, "PercyPack", () => shown |= cards.Count > 0 && cards[0] != null && cards[0].gameObject.activeInHierarchy);
        Assert.True(shown);
    }

    [Fact]
    public void AnApprovedBuyOfTheUnlockAllPackParadesTheNewlyOwnedTrainsAndOwnsEveryPack()
    {
        OpenStoreFromSettings("PercyPack");
        var unlockAll = Object.FindObjectOfType<UnlockAllLorvoliaStoreBuyButton>();
        Assert.True(unlockAll.IsPurchasable);
        var locked = GGTTrainCollectionData.s_IntegratedTrainIds.Where(t => !CharactersService.IsCharacterUnlocked(t)).ToList();
        Assert.NotEmpty(locked);

        // The payoff's tracks take the newly owned trains in turns.
        var tracks = RaceLayout.Get<List<StoreCharacterPreviewTrackController>>(Object.FindObjectOfType<StorePayoff>(), "m_UnlockAllPayoffTrackController");
        var paraded = new HashSet<GameEnums.eTrainIDs>();
        BuyAndPlayPayoff(unlockAll, "UltimateBundle", () => paraded.UnionWith(tracks.Where(t => t.ActiveTrain != null).Select(t => t.ActiveTrain.TrainID)));
        Assert.Equal(locked.OrderBy(t => t), paraded.OrderBy(t => t));
        Assert.All(GameConstants.STORE_PRIORITY_PACK_ORDER, pack => Assert.True(PackStoreUtility.IsProductPurchased(pack), pack));
        Assert.All(GGTTrainCollectionData.s_IntegratedTrainIds, t => Assert.True(CharactersService.IsCharacterUnlocked(t)));
    }

    // The store opened from the settings (the parents' side: the buy buttons need no age gate), its scene holding the
    // unlock-all offer (its buy button on the offer's panels) and the payoff's tracks and card anchors.
    static void OpenStoreFromSettings(string packName)
    {
        MissionMapTests.Boot();
        FlowManager.Instance.TriggerAction("GO_TO_SETTINGS");
        EngineHost.Frames(5);
        StoreBrowseTests.OpenStore(packName);
        EngineHost.Wait(3f);
        Assert.All(Object.FindObjectsOfType<StoreBuyButton>(), b => Assert.False(b.IsAgeGateEnabled));
    }

    // Buys the pack through its button (the billing answering paid this once), then plays the payoff when the store
    // regains focus (the purchase dialog gone), calling eachFrame every frame, until the store has closed back to the settings.
    static void BuyAndPlayPayoff(LorvoliaStoreBuyButton buyButton, string packName, Action eachFrame)
    {
        var store = Object.FindObjectOfType<LorvoliaStoreView>();
        UnityPurchasing.ApproveNextPurchaseForTests();
        MissionMapTests.Tap(buyButton.transform.Find("m_Button").GetComponent<UIButton>());
        Assert.True(PackStoreUtility.IsProductPurchased(packName));
        Assert.Equal("STORE", FlowManager.Instance.CurrentView.Key);

        store.GainFocus(new Dictionary<string, object>());
        // (The store's own payoff-done handler runs after the test notes the payoff's end.)
        var payoff = Object.FindObjectOfType<StorePayoff>();
        var storeDone = payoff.m_OnPayoffDone;
        bool done = false;
        payoff.m_OnPayoffDone = () => { done = true; storeDone(); };
        for (int i = 0; i < 1200 && !done; i++)
        {
            EngineHost.Frame();
            eachFrame();
        }
        EngineHost.Frames(5);
        Assert.True(done);
        // The payoff done, the store closes back to where it was opened from.
        Assert.Equal("SETTINGS", FlowManager.Instance.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<LorvoliaStoreView>());
    }
}
