using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

// The mission map, the card payoff after a won race, the cog upgrade and the card evolution, as the flow reaches them.
public class MissionMapTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    [Fact]
    public void FirstMapShowsTheFunnelTunnelRivalOnlyAndItsZoneStartsTheRace()
    {
        Boot();
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        Assert.Empty(Debug.Errors);

        // Two rivals of Lorvolia's first pool, each on a zone of its own; "0/6" to the first evolution.
        var icons = Object.FindObjectsOfType<RivalMissionIcon>();
        Assert.Equal(2, icons.Length);
        Assert.All(icons, i => Assert.Contains(i.RivalId, new[] { GameEnums.eTrainIDs.JAMES, GameEnums.eTrainIDs.PERCY, GameEnums.eTrainIDs.EMILY }));
        Assert.NotEqual(icons[0].MissionAnchor.m_TrackType, icons[1].MissionAnchor.m_TrackType);
        var ui = Object.FindObjectOfType<MissionMap>().MissionMapUI;
        Assert.Equal("0", ui.DefeatedRivalText.m_Text.text);
        Assert.Equal("/6", ui.RivalPoolText.m_Text.text);

        // The first time, only the funnel tunnel's rival is shown.
        var funnel = icons.Single(i => i.transform.Find("m_VisualContainer").gameObject.activeSelf);
        Assert.Equal(GameEnums.eTrackTypes.FUNNEL_TUNNEL, funnel.MissionAnchor.m_TrackType);

        // Its zone picks that rival and track, then the loading screen shows and the race starts.
        Tap(funnel.MissionAnchor.m_Button);
        var status = ApplicationServices.Instance.GameStatusService;
        Assert.Equal(funnel.RivalId, status.TrainData2.TrainID);
        Assert.Equal(GameEnums.eTrackTypes.FUNNEL_TUNNEL, status.TrackData.TrackTypeID);
        EngineHost.Wait(2f);
        Assert.NotNull(Object.FindObjectOfType<GGTLoadingScreen>());
        EngineHost.Wait(4f);
        Assert.Equal("GO_TO_GAMESCENE", Flow.LastUsedActionKey);
    }

    [Fact]
    public void ALockedZoneGoesToTheStoreAndBackGoesToCharacterSelect()
    {
        Boot();
        SaveManager.Instance.Save(MissionMap.FTUX_COMPLETED_KEY, true);
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        var locked = Object.FindObjectsOfType<RivalMissionIcon>().Single(i => i.MissionAnchor.m_TrackType != GameEnums.eTrackTypes.FUNNEL_TUNNEL);
        Assert.False(locked.MissionAnchor.m_IsUnlocked);

        var lockedTrack = locked.MissionAnchor.m_TrackType;
        Tap(locked.MissionAnchor.m_Button);
        Assert.Equal("GO_TO_STORE", Flow.LastUsedActionKey);
        EngineHost.Frames(5);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(GameConstants.TRACK_ID_TO_TRACK_PACK[lockedTrack], ((Dictionary<string, object>)typeof(View).GetField("m_Parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Flow.CurrentView))["SnapToPack"]);

        // The store's close goes back to the map, whose back key goes to character select.
        Tap(RaceLayout.Get<UIButton>(Object.FindObjectOfType<LorvoliaStoreView>(), "m_BackButton"));
        EngineHost.Frames(5);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Input.ReleaseKey(KeyCode.Escape);
        EngineHost.Frames(5);
        Assert.Equal("GO_TO_PLAYER_SELECTION", Flow.LastUsedActionKey);
    }

    [Fact]
    public void TheBarShowsTheCharactersProgressAndABoughtTrackUnlocksItsRivalOnce()
    {
        Boot();
        SaveManager.Instance.Save(MissionMap.FTUX_COMPLETED_KEY, true);
        // Lorvolia's 3 cog pieces are 1 rival beaten of the 6 races to its next evolution.
        var data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        data.CogPiecesCollected = 3;
        data.SaveAll();
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);

        // 1 of 6: the bar fills a sixth of the way up, from its bottom anchor to its top anchor 60 above.
        var ui = Object.FindObjectOfType<MissionMap>().MissionMapUI;
        Assert.Equal("1", ui.DefeatedRivalText.m_Text.text);
        Assert.Equal(10f, RaceLayout.Get<Renderer>(ui, "m_ProgressBarRenderer").sharedMaterial.GetFloat("_PositionTopVertical"), 3);

        // A bought track (then back to character select, which is not laid out here, and on to the map again):
        // its zone's rival plays the unlock animation a second after the map opens...
        UnityPurchasing.ApproveNextPurchaseForTests();
        TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        Flow.TriggerAction("GO_TO_PLAYER_SELECTION");
        EngineHost.Frames(5);
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        var unlocking = Object.FindObjectsOfType<RivalMissionIcon>().Single(i => i.MissionAnchor.m_TrackType == GameEnums.eTrackTypes.DARING_DOCKS);
        var lockedPiece = RaceLayout.Get<Transform>(unlocking, "m_LockedPiece").gameObject;
        Assert.False(lockedPiece.activeSelf);
        EngineHost.Wait(1.5f);
        Assert.True(lockedPiece.activeSelf);
        Assert.True(RaceLayout.Get<Animation>(unlocking, "m_UnlockedAnimation").gameObject.activeSelf);

        // ...once: on the next visit the zone is simply open.
        Flow.TriggerAction("GO_TO_PLAYER_SELECTION");
        EngineHost.Frames(5);
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        var open = Object.FindObjectsOfType<RivalMissionIcon>().Single(i => i.MissionAnchor.m_TrackType == GameEnums.eTrackTypes.DARING_DOCKS);
        EngineHost.Wait(1.5f);
        Assert.False(RaceLayout.Get<Animation>(open, "m_UnlockedAnimation").gameObject.activeSelf);
    }

    [Fact]
    public void AfterAWonRaceThePayoffFliesTheRewardCogsToTheCardAndReturnsToTheMap()
    {
        Boot();
        var status = ApplicationServices.Instance.GameStatusService;
        status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;
        status.TrainData1 = status.TrainCollection.FindById(GameEnums.eTrainIDs.LORVOLIA);
        status.TrainAwaitingPayoff = GameEnums.eTrainIDs.LORVOLIA;
        status.CurrentMissionReward = 2;

        Flow.TriggerAction("GO_TO_CARD_EVOLUTION");
        EngineHost.Frames(5);
        Assert.Equal("CARD_EVOLUTION", Flow.CurrentView.Key);
        Assert.Empty(Debug.Errors);

        // The train turns into its card and the reward's cog pieces fly into its wheel (not yet full: no upgrade);
        // then the map comes back.
        EngineHost.Wait(30f);
        Assert.Equal(0, status.CurrentMissionReward);
        Assert.Equal(GameEnums.eTrainIDs.NONE, status.TrainAwaitingPayoff);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<CardEvolutionSceneView>());
    }

    [Fact]
    public void AForcedUpgradeLetsTheNewCogRaiseAStatThenSavesItAndPlaysUpgraded()
    {
        Boot();
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        var sequence = UpgradeStartingSpeedAfterAWin(0);
        var saved = new CharacterDatas.CharacterData(GameEnums.eTrainIDs.LORVOLIA);
        saved.LoadAll();
        Assert.Equal(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA).CurrentStartingSpeedStat, saved.CurrentStartingSpeedStat);
        Assert.Equal(6, saved.CogPiecesCollected);
        Assert.Equal(0, saved.CogWheelProgression);
        Assert.Equal((int)GameEnums.eTrackTypes.FUNNEL_TUNNEL, SaveManager.Instance.Load(MissionMap.GetFormattedSaveKey(GameEnums.eTrainIDs.LORVOLIA, "_RecentlyDefeatedTrack"), 0));

        // "UPGRADED" plays for the stat, then the map comes back (no evolution: still copper).
        EngineHost.Wait(2f);
        Assert.True(RaceLayout.Get<GameObject>(sequence, "m_SpecialUITextContainer").activeSelf);
        Assert.StartsWith("UPGRADED_ _", RaceLayout.Get<AlriLix>(sequence, "m_TrainSpecialStatusTextSprite").CurrentSprite);
        Assert.Equal("TXT_STARTING_SPEED_UP", RaceLayout.Get<LocalizedText>(sequence, "m_UpgradedText").m_LocalizedKey);
        EngineHost.Wait(10f);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Assert.False((bool)Parameters(Flow.CurrentView)[MissionSelectionView.SHOULD_EVOLVE_CARD_KEY]);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void EnoughCogsEvolveTheCardOnTheMapThenTheMainMenuComes()
    {
        Boot();
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        UpgradeStartingSpeedAfterAWin(6);

        // 12 cogs: the map opens to evolve the card to silver; the card flashes, evolves, the voice lines play.
        EngineHost.Wait(10f);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Assert.True((bool)Parameters(Flow.CurrentView)[MissionSelectionView.SHOULD_EVOLVE_CARD_KEY]);
        var evolution = Object.FindObjectOfType<CardEvolutionSequence>();
        var heard = new List<string>();
        for (int i = 0; i < 900 && Flow.LastUsedActionKey != "GO_TO_MAIN_MENU"; i++)
        {
            EngineHost.Frame();
            var card = evolution != null ? RaceLayout.Get<CharacterCard>(evolution, "m_Card") : null;
            if (card != null && card.CurrentEvolution == CharacterCard.eCharacterEvolution.SILVER && !heard.Contains("evolved"))
            {
                heard.Add("evolved");
            }
            object voice = RaceLayout.Get<object>(TelraTia.Voiceovers.VoiceoverManager.Instance, "m_Current");
            string name = voice != null ? RaceLayout.Get<Object>(voice, "m_Resource").name : null;
            if (name != null && !heard.Contains(name))
            {
                heard.Add(name);
            }
        }
        Assert.Equal(new[] { "evolved", "CARD_EVOLUTION_SILVER_1", "CARD_EVOLUTION_SILVER_2", "CARD_EVOLUTION_SILVER_3" }, heard);
        Assert.Equal("GO_TO_MAIN_MENU", Flow.LastUsedActionKey);
        var saved = new CharacterDatas.CharacterData(GameEnums.eTrainIDs.LORVOLIA);
        saved.LoadAll();
        Assert.Equal(CharacterCard.eCharacterEvolution.SILVER, saved.GetCurrentCharacterEvolution());
        Assert.False(SaveManager.Instance.ContainsKey("FOIL_UPSELL_CHARACTER_NAME"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void AFoilEvolutionSavesItsCharacterForCharacterSelectsUpsell()
    {
        Boot();
        OpenMap(GameEnums.eTrainIDs.LORVOLIA);
        UpgradeStartingSpeedAfterAWin(66);

        // 72 cogs: the card evolves to foil on the map; character select is then to upsell Lorvolia.
        for (int i = 0; i < 1200 && Flow.LastUsedActionKey != "GO_TO_MAIN_MENU"; i++)
        {
            EngineHost.Frame();
        }
        Assert.Equal("GO_TO_MAIN_MENU", Flow.LastUsedActionKey);
        Assert.Equal(CharacterCard.eCharacterEvolution.FOIL, RaceLayout.Get<CharacterCard>(Object.FindObjectOfType<CardEvolutionSequence>(), "m_Card").CurrentEvolution);
        Assert.Equal("Lorvolia", CharactersService.GetFoilUpSellCharacterName());
    }

    [Fact]
    public void TheMapShowsAnInterstitialOnlyAfterAPayoffThatLeftTheCardAsItWas()
    {
        var log = new System.IO.StringWriter();
        var output = Console.Out;
        Console.SetOut(log);
        try
        {
            Boot();
            // From character select: no ad on the map.
            OpenMap(GameEnums.eTrainIDs.LORVOLIA);
            EngineHost.Wait(5f);
            Assert.DoesNotContain("RacePayoff", log.ToString());

            // Back from a payoff that only added cogs: the ad comes a few seconds after the map.
            var status = ApplicationServices.Instance.GameStatusService;
            status.TrainAwaitingPayoff = GameEnums.eTrainIDs.LORVOLIA;
            status.CurrentMissionReward = 2;
            Flow.TriggerAction("GO_TO_CARD_EVOLUTION");
            EngineHost.Frames(5);
            Assert.Equal("CARD_EVOLUTION", Flow.CurrentView.Key);
            for (int i = 0; i < 1200 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MISSION_SELECTION"); i++)
            {
                EngineHost.Frame();
            }
            Assert.DoesNotContain("RacePayoff", log.ToString());
            EngineHost.Wait(5f);
            Assert.Contains("ADIMPRESSION.OVERLAY.RacePayoff", log.ToString());
        }
        finally
        {
            Console.SetOut(output);
        }
    }

    static Dictionary<string, object> Parameters(View view)
    {
        return (Dictionary<string, object>)typeof(View).GetField("m_Parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
    }

    // After a won race on the funnel tunnel, a forced upgrade: the cog goes on the starting speed, then Proceed.
    static CogUpgradeSequence UpgradeStartingSpeedAfterAWin(int cogPiecesCollected)
    {
        var status = ApplicationServices.Instance.GameStatusService;
        status.TrainAwaitingPayoff = GameEnums.eTrainIDs.LORVOLIA;
        status.TrackData = status.TrackCollection.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL);
        var data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        data.CogPiecesCollected = cogPiecesCollected;
        data.SaveAll();
        int startingSpeed = data.CurrentStartingSpeedStat;

        Flow.TriggerAction("GO_TO_CARD_EVOLUTION", new Dictionary<string, object> { { CardEvolutionSceneView.FORCE_UPGRADE_KEY, true } });
        EngineHost.Frames(5);
        Assert.Equal(6, status.CurrentMissionReward);

        // The full wheel flies out and the new cog waits to be placed; a finger drags it: dropped off the stats' rows,
        // it goes back to its place; dropped on a stat's row, it raises that stat.
        var sequence = Object.FindObjectOfType<CogUpgradeSequence>();
        var proceed = RaceLayout.Get<UIButton>(sequence, "m_ProceedButton");
        EngineHost.Wait(25f);
        var cog = RaceLayout.Get<DraggableCog>(sequence, "m_DraggableCog");
        Assert.True(cog.VisualContainer.gameObject.activeInHierarchy);
        Assert.False(proceed.gameObject.activeSelf);
        Drag(cog, proceed);
        Assert.Equal(Vector3.zero, cog.transform.localPosition);
        Assert.False(proceed.gameObject.activeSelf);
        Drag(cog, RaceLayout.Get<UIButton>(sequence, "m_StartingSpeedButton"));
        Assert.Equal(startingSpeed + 1, data.CurrentStartingSpeedStat);
        Assert.True(proceed.gameObject.activeSelf);

        // Proceed saves the stat and the cogs.
        Tap(proceed);
        return sequence;
    }

    // A finger from one collider's place on the screen to another's, through the touch manager and the GUI camera.
    static void Drag(Component from, Component onto)
    {
        Vector2 start = CameraManager.Instance.GUICamera.WorldToScreenPoint(from.GetComponent<Collider>().bounds.center);
        Vector2 end = CameraManager.Instance.GUICamera.WorldToScreenPoint(onto.GetComponent<Collider>().bounds.center);
        SelectionTests.Finger(start, TouchPhase.Began, Vector2.zero);
        SelectionTests.Finger(end, TouchPhase.Moved, end - start);
        SelectionTests.Finger(end, TouchPhase.Ended, Vector2.zero);
    }

    internal static void Tap(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
        EngineHost.Frames(1);
    }

    internal static void Boot()
    {
        EngineHost.Boot("Boot", BootScene.Build);
        for (int i = 0; i < 600 && (Flow.CurrentView == null || Flow.CurrentView.Key == "GAME_RELATED_INITIALIZER"); i++)
        {
            EngineHost.Frame();
        }
        EngineHost.Frames(3);
    }

    internal static void OpenMap(GameEnums.eTrainIDs trainId, Dictionary<string, object> parameters = null)
    {
        var status = ApplicationServices.Instance.GameStatusService;
        status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;
        status.TrainData1 = status.TrainCollection.FindById(trainId);
        Flow.TriggerAction("GO_TO_MISSION_SELECTION", parameters ?? new Dictionary<string, object> { { MissionSelectionView.FROM_PLAYER_SELECTION_KEY, true } });
        EngineHost.Frames(5);
    }
}
