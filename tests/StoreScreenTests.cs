using System.Collections.Generic;
using TelraTia.PackDefinitionModule;
using TelraTia.StoreFront;
using TelraTia.StoreFront.Views;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

// The store screen's buy buttons, as a store pack lays them out: the button, its pack controller and the price texts.
public class StoreScreenTests : EngineTest
{
    [Fact]
    public void BuyingFailsUnpaidThenTheApprovedPurchaseOwnsThePackAndHidesItsBuyButton()
    {
        var buyButton = PackBuyButton("PercyPack", false);
        var heard = new List<string>();
        StoreFrontUnityIAPUtility.Instance.PurchaseFailed += id => heard.Add("failed " + id);
        StoreFrontUnityIAPUtility.Instance.PurchaseSucceeded += id => heard.Add("bought " + id);
        Assert.True(buyButton.IsPurchasable);
        Assert.True(Part(buyButton, "m_Button").activeSelf);
        Assert.False(Part(buyButton, "m_PurchasedAnchor").activeSelf);

        Tap(buyButton);
        Assert.Equal(new[] { "failed PercyPack" }, heard);
        Assert.False(PackStoreUtility.IsProductPurchased("PercyPack"));
        Assert.True(Part(buyButton, "m_Button").activeSelf);

        heard.Clear();
        UnityPurchasing.ApproveNextPurchaseForTests();
        Tap(buyButton);
        Assert.Equal(new[] { "bought PercyPack" }, heard);
        Assert.True(PackStoreUtility.IsProductPurchased("PercyPack"));
        Assert.False(buyButton.IsPurchasable);
        Assert.False(Part(buyButton, "m_Button").activeSelf);
        Assert.True(Part(buyButton, "m_PurchasedAnchor").activeSelf);
    }

    [Fact]
    public void TheAgeGateStandsBeforeABuyUnlessTheStoreWasOpenedFromTheSettings()
    {
        var store = new GameObject("STORE").AddComponent<StoreView>();
        var buyButton = PackBuyButton("JamesPack", true);
        buyButton.transform.SetParent(store.transform, false);
        var heard = new List<string>();
        StoreFrontUnityIAPUtility.Instance.PurchaseFailed += id => heard.Add("failed " + id);

        // Opened from the main menu (or with no origin at all), a tap only asks for the age gate.
        store.OnViewLoaded(new Dictionary<string, object> { { "FROM", "MAIN_MENU" } });
        Assert.True(buyButton.IsAgeGateEnabled);
        Tap(buyButton);
        store.OnViewLoaded(new Dictionary<string, object>());
        Assert.True(buyButton.IsAgeGateEnabled);
        Tap(buyButton);
        Assert.Empty(heard);

        // Opened from the settings (the parents' side), the tap goes to the store, which answers unpaid.
        store.OnViewLoaded(new Dictionary<string, object> { { "FROM", "SETTINGS" } });
        Assert.False(buyButton.IsAgeGateEnabled);
        Tap(buyButton);
        Assert.Equal(new[] { "failed JamesPack" }, heard);
        Assert.False(PackStoreUtility.IsProductPurchased("JamesPack"));
    }

    [Fact]
    public void TheUnlockAllButtonHidesOnlyOnceEveryOtherPackIsOwned()
    {
        var buyButton = PackBuyButton("UltimateBundle", false, true);
        Assert.True(buyButton.IsPurchasable);

        UnityPurchasing.ApproveNextPurchaseForTests();
        StoreFrontUnityIAPUtility.Instance.Purchase("PercyPack");
        buyButton.RefreshVisuals();
        Assert.True(buyButton.IsPurchasable);
        Assert.True(Part(buyButton, "m_Button").activeSelf);

        foreach (PackItem item in PackDefinition.Instance.GetPack("UltimateBundle").Items)
        {
            UnityPurchasing.ApproveNextPurchaseForTests();
            StoreFrontUnityIAPUtility.Instance.Purchase(item.Name);
        }
        buyButton.RefreshVisuals();
        Assert.False(buyButton.IsPurchasable);
        Assert.False(Part(buyButton, "m_Button").activeSelf);
        Assert.False(PackStoreUtility.IsProductPurchased("UltimateBundle"));
    }

    // A pack's buy button as the store pack prefab holds it, named after its pack.
    static LorvoliaStoreBuyButton PackBuyButton(string packName, bool ageGateEnabled, bool unlockAll = false)
    {
        LorvoliaStoreBuyButton prefab = unlockAll
            ? Resources.Load<UnlockAllLorvoliaStoreBuyButton>("Prefabs/Store/UnlockAllBuyButton")
            : Resources.Load<LorvoliaStoreBuyButton>("Prefabs/Store/BuyButton");
        var buyButton = Object.Instantiate(prefab);
        buyButton.GetComponentInChildren<StorePackController>().PackName = packName;
        buyButton.IsAgeGateEnabled = ageGateEnabled;
        EngineHost.Frames(1);
        return buyButton;
    }

    static GameObject Part(Component root, string name)
    {
        return root.transform.Find(name).gameObject;
    }

    static void Tap(LorvoliaStoreBuyButton buyButton)
    {
        var button = Part(buyButton, "m_Button").GetComponent<UIButton>();
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
        EngineHost.Frames(1);
    }
}
