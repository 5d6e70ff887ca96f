using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Track select, the character card and the train preview overlay, as the player reaches them.
public class CardsAndTrackSelectTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // The boot scene holds the flow's launcher and the main and GUI cameras, kept across scenes; the boot runs to the main menu and its intro.
    // A pack may be bought first (through the billing stand-in's own test call).
    internal static void StartToMainMenu(string boughtPack = null)
    {
        EngineHost.Boot("Boot", BootScene.Build);
        for (int i = 0; i < 40 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++)
        {
            EngineHost.Wait(0.5f);
        }
        EngineHost.Wait(3f);
        if (boughtPack != null)
        {
            UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
            TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase(boughtPack);
        }
    }

    static void Press(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
    }

    static Dictionary<string, object> Parameters(View view)
    {
        return (Dictionary<string, object>)Scenes.Get(view, "m_Parameters");
    }

    static UIButton Button(Component root, string name)
    {
        return root.GetComponentsInChildren<UIButton>(true).First(b => b.name == name);
    }

    // Two players pick their trains (the second one the trial train offered first) and reach track select.
    static TrackSelectionView StartToTrackSelect()
    {
        StartToMainMenu();
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
        TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[GameEnums.eTrainIDs.JAMES]);
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_TwoPlayerButton"));
        EngineHost.Wait(3f);
        BothPlayersConfirm();
        return Object.FindObjectOfType<TrackSelectionView>();
    }

    static void BothPlayersConfirm()
    {
        var two = Object.FindObjectOfType<TwoPlayerSelectionView>();
        Press((UIButton)Scenes.Get(Scenes.Get(two, "m_P1SelectScrollCtrl"), "m_ProceedButton"));
        Press((UIButton)Scenes.Get(Scenes.Get(two, "m_P2SelectScrollCtrl"), "m_ProceedButton"));
        EngineHost.Wait(4f);
        Assert.Equal("TRACK_SELECTION", Flow.CurrentView.Key);
    }

    [Fact]
    public void TrackSelectGoesBackALockedTrackToTheStoreAndProceedRacesTheChosenDirectionThroughTheLoadingScreen()
    {
        // Back returns to the two players' select; they pick again.
        var view = StartToTrackSelect();
        Press((UIButton)Scenes.Get(view, "m_BackButton"));
        EngineHost.Wait(3f);
        Assert.Equal("TWO_PLAYER_SELECTION", Flow.CurrentView.Key);
        BothPlayersConfirm();
        view = Object.FindObjectOfType<TrackSelectionView>();
        var scroller = (GGTTrackScrollController)Scenes.Get(view, "m_TrackSelectScrollCtrl");
        var proceed = (UIButton)Scenes.Get(view, "m_ProceedButton");
        var store = (UIButton)Scenes.Get(view, "m_StoreButton");

        // The carousel scrolls in to the free track: Proceed shows.
        Assert.Equal(GameEnums.eTrackTypes.FUNNEL_TUNNEL, scroller.Track.TrackTypeID);
        Assert.True(proceed.gameObject.activeSelf);
        Assert.False(store.gameObject.activeSelf);

        // The next track is sold in its pack: Store shows in its place and opens the store at that pack.
        Press((UIButton)Scenes.Get(scroller, "m_RightArrowButton"));
        EngineHost.Wait(1f);
        var locked = scroller.Track;
        Assert.False(locked.Unlocked);
        Assert.False(proceed.gameObject.activeSelf);
        Assert.True(store.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);
        Press(store);
        EngineHost.Wait(1.5f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(GameConstants.TRACK_ID_TO_TRACK_PACK[locked.TrackTypeID], Parameters(Flow.CurrentView)["SnapToPack"]);
        // The store's scene data are not laid out here (they are for the store's own tests): what it reports is not ours.
        Debug.Errors.Clear();

        // Back at track select, the free track's card is turned to its reversed direction, and Proceed races it.
        Flow.OnBackButtonPressed();
        EngineHost.Wait(3f);
        Assert.Equal("TRACK_SELECTION", Flow.CurrentView.Key);
        view = Object.FindObjectOfType<TrackSelectionView>();
        scroller = (GGTTrackScrollController)Scenes.Get(view, "m_TrackSelectScrollCtrl");
        Assert.Equal(GameEnums.eTrackTypes.FUNNEL_TUNNEL, scroller.Track.TrackTypeID);
        var card = view.GetComponentsInChildren<GGTScrollRowItemAnchor>().Single(a => a.DataItem == scroller.Track).GetComponentInChildren<TrackCard>();
        var reversed = (UIToggleButton)Scenes.Get(card, "m_ReversedUIButton");
        Assert.True(reversed.gameObject.activeSelf);
        Assert.False(scroller.Track.IsReversed);
        Press(reversed);
        Assert.True(scroller.Track.IsReversed);
        Press((UIButton)Scenes.Get(view, "m_ProceedButton"));
        var status = ApplicationServices.Instance.GameStatusService;
        Assert.Equal(GameEnums.eTrackTypes.FUNNEL_TUNNEL, status.TrackData.TrackTypeID);
        Assert.True(status.IsReversed);
        Assert.Empty(Debug.Errors);
        Assert.True(FlowManager.Instance.IsLoading);
        Assert.NotNull(Object.FindObjectOfType<GGTLoadingScreen>());
        for (int i = 0; i < 40 && (Flow.CurrentView == null || Flow.CurrentView.Key != "GAME_SCENE"); i++)
        {
            EngineHost.Wait(0.5f);
        }
        // The race scene's content is laid out by the race tests, not here: only that the flow gets there with this track.
        Assert.Equal("GAME_SCENE", Flow.CurrentView.Key);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName(GameConstants.TRACK_IDS_TO_SCENE_NAME[GameEnums.eTrackTypes.FUNNEL_TUNNEL]).isLoaded);
    }

    static string CurrentVoiceLine()
    {
        object voice = Scenes.Get(TelraTia.Voiceovers.VoiceoverManager.Instance, "m_Current");
        return voice != null ? ((Object)Scenes.Get(voice, "m_Resource")).name : null;
    }

    [Fact]
    public void TheTrainPreviewShowsTheTrainWithItsVoiceLineAndItsStatPanelMovesCogsUpToTheMaximaAndSavesThem()
    {
        // Lorvolia has won cogs: her starting speed is at its maximum, one cog is on acceleration.
        StartToMainMenu();
        var data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        int maximum = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(GameEnums.eTrainIDs.LORVOLIA).MaximumStartingSpeedStat;
        data.CurrentStartingSpeedStat = maximum;
        data.CurrentAccelerationStat = 1;
        data.CurrentBoostStat = 0;
        data.SaveAll();
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_CardsCollectionButton"));
        EngineHost.Wait(2.5f);
        Assert.Equal("CARD_COLLECTION", Flow.CurrentView.Key);
        var view = Object.FindObjectOfType<CardCollectionView>();
        var overlay = view.TrainPreviewOverlay;
        Assert.False(overlay.gameObject.activeSelf);

        // Tapping her face-up card opens the preview: her train, her voice line a second later, the edit-stats button.
        var anchor = view.GetComponentsInChildren<GGTScrollRowItemAnchor>(true).First(a => a.Card != null && a.Card.ID == GameEnums.eTrainIDs.LORVOLIA);
        ((UIButton)Scenes.Get(anchor, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(1.2f);
        Assert.True(overlay.gameObject.activeSelf);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, overlay.PreviewTrain.TrainID);
        string line;
        Assert.True(GameConstants.TRAIN_IDS_TO_STORE_VO.TryGetValue(GameEnums.eTrainIDs.LORVOLIA, out line) || VOUtilities.TRAIN_IDS_TO_VO_NAME.TryGetValue(GameEnums.eTrainIDs.LORVOLIA, out line));
        Assert.Equal(line, CurrentVoiceLine());
        var editStats = (UIButton)Scenes.Get(overlay, "m_EditStatsButton");
        Assert.True(editStats.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);

        // The back key closes the preview and leaves the collection open; her card opens it again.
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Input.ReleaseKey(KeyCode.Escape);
        EngineHost.Frames(3);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal("CARD_COLLECTION", Flow.CurrentView.Key);
        ((UIButton)Scenes.Get(anchor, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(1.2f);

        // Edit stats closes the preview and opens the stat panel.
        Press(editStats);
        EngineHost.Wait(1f);
        Assert.False(overlay.gameObject.activeSelf);
        var panel = Object.FindObjectOfType<CharacterStatsEditablePanel>();
        var proceed = (UIButton)Scenes.Get(panel, "m_ProceedButton");
        Assert.True(proceed.gameObject.activeSelf);

        // A tap on acceleration takes its cog off; the maxed starting speed won't take it; boost does.
        Press((UIButton)Scenes.Get(panel, "m_AccelerationButton"));
        Assert.Equal(0, data.CurrentAccelerationStat);
        Assert.False(proceed.gameObject.activeSelf);
        Press((UIButton)Scenes.Get(panel, "m_StartingSpeedButton"));
        Assert.Equal(maximum, data.CurrentStartingSpeedStat);
        Assert.False(proceed.gameObject.activeSelf);
        Press((UIButton)Scenes.Get(panel, "m_BoostButton"));
        Assert.Equal(1, data.CurrentBoostStat);
        Assert.True(proceed.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);

        // Proceed saves the stats and the panel goes.
        Press(proceed);
        EngineHost.Frames(3);
        var saved = new CharacterDatas.CharacterData(GameEnums.eTrainIDs.LORVOLIA);
        saved.LoadAll();
        Assert.Equal(maximum, saved.CurrentStartingSpeedStat);
        Assert.Equal(0, saved.CurrentAccelerationStat);
        Assert.Equal(1, saved.CurrentBoostStat);
        Assert.True(panel == null);

        // Her card in the collection shows the moved cog.
        var cardCogs = (List<CharacterCard.CogStat>)Scenes.Get(anchor.Card, "m_AccelerationCogStats");
        var boostCogs = (List<CharacterCard.CogStat>)Scenes.Get(anchor.Card, "m_BoostCogStats");
        Assert.False(cardCogs[0].StatCog.gameObject.activeSelf);
        Assert.True(boostCogs[0].StatCog.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void ACharacterCardEvolvesBehindAWhiteFlashAndRaisesOrLowersAStatOnlyWithinItsRange()
    {
        // Lorvolia's starting speed is one short of its maximum, her acceleration empty.
        StartToMainMenu();
        var data = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA);
        int maximum = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(GameEnums.eTrainIDs.LORVOLIA).MaximumStartingSpeedStat;
        data.CurrentStartingSpeedStat = maximum - 1;
        data.CurrentAccelerationStat = 0;
        data.SaveAll();
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_CardsCollectionButton"));
        EngineHost.Wait(2.5f);
        var card = Object.FindObjectOfType<CardCollectionView>().GetComponentsInChildren<GGTScrollRowItemAnchor>(true).First(a => a.Card != null && a.Card.ID == GameEnums.eTrainIDs.LORVOLIA).Card;
        Assert.Equal(CharacterCard.eCharacterEvolution.COPPER, card.CurrentEvolution);
        var materials = (List<Material>)Scenes.Get(card, "m_CachedMaterials");
        Assert.NotEmpty(materials);

        // Enough cogs for silver: as the evolution sequence does, the card fades to white, evolves behind the
        // flash, and fades back.
        data.CogPiecesCollected = 12;
        card.OnWhiteFlashComplete += () =>
        {
            card.Evolve();
            card.StartWhiteFlash(false, 1f);
        };
        card.StartWhiteFlash(true, 1f);
        EngineHost.Wait(0.5f);
        Assert.InRange(materials[0].GetFloat("_ColorOverrideAlpha"), 0.2f, 0.8f);
        Assert.Equal(CharacterCard.eCharacterEvolution.COPPER, card.CurrentEvolution);
        EngineHost.Wait(0.6f);
        Assert.Equal(CharacterCard.eCharacterEvolution.SILVER, card.CurrentEvolution);
        Assert.True(materials[0].GetFloat("_ColorOverrideAlpha") > 0.8f);
        EngineHost.Wait(1.2f);
        Assert.Equal(0f, materials[0].GetFloat("_ColorOverrideAlpha"));

        // A stat rises to its maximum and no further, and falls no lower than empty.
        var startingSpeed = (List<CharacterCard.CogStat>)Scenes.Get(card, "m_StartingSpeedCogStats");
        Assert.Same(startingSpeed[maximum - 1].StatCog.transform, card.IncreaseStat(CharacterCard.eCharacterStat.STARTING_SPEED));
        Assert.True(startingSpeed[maximum - 1].StatCog.gameObject.activeSelf);
        Assert.Null(card.IncreaseStat(CharacterCard.eCharacterStat.STARTING_SPEED));
        Assert.Equal(maximum, data.CurrentStartingSpeedStat);
        Assert.Same(startingSpeed[maximum - 1].StatCog.transform, card.DecreaseStat(CharacterCard.eCharacterStat.STARTING_SPEED));
        Assert.False(startingSpeed[maximum - 1].StatCog.gameObject.activeSelf);
        Assert.Equal(maximum - 1, data.CurrentStartingSpeedStat);
        Assert.Null(card.DecreaseStat(CharacterCard.eCharacterStat.ACCELERATION));
        Assert.Equal(0, data.CurrentAccelerationStat);
        Assert.Empty(Debug.Errors);
    }
}
