using System;
using System.Collections.Generic;
using System.IO;
using TelraTia.GoGoLorvolia.Benchmarks;
using TelraTia.StoreFront;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BootTestHomeView : View
{
}

// Keeps the parameters the flow opened it with.
public class BootTestTargetView : View
{
    public Dictionary<string, object> m_Received;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_Received = new Dictionary<string, object>(parameters);
    }
}

// The boot (launcher, initializer view, benchmark, application services) and the services it starts.
public class BootTests : EngineTest
{
    static ApplicationServices Services { get { return ApplicationServices.Instance; } }

    // The program's start, as the player does it: the boot scene holds the flow's launcher.
    static void StartProgram()
    {
        EngineHost.Boot("Boot", BootScene.Build);
    }

    // Runs frames until the flow shows the view; false if it never does.
    static bool RunUntilView(string key, int maxFrames = 90)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            EngineHost.Frame();
            if (FlowManager.Instance.CurrentView != null && FlowManager.Instance.CurrentView.Key == key) return true;
        }
        return false;
    }

    // A run of the game on a device that ran the benchmark before: boots into the splash with the services up.
    static void StartGame()
    {
        BenchmarkStatistics.RenderScore = 20;
        BenchmarkStatistics.LoadScore = 100;
        BenchmarkStatistics.BenchmarkCount = 1;
        StartProgram();
        Assert.True(RunUntilView("SPLASH"));
    }

    void Restart()
    {
        EngineHost.Reset(DataPath);
        StartProgram();
        Assert.True(RunUntilView("SPLASH"));
    }

    [Fact]
    public void FirstRunBenchmarksTheDeviceThenInitialisesTheServicesAndShowsTheSplash_LaterRunsUseTheSavedScores()
    {
        StartProgram();
        bool benchmarked = false;
        for (int i = 0; i < 10 && !benchmarked; i++)
        {
            EngineHost.Frame();
            benchmarked = GameObject.Find("Benchmark") != null;
        }
        Assert.True(benchmarked);
        Assert.True(ApplicationServices.IsInstanceNull);

        Assert.True(RunUntilView("SPLASH"));
        Assert.Null(GameObject.Find("Benchmark"));
        Assert.Equal(1, BenchmarkStatistics.BenchmarkCount);
        Assert.True(BenchmarkStatistics.RenderScore >= 10, "this machine renders fast: " + BenchmarkStatistics.RenderScore);
        Assert.Equal(TierService.eDeviceTier.HIGH, Services.TierService.CurrentTier);
        Assert.Equal((int)TierService.eDeviceTier.HIGH, BenchmarkStatistics.DeviceTier);
        Assert.Equal(TierService.SHADER_LOD_HIGH, Shader.globalMaximumLOD);
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        Assert.NotNull(Services.CharactersService.CharacterDatas);
        Assert.NotNull(Services.AIDifficultyService.AIDifficultyScriptableObject);
        Assert.NotNull(Services.RivalDataService.RivalDataScriptableObject);
        Assert.Equal(GameEnums.eGameModes.NONE, Services.GameStatusService.GameMode);
        EngineHost.Wait(3f);
        Assert.False(ApplicationServices.IsInstanceNull);

        // Next run: the saved scores of a slow device decide, no new benchmark.
        BenchmarkStatistics.RenderScore = 3;
        EngineHost.Reset(DataPath);
        StartProgram();
        bool benchmarkedAgain = false;
        for (int i = 0; i < 60 && FlowManager.Instance.CurrentView?.Key != "SPLASH"; i++)
        {
            EngineHost.Frame();
            benchmarkedAgain |= GameObject.Find("Benchmark") != null;
        }
        Assert.False(benchmarkedAgain);
        Assert.Equal("SPLASH", FlowManager.Instance.CurrentView.Key);
        Assert.Equal(1, BenchmarkStatistics.BenchmarkCount);
        Assert.Equal(TierService.eDeviceTier.LOW, Services.TierService.CurrentTier);
        Assert.Equal(TierService.eDeviceTier.LOW, Services.TierService.GetTierForFeature(TierService.eFeatureID.PROPS));
        Assert.Equal(TierService.SHADER_LOD_LOW, Shader.globalMaximumLOD);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
    }

    [Fact]
    public void SlowLoadingMakesAMidOrLowTierEvenWhenRenderingIsFast()
    {
        BenchmarkStatistics.RenderScore = 20;
        BenchmarkStatistics.LoadScore = 1000;
        BenchmarkStatistics.BenchmarkCount = 1;
        StartProgram();
        Assert.True(RunUntilView("SPLASH"));
        Assert.Equal(TierService.eDeviceTier.MID, Services.TierService.CurrentTier);
        Assert.Equal(TierService.SHADER_LOD_HIGH, Shader.globalMaximumLOD);

        BenchmarkStatistics.LoadScore = 1500;
        Restart();
        Assert.Equal(TierService.eDeviceTier.LOW, Services.TierService.CurrentTier);
    }

    [Fact]
    public void CharactersOfFreeOrBoughtPacksAreUnlockedEvolveByCogsAndKeepTheirSavedData()
    {
        StartGame();
        Assert.True(CharactersService.IsCharacterUnlocked(GameEnums.eTrainIDs.LORVOLIA));
        Assert.False(CharactersService.IsCharacterUnlocked(GameEnums.eTrainIDs.PERCY));

        UnityPurchasing.ApproveNextPurchaseForTests();
        StoreFrontUnityIAPUtility.Instance.Purchase("PercyPack");
        Assert.True(CharactersService.IsCharacterUnlocked(GameEnums.eTrainIDs.PERCY));
        Assert.False(CharactersService.IsCharacterUnlocked(GameEnums.eTrainIDs.JAMES));

        var evolutions = new List<CharacterCard.eCharacterEvolution>();
        foreach (int cogs in new[] { 0, 11, 12, 35, 36, 71, 72 })
        {
            evolutions.Add(CharactersService.GetCharacterEvolution(cogs));
        }
        Assert.Equal(new[] { CharacterCard.eCharacterEvolution.COPPER, CharacterCard.eCharacterEvolution.COPPER,
            CharacterCard.eCharacterEvolution.SILVER, CharacterCard.eCharacterEvolution.SILVER,
            CharacterCard.eCharacterEvolution.GOLD, CharacterCard.eCharacterEvolution.GOLD,
            CharacterCard.eCharacterEvolution.FOIL }, evolutions);

        CharacterDatas.CharacterData percy = Services.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.PERCY);
        percy.CogPiecesCollected = 36;
        percy.CogWheelProgression = 3;
        percy.CurrentBoostStat = 2;
        Services.CharactersService.CharacterDatas.SaveCharacter(GameEnums.eTrainIDs.PERCY);

        Restart();
        percy = Services.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.PERCY);
        Assert.Equal(36, percy.CogPiecesCollected);
        Assert.Equal(3, percy.CogWheelProgression);
        Assert.Equal(2, percy.CurrentBoostStat);
        Assert.Equal(CharacterCard.eCharacterEvolution.GOLD, percy.GetCurrentCharacterEvolution());
        Assert.Equal(4, Services.CharactersService.GetRivalLevel(GameEnums.eTrainIDs.PERCY));
        Assert.Equal(0, Services.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.JAMES).CogPiecesCollected);
    }

    [Fact]
    public void LosingAtARivalLevelEasesTheAIWithinItsBoundsAndWinningHardensItBack()
    {
        StartGame();
        AIDifficultyService difficulty = Services.AIDifficultyService;
        const GameEnums.eTrainIDs player = GameEnums.eTrainIDs.PERCY;
        Assert.Equal("Level 4", difficulty.GetDifficultyLevelData(player, 4).LevelName);

        var differentials = new List<int>();
        for (int race = 0; race < 6; race++)
        {
            difficulty.UpdateCampaignWinLossStreak(player, false, 4);
            differentials.Add(SaveManager.Instance.Load("PERCYCampaignDifferential", 0));
        }
        Assert.Equal(new[] { 0, -1, -1, -2, -2, -2 }, differentials);
        Assert.Equal("Level 2", difficulty.GetDifficultyLevelData(player, 4).LevelName);
        Assert.Equal("Level 1", difficulty.GetDifficultyLevelData(player, 1).LevelName);

        difficulty.UpdateCampaignWinLossStreak(player, true, 4);
        difficulty.UpdateCampaignWinLossStreak(player, true, 4);
        Assert.Equal(-1, SaveManager.Instance.Load("PERCYCampaignDifferential", 0));
        for (int race = 0; race < 4; race++)
        {
            difficulty.UpdateCampaignWinLossStreak(player, true, 4);
        }
        Assert.Equal(0, SaveManager.Instance.Load("PERCYCampaignDifferential", 0));
        Assert.Equal("Level 4", difficulty.GetDifficultyLevelData(player, 4).LevelName);

        // At the first rival level the AI is as easy as it gets: losing there changes nothing.
        difficulty.UpdateCampaignWinLossStreak(GameEnums.eTrainIDs.JAMES, false, 1);
        difficulty.UpdateCampaignWinLossStreak(GameEnums.eTrainIDs.JAMES, false, 1);
        Assert.Equal(0, SaveManager.Instance.Load("JAMESCampaignDifferential", 0));
        Assert.Equal(0, SaveManager.Instance.Load("JAMESCampaignWinLossStreak", 0));
    }

    [Fact]
    public void ThePoolOfRivalsGrowsWithTheLevelAndHoldsEveryTrainAtTheLast()
    {
        StartGame();
        RivalDataScriptableObject rivals = Services.RivalDataService.RivalDataScriptableObject;
        Assert.Equal(new[] { GameEnums.eTrainIDs.JAMES, GameEnums.eTrainIDs.PERCY, GameEnums.eTrainIDs.EMILY },
            rivals.GetPoolOfRivals(GameEnums.eTrainIDs.LORVOLIA, 1));
        Assert.Equal(new[] { GameEnums.eTrainIDs.EMILY, GameEnums.eTrainIDs.TOBY, GameEnums.eTrainIDs.GORDON,
            GameEnums.eTrainIDs.GORDON, GameEnums.eTrainIDs.SPENCER, GameEnums.eTrainIDs.DIESEL_10 },
            rivals.GetPoolOfRivals(GameEnums.eTrainIDs.LORVOLIA, 3));
        Assert.Equal(9, rivals.GetPoolOfRivals(GameEnums.eTrainIDs.LORVOLIA, 5).Count);
        Assert.Equal(GGTTrainCollectionData.s_IntegratedTrainIds, rivals.GetPoolOfRivals(GameEnums.eTrainIDs.LORVOLIA, 7));
        Assert.Equal(2, rivals.GetRivalStats(GameEnums.eTrainIDs.LORVOLIA, 3).BoostStat);
    }

    [Fact]
    public void ChoosingAGameModeClearsTheChosenTrainsAndTrack()
    {
        StartGame();
        GameStatusService status = Services.GameStatusService;
        status.TrainData1 = status.TrainCollection.m_Trains[0];
        status.TrainData2 = status.TrainCollection.m_Trains[1];
        status.TrackData = status.TrackCollection.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL);

        status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;

        Assert.Equal(GameEnums.eGameModes.SINGLE_PLAYER, status.GameMode);
        Assert.Null(status.TrainData1);
        Assert.Null(status.TrainData2);
        Assert.Null(status.TrackData);

        // No configuration file: reversed tracks are on.
        Assert.True(status.UseReversedTracks);
        Assert.True(status.TrackCollection.FindByType(GameEnums.eTrackTypes.DARING_DOCKS).IsReversable);
        status.IsReversed = true;
        Assert.True(status.IsReversed);
    }

    [Fact]
    public void ReversedTracksAreOffWhenTheConfigurationSaysSo()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Configurations", "ConfigurationManager.json");
        File.WriteAllText(file, "{ \"EnableReversedTracks\": false }");
        try
        {
            StartGame();
            GameStatusService status = Services.GameStatusService;
            Assert.False(status.UseReversedTracks);
            Assert.False(status.TrackCollection.FindByType(GameEnums.eTrackTypes.DARING_DOCKS).IsReversable);
            status.IsReversed = true;
            Assert.False(status.IsReversed);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ALockedTrainIsOfferedForATrialUntilItsTrialIsUsed()
    {
        StartGame();
        Assert.Equal(5, ABTestConfiguration.TWO_PLAYERS_TRIAL_COUNT);
        Assert.True(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));
        Assert.False(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.PERCY));
        Assert.Equal(GameEnums.eTrainIDs.GORDON, ABTestConfiguration.GetNextAvailableTrainForTrial());

        ABTestConfiguration.SaveTrialUsed(GameEnums.eTrainIDs.GORDON);
        Assert.False(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));
        Assert.Equal(GameEnums.eTrainIDs.YONG_BAO, ABTestConfiguration.GetNextAvailableTrainForTrial());

        // A bought train is no longer locked, so it is not offered either.
        UnityPurchasing.ApproveNextPurchaseForTests();
        StoreFrontUnityIAPUtility.Instance.Purchase("YongBaoPack");
        Assert.False(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.YONG_BAO));
        Assert.Equal(GameEnums.eTrainIDs.FLYNN, ABTestConfiguration.GetNextAvailableTrainForTrial());

        Restart();
        Assert.False(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));
        Assert.False(ABTestConfiguration.IsTrialOver());
    }

    [Fact]
    public void TheBufferViewCollectsThenTriggersTheNextAction()
    {
        FlowManager.Instance.Initialize("XML/BootTestFlow", "HOME");
        FlowManager.Instance.Launch();
        EngineHost.Frames(3);

        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_BUFFER",
            new Dictionary<string, object> { { BufferView.NEXT_ACTION_KEY, "GO_TO_TARGET" } }));
        Assert.True(RunUntilView("BUFFER", 5));
        Assert.True(RunUntilView("TARGET", 10));

        BootTestTargetView target = UnityEngine.Object.FindObjectOfType<BootTestTargetView>();
        Assert.Equal("BUFFER", target.FromViewKey);
        Assert.Equal("HOME", target.m_Received[BufferView.BUFFER_FROM]);
        Assert.False(target.m_Received.ContainsKey(BufferView.NEXT_ACTION_KEY));
        Assert.Null(UnityEngine.Object.FindObjectOfType<BufferView>());
    }
}
