using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Character and track select as the player reaches them from the main menu.
public class SelectionTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // The boot scene holds the flow's launcher and the main camera; the boot runs to the main menu and its intro.
    static void StartToMainMenu(string boughtPack = null)
    {
        ScrollerScene.BootToTheFlow();
        // The train prefabs' stunts, as the prefabs hold them.
        foreach (string path in GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH.Values)
        {
            foreach (var body in Resources.Load<TrainVisual>(path).GetComponentsInChildren<TrainBodyAnimationController>(true))
            {
                ScrollerScene.Set(body, "m_PossibleStunts", new List<TrainBodyAnimationController.eStuntType> { TrainBodyAnimationController.eStuntType.FRONT_FLIP });
            }
        }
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
        return (Dictionary<string, object>)ScrollerScene.Get(view, "m_Parameters");
    }

    [Fact]
    public void SoloSelectScrollsTheTrainsLockedGoesToTheStoreUnlockedToTheMissionMapAndBackToTheMenu()
    {
        StartToMainMenu();

        // Back returns to the main menu.
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton"));
        EngineHost.Wait(2f);
        Assert.Equal("PLAYER_SELECTION", Flow.CurrentView.Key);
        Press((UIButton)ScrollerScene.Get(Object.FindObjectOfType<PlayerSelectionView>(), "m_BackButton"));
        EngineHost.Wait(1f);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        EngineHost.Wait(3f);
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton"));
        EngineHost.Wait(2f);
        var view = Object.FindObjectOfType<PlayerSelectionView>();
        var scroller = view.GetComponentsInChildren<GGTCharacterScrollController>().Single();
        var proceed = (UIButton)ScrollerScene.Get(view, "m_ProceedButton");
        var store = (UIButton)ScrollerScene.Get(view, "m_StoreButton");

        // The carousel settles on the first train, unlocked first: Proceed shows.
        EngineHost.Wait(1f);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, scroller.TrainCard.TrainID);
        Assert.True(proceed.gameObject.activeSelf);
        Assert.False(store.gameObject.activeSelf);

        // The down arrow scrolls to the next train, locked and not on trial: Store shows in place of Proceed.
        Press((UIButton)ScrollerScene.Get(scroller, "m_DownArrowButton"));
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
        Press((UIButton)ScrollerScene.Get(scroller, "m_UpArrowButton"));
        EngineHost.Wait(1f);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, scroller.TrainCard.TrainID);
        Press((UIButton)ScrollerScene.Get(view, "m_ProceedButton"));
        EngineHost.Wait(2f);
        Assert.Equal("MISSION_SELECTION", Flow.CurrentView.Key);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, ApplicationServices.Instance.GameStatusService.TrainData1.TrainID);
    }

    [Fact]
    public void TwoPlayersPickTheirTrainsNotTheSameOneWhenTheConfigurationLocksItWithATrialTrainThenGoToTrackSelect()
    {
        // The second player's scroller is the right-hand one, as the scene holds it.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            foreach (var two in scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<TwoPlayerSelectionView>(true)))
            {
                ScrollerScene.Set(ScrollerScene.Get(two, "m_P2SelectScrollCtrl_iPhone"), "m_IsPlayerOne", false);
                ScrollerScene.Set(ScrollerScene.Get(two, "m_P2SelectScrollCtrl_iPad"), "m_IsPlayerOne", false);
            }
        };
        // A bought train frees two players; the remote configuration locks a train picked twice.
        StartToMainMenu(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[GameEnums.eTrainIDs.JAMES]);
        ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN = true;
        Press(Button(Object.FindObjectOfType<MainMenuView>(), "m_TwoPlayerButton"));
        EngineHost.Wait(3f);
        Assert.Equal("TWO_PLAYER_SELECTION", Flow.CurrentView.Key);
        var view = Object.FindObjectOfType<TwoPlayerSelectionView>();
        var one = (GGTCharacterScrollController)ScrollerScene.Get(view, "m_P1SelectScrollCtrl");
        var two = (GGTCharacterScrollController)ScrollerScene.Get(view, "m_P2SelectScrollCtrl");
        var status = ApplicationServices.Instance.GameStatusService;

        // Player one starts on the first unlocked train; player two, offered trials, on the first trial train.
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, one.TrainCard.TrainID);
        var trial = two.TrainCard.TrainID;
        Assert.False(two.TrainCard.Unlocked);
        Assert.True(ABTestConfiguration.IsTrainAvailableForTrial(trial));

        // Player one confirms; player two can't take the same train.
        Press((UIButton)ScrollerScene.Get(one, "m_ProceedButton"));
        Assert.True(one.IsPlayerConfirmed);
        for (int i = 0; i < 5 && two.TrainCard.TrainID != GameEnums.eTrainIDs.LORVOLIA; i++)
        {
            Press((UIButton)ScrollerScene.Get(two, "m_UpArrowButton"));
            EngineHost.Wait(1f);
        }
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, two.TrainCard.TrainID);
        Assert.False(((UIButton)ScrollerScene.Get(two, "m_ProceedButton")).gameObject.activeSelf);
        two.SelectedItemClicked(two.GetComponentsInChildren<GGTScrollRowItemAnchor>().First(a => a.Card != null && a.Card.ID == GameEnums.eTrainIDs.LORVOLIA));
        Assert.False(two.IsPlayerConfirmed);

        // Player two picks the trial train: it is the trial in use; both confirmed, track select opens 1.5 s later.
        for (int i = 0; i < 5 && two.TrainCard.TrainID != trial; i++)
        {
            Press((UIButton)ScrollerScene.Get(two, "m_DownArrowButton"));
            EngineHost.Wait(1f);
        }
        Press((UIButton)ScrollerScene.Get(two, "m_ProceedButton"));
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
}
