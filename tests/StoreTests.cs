using System.Collections.Generic;
using TelraTia.PackDefinitionModule;
using TelraTia.StoreFront;
using TelraTia.UnityIAP;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : EngineTest
{
    [Fact]
    public void StarterTrainAndTrackAreFreeWhilePaidPacksStayLocked()
    {
        Assert.True(LorvoliaStoreUtility.IsTrackUnlocked(GameEnums.eTrackTypes.FUNNEL_TUNNEL));
        Assert.False(LorvoliaStoreUtility.IsTrackUnlocked(GameEnums.eTrackTypes.DARING_DOCKS));
        Assert.Equal(1, LorvoliaStoreUtility.NumberOfAvailableTracks);
        Assert.False(PackStoreUtility.IsItemLockedInStore("Lorvolia"));
        Assert.True(PackStoreUtility.IsItemLockedInStore("Percy"));
        Assert.False(LorvoliaStoreUtility.HasUserPurchasedTrain);
        Assert.False(LorvoliaStoreUtility.HasUserPurchasedTrack);
        Assert.False(PackStoreUtility.IsPaidUser());
    }

    [Fact]
    public void BuyingFailsUnpaidAndSucceedsOnlyWhenTheStoreIsPaid()
    {
        var heard = new List<string>();
        StoreFrontUnityIAPUtility storeFront = StoreFrontUnityIAPUtility.Instance;
        storeFront.PurchaseRestricted += () => heard.Add("restricted");
        storeFront.PurchaseFailed += id => heard.Add("failed " + id);
        storeFront.PurchaseSucceeded += id => heard.Add("bought " + id);

        storeFront.Purchase("DaringDocksPack");
        Assert.Equal(new[] { "restricted", "failed DaringDocksPack" }, heard);
        Assert.False(PackStoreUtility.IsProductPurchased("DaringDocksPack"));
        Assert.False(LorvoliaStoreUtility.IsTrackUnlocked(GameEnums.eTrackTypes.DARING_DOCKS));

        heard.Clear();
        UnityPurchasing.ApproveNextPurchaseForTests();
        storeFront.Purchase("DaringDocksPack");
        storeFront.Purchase("PercyPack");
        Assert.Equal(new[] { "bought DaringDocksPack", "restricted", "failed PercyPack" }, heard);
        Assert.True(PackStoreUtility.IsProductPurchased("DaringDocksPack"));
        Assert.True(LorvoliaStoreUtility.IsTrackUnlocked(GameEnums.eTrackTypes.DARING_DOCKS));
        Assert.True(LorvoliaStoreUtility.HasUserPurchasedTrack);
        Assert.True(PackStoreUtility.IsPaidUser());
        Assert.True(PackStoreUtility.IsItemLockedInStore("Percy"));
    }

    [Fact]
    public void RestoreAndProductUpdatesReachTheListeners()
    {
        var heard = new List<string>();
        StoreFrontUnityIAPUtility storeFront = StoreFrontUnityIAPUtility.Instance;
        storeFront.StatusUpdated += () => heard.Add("updated");
        storeFront.PurchaseRestoreSucceeded += ids => heard.Add("restored " + ids.Count);

        Store.Instance.RestorePurchases();

        Assert.Equal(new[] { "updated", "restored 0" }, heard);
        Assert.False(PackStoreUtility.IsPaidUser());
    }
}
