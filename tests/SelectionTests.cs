using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Character and track select as the player reaches them from the main menu.
public class SelectionTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // A tap on a button of a filled scene: the handlers it is wired to, as its collider would carry the finger.
    static void Press(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
    }

    static UIButton Button(Component root, string name)
    {
        return root.GetComponentsInChildren<UIButton>(true).First(b => b.name == name);
    }

    // The remote configuration a test set is the file's again for the next run.
    public override void Dispose()
    {
        ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN = false;
        base.Dispose();
    }

    static Dictionary<string, object> Parameters(View view)
    {
        return (Dictionary<string, object>)Scenes.Get(view, "m_Parameters");
    }

    [Fact]
    public void SoloSelectScrollsTheTrainsLockedGoesToTheStoreUnlockedToTheMissionMapAndBackToTheMenu()
    {
        CardsAndTrackSelectTests.StartToMainMenu();

        // Back returns to the main menu.
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton"));
        EngineHost.Wait(2f);
        Assert.Equal("PLAYER_SELECTION", Flow.CurrentView.Key);
        Press((UIButton)Scenes.Get(Object.FindObjectOfType<PlayerSelectionView>(), "m_BackButton"));
        EngineHost.Wait(1f);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        EngineHost.Wait(3f);
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton"));
        EngineHost.Wait(2f);
        var view = Object.FindObjectOfType<PlayerSelectionView>();
        var scroller = view.GetComponentsInChildren<GGTCharacterScrollController>().Single();
        var proceed = (UIButton)Scenes.Get(view, "m_ProceedButton");
        var store = (UIButton)Scenes.Get(view, "m_StoreButton");

        // The carousel settles on the first train, unlocked first: Proceed shows.
        EngineHost.Wait(1f);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, scroller.TrainCard.TrainID);
        Assert.True(proceed.gameObject.activeSelf);
        Assert.False(store.gameObject.activeSelf);

        // The down arrow scrolls to the next train, locked and not on trial: Store shows in place of Proceed.
        Press((UIButton)Scenes.Get(scroller, "m_DownArrowButton"));
        EngineHost.Wait(1f);
        var locked = scroller.TrainCard;
        Assert.False(locked.Unlocked);
        Assert.False(proceed.gameObject.activeSelf);
        Assert.True(store.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);

        // The store's and the mission map's scene data are not laid out here: they are for their own tests.
        // The locked train's Store opens the store at its pack; the store's back returns here, to the same train.
        Press(store);
        EngineHost.Wait(1.5f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[locked.TrainID], Parameters(Flow.CurrentView)["SnapToPack"]);
        Flow.OnBackButtonPressed();
        EngineHost.Wait(2.5f);
        Assert.Equal("PLAYER_SELECTION", Flow.CurrentView.Key);
        view = Object.FindObjectOfType<PlayerSelectionView>();
        scroller = view.GetComponentsInChildren<GGTCharacterScrollController>().Single();
        Assert.Equal(locked.TrainID, scroller.TrainCard.TrainID);

        // Back to the first train; Proceed picks it and goes on to the mission map.
        Press((UIButton)Scenes.Get(scroller, "m_UpArrowButton"));
        EngineHost.Wait(1f);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, scroller.TrainCard.TrainID);
        Press((UIButton)Scenes.Get(view, "m_ProceedButton"));
        EngineHost.Wait(2f);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, ApplicationServices.Instance.GameStatusService.TrainData1.TrainID);
    }

    [Fact]
    public void TwoPlayersPickTheirTrainsNotTheSameOneWhenTheConfigurationLocksItWithATrialTrainThenGoToTrackSelect()
    {
        // A bought train frees two players; the remote configuration locks a train picked twice.
        CardsAndTrackSelectTests.StartToMainMenu(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[GameEnums.eTrainIDs.JAMES]);
        ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN = true;
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_TwoPlayerButton"));
        EngineHost.Wait(3f);
        Assert.Equal("TWO_PLAYER_SELECTION", Flow.CurrentView.Key);
        var view = Object.FindObjectOfType<TwoPlayerSelectionView>();
        var one = (GGTCharacterScrollController)Scenes.Get(view, "m_P1SelectScrollCtrl");
        var two = (GGTCharacterScrollController)Scenes.Get(view, "m_P2SelectScrollCtrl");
        var status = ApplicationServices.Instance.GameStatusService;

        // Player one starts on the first unlocked train; player two, offered trials, on the first trial train.
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, one.TrainCard.TrainID);
        var trial = two.TrainCard.TrainID;
        Assert.False(two.TrainCard.Unlocked);
        Assert.True(ABTestConfiguration.IsTrainAvailableForTrial(trial));

        // Player one confirms; player two can't take the same train.
        Press((UIButton)Scenes.Get(one, "m_ProceedButton"));
        Assert.True(one.IsPlayerConfirmed);
        for (int i = 0; i < 5 && two.TrainCard.TrainID != GameEnums.eTrainIDs.LORVOLIA; i++)
        {
            Press((UIButton)Scenes.Get(two, "m_UpArrowButton"));
            EngineHost.Wait(1f);
        }
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, two.TrainCard.TrainID);
        Assert.False(((UIButton)Scenes.Get(two, "m_ProceedButton")).gameObject.activeSelf);
        two.SelectedItemClicked(two.GetComponentsInChildren<GGTScrollRowItemAnchor>().First(a => a.Card != null && a.Card.ID == GameEnums.eTrainIDs.LORVOLIA));
        Assert.False(two.IsPlayerConfirmed);

        // Player two picks the trial train: it is the trial in use; both confirmed, track select opens 1.5 s later.
        for (int i = 0; i < 5 && two.TrainCard.TrainID != trial; i++)
        {
            Press((UIButton)Scenes.Get(two, "m_DownArrowButton"));
            EngineHost.Wait(1f);
        }
        Press((UIButton)Scenes.Get(two, "m_ProceedButton"));
        Assert.True(two.IsPlayerConfirmed);
        Assert.Equal(trial, status.TrialTrainInUse);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, status.TrainData1.TrainID);
        Assert.Equal(trial, status.TrainData2.TrainID);
        Assert.Empty(Debug.Errors);
        EngineHost.Wait(1f);
        Assert.Equal("TWO_PLAYER_SELECTION", Flow.CurrentView.Key);
        EngineHost.Wait(2f);
        Assert.Equal("TRACK_SELECTION", Flow.CurrentView.Key);
    }

    // A finger on the screen for one frame, carried by the engine's input to the touch manager.
    internal static void Finger(Vector2 at, TouchPhase phase, Vector2 delta)
    {
        Input.AddTouch(0, at, phase, delta);
        EngineHost.Frame();
    }

    static bool WhistlePlays(CharacterPreview preview)
    {
        var train = (TrainVisual)Scenes.Get(preview, "m_ActiveTrain");
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip == train.TrainSFXWhistle);
    }

    static GGTCharacterScrollController OpenSoloSelect()
    {
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton"));
        EngineHost.Wait(3f);
        return Object.FindObjectOfType<PlayerSelectionView>().GetComponentsInChildren<GGTCharacterScrollController>().Single();
    }

    [Fact]
    public void SoloSelectTrainTurnsWhenDraggedWhistlesWhenTappedAndALockedTrainBringsTheLorvoliaHintUntilAPackIsBought()
    {
        CardsAndTrackSelectTests.StartToMainMenu();
        var scroller = OpenSoloSelect();

        // The preview's touch area is at the right of the screen.
        var preview = (CharacterPreview)Scenes.Get(scroller, "m_ChrPreview");

        // A drag to the right turns the train the other way from its slow spin; lifted away, it doesn't whistle.
        Vector2 finger = new Vector2(812f, 384f);
        float turn = preview.RotationAnchor.localEulerAngles.y;
        Finger(finger, TouchPhase.Began, Vector2.zero);
        for (int i = 0; i < 3; i++)
        {
            finger.x += 40f;
            Finger(finger, TouchPhase.Moved, new Vector2(40f, 0f));
        }
        Finger(finger, TouchPhase.Ended, Vector2.zero);
        Assert.InRange(turn - preview.RotationAnchor.localEulerAngles.y, 20f, 40f);
        Assert.False(WhistlePlays(preview));

        // A tap whistles.
        Finger(finger, TouchPhase.Began, Vector2.zero);
        Finger(finger, TouchPhase.Ended, Vector2.zero);
        Assert.True(WhistlePlays(preview));

        // On a locked train, 8 s on, a Lorvolia card wiggles in for a user who has not paid; tapping it scrolls to her.
        var hint = (GGTCharacterSelectionLockedHint)Scenes.Get(scroller, "m_CharacterSelectionLockedHint");
        Press((UIButton)Scenes.Get(scroller, "m_DownArrowButton"));
        EngineHost.Wait(7.5f);
        Assert.False(scroller.TrainCard.Unlocked);
        Assert.False(hint.VisualAnchor.gameObject.activeSelf);
        EngineHost.Wait(1.5f);
        Assert.True(hint.VisualAnchor.gameObject.activeSelf);
        Assert.True(hint.VisualAnchor.localPosition.x < -100f);
        Press((UIButton)Scenes.Get(hint, "m_UIButton"));
        EngineHost.Wait(1.5f);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, scroller.TrainCard.TrainID);
        Assert.False(hint.VisualAnchor.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);

        // A user who bought a pack gets no hint.
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
        TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        Press((UIButton)Scenes.Get(Object.FindObjectOfType<PlayerSelectionView>(), "m_BackButton"));
        EngineHost.Wait(4f);
        scroller = OpenSoloSelect();
        hint = (GGTCharacterSelectionLockedHint)Scenes.Get(scroller, "m_CharacterSelectionLockedHint");
        Press((UIButton)Scenes.Get(scroller, "m_DownArrowButton"));
        EngineHost.Wait(10f);
        Assert.False(scroller.TrainCard.Unlocked);
        Assert.False(hint.VisualAnchor.gameObject.activeSelf);
    }

    [Fact]
    public void TwoPlayerSelectWithTheTrialsUsedUpShowsTheUpsellWhoseButtonOpensTheStore()
    {
        // A track bought frees two players but no train; the remote configuration locks a train picked twice, and
        // every trial train has had its race.
        CardsAndTrackSelectTests.StartToMainMenu();
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
        TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN = true;
        foreach (var train in new[] { GameEnums.eTrainIDs.GORDON, GameEnums.eTrainIDs.YONG_BAO, GameEnums.eTrainIDs.FLYNN, GameEnums.eTrainIDs.TOBY, GameEnums.eTrainIDs.ASHIMA })
        {
            ABTestConfiguration.SaveTrialUsed(train);
        }

        // The popup shows over the select with its video and the no-more-trials text; Close hides it.
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_TwoPlayerButton"));
        EngineHost.Wait(3f);
        Assert.Equal("TWO_PLAYER_SELECTION", Flow.CurrentView.Key);
        var view = Object.FindObjectOfType<TwoPlayerSelectionView>();
        var popup = (Transform)Scenes.Get(view, "m_TrialContainer");
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("MULTIPLAYER_NO_MORE_TRIALS", ((LocalizedText)Scenes.Get(view, "m_TrialLocalizedText")).m_LocalizedKey);
        var video = Scenes.Get(view, "m_MultiplayerVideoController");
        Assert.True(((GameObject)Scenes.Get(video, "m_VideoRendererGameObject")).activeSelf);
        Assert.True(((UnityEngine.Video.VideoPlayer)Scenes.Get(video, "m_VideoPlayer")).frame > 0);
        Press((UIButton)Scenes.Get(view, "m_TrialCloseButton"));
        Assert.False(popup.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);

        // Its button opens the store.
        Press((UIButton)Scenes.Get(view, "m_TrialButton"));
        EngineHost.Wait(1.5f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
    }
}
