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
        EngineHost.Boot("Boot", () =>
        {
            var camera = new GameObject("MainCamera");
            camera.SetActive(false);
            camera.AddComponent<Camera>();
            camera.AddComponent<ManagedCamera>().m_CameraName = "MainCamera";
            camera.SetActive(true);
            new GameObject("FlowLauncher").AddComponent<FlowLauncher>();
        });
        ScrollerScene.LayOutEachScene();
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
}
