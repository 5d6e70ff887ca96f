using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

// The mission map's rules that stand between a free player and the paid game.
public class MapRulesTests : EngineTest
{
    [Fact]
    public void AtTheBlockLevelARivalGivesNoCogsToAPlayerWhoBoughtNoTrack()
    {
        MissionMapTests.Boot();
        // The A/B configuration blocks the progression at silver; Lorvolia's cogs bring its rivals to that level.
        ABTestConfiguration.BLOCK_PROGRESSION_AT_SILVER = true;
        SaveManager.Instance.Save(MissionMap.FTUX_COMPLETED_KEY, true);
        var data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        data.CogPiecesCollected = RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[2];
        data.SaveAll();
        var status = ApplicationServices.Instance.GameStatusService;

        MissionMapTests.OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        Assert.True(Object.FindObjectOfType<MissionMap>().IsUserProgressionBlocked);
        Assert.Equal(0, RewardedCogs());

        // Once a track is bought, the same rival rewards its level's cogs.
        UnityPurchasing.ApproveNextPurchaseForTests();
        TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        FlowManager.Instance.TriggerAction("GO_TO_PLAYER_SELECTION");
        EngineHost.Frames(5);
        MissionMapTests.OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        Assert.False(Object.FindObjectOfType<MissionMap>().IsUserProgressionBlocked);
        Assert.Equal(RivalDataService.RIVAL_LEVEL_TO_REWARDED_COGS[2], RewardedCogs());
        Assert.NotEqual(0, RewardedCogs());

        // Its zone hands that reward to the race.
        MissionMapTests.Tap(FunnelTunnelRival().MissionAnchor.m_Button);
        Assert.Equal(RewardedCogs(), status.CurrentMissionReward);
    }

    // The cogs the funnel tunnel's rival gives when beaten.
    static int RewardedCogs()
    {
        return (int)typeof(RivalMissionIcon).GetField("m_RewardedCogs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(FunnelTunnelRival());
    }

    static RivalMissionIcon FunnelTunnelRival()
    {
        return Object.FindObjectsOfType<RivalMissionIcon>().Single(i => i.MissionAnchor.m_TrackType == GameEnums.eTrackTypes.FUNNEL_TUNNEL);
    }
}
