using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The menus as the player reaches them from the start: main menu, popups, character and track select.
public class MenuTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // The boot scene holds the flow's launcher; the boot runs through the splash to the main menu.
    static MainMenuView StartToMainMenu()
    {
        EngineHost.Boot("Boot", BootScene.Build);
        for (int i = 0; i < 40 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++)
        {
            EngineHost.Wait(0.5f);
        }
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        return Object.FindObjectOfType<MainMenuView>();
    }

    // A tap on a button of a filled scene: the handlers it is wired to, as its collider would carry the finger.
    static void Press(Component root, string name)
    {
        var button = root.GetComponentsInChildren<UIButton>(true).First(b => b.name == name);
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
    }

    [Fact]
    public void MainMenuIntroThenItsButtonsOpenTheirViewsAndALockedTwoPlayerOpensItsPopup()
    {
        var menu = StartToMainMenu();
        var onePlayer = menu.transform.Find("m_PlayerOneHiddenAnchor/m_OnePlayerButton");
        Vector3 shown = menu.transform.Find("m_PlayerOneShownAnchor").position;

        // The intro: the icons clash (sparks) and settle at their shown anchors. A first run has a free card to
        // flip, so the card collection's hint plays its stars.
        EngineHost.Wait(2.5f);
        Assert.True(menu.transform.Find("m_ClashSparks").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(shown.x, onePlayer.position.x, 2);
        Assert.False(ApplicationServices.Instance.GameStatusService.PlayMainMenuIntroAnimation);
        Assert.True(menu.transform.Find("m_CardCollectionHint/m_StarParticles").GetComponent<ParticleSystem>().isPlaying);

        // Two players is locked until a train is bought: its popup opens over the menu; Close, touched, returns to it.
        Press(menu, "m_TwoPlayerButton");
        EngineHost.Frames(3);
        Assert.Equal("TWO_PLAYER_LOCKED_POPUP", Flow.CurrentView.Key);
        SettingsHomeTests.Touch(Object.FindObjectOfType<TwoPlayersLockedPopupView>().transform.Find("m_CloseButton"));
        EngineHost.Frames(3);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        // Store from the popup closes it and opens the store.
        Press(menu, "m_TwoPlayerButton");
        EngineHost.Frames(3);
        SettingsHomeTests.Touch(Object.FindObjectOfType<TwoPlayersLockedPopupView>().transform.Find("m_StoreButton"));
        EngineHost.Wait(1f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
    }

    [Theory]
    [InlineData("m_OnePlayerButton", "PLAYER_SELECTION")]
    [InlineData("m_CardsCollectionButton", "CARD_COLLECTION")]
    [InlineData("m_SettingsButton", "SETTINGS")]
    public void MainMenuButtonsSlideTheIconsOutAndOpenTheirView(string button, string view)
    {
        var menu = StartToMainMenu();
        EngineHost.Wait(2.5f);
        Press(menu, button);
        EngineHost.Wait(0.3f);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        EngineHost.Wait(1f);
        Assert.Equal(view, Flow.CurrentView.Key);
    }

    [Fact]
    public void IdleOnTheMainMenuForFifteenSecondsPunchesTheOnePlayerIconThenTheTwoPlayerIcon()
    {
        var menu = StartToMainMenu();
        Transform onePlayer = menu.transform.Find("m_PlayerOneHiddenAnchor/m_OnePlayerButton");
        Transform twoPlayer = menu.transform.Find("m_PlayerTwoHiddenAnchor/m_TwoPlayerButton");
        EngineHost.Wait(2.5f);
        Vector3 rest = onePlayer.localScale;

        // Still before the idle time: the icons rest; past it, the one-player icon punches, the two-player one after it.
        EngineHost.Wait(12f);
        Assert.Equal(rest, onePlayer.localScale);
        for (int i = 0; i < 120 && onePlayer.localScale == rest; i++) EngineHost.Frame();
        Assert.NotEqual(rest, onePlayer.localScale);
        Assert.Equal(rest, twoPlayer.localScale);
        for (int i = 0; i < 90 && twoPlayer.localScale == rest; i++) EngineHost.Frame();
        Assert.NotEqual(rest, twoPlayer.localScale);
        Assert.Equal(rest, onePlayer.localScale);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AUserOfTheEarlierVersionGetsTheReturningUserPopupOnlyIfTheyPaid(bool paid)
    {
        // The earlier version left its next-opponent key in the saved data.
        SaveManager.Instance.Save(MainMenuView.SaveManagerKeys.IS_RETURNING_USER_SINGLE_PLAYER_KEY, 2);
        StartToMainMenu();
        if (paid)
        {
            UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
            TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        }

        // After the intro, a paid user's popup bounces in over the menu; no one else's does.
        EngineHost.Wait(2.5f);
        Assert.True(SaveManager.Instance.ContainsKey(MainMenuView.SaveManagerKeys.FIRST_LAUNCH_SINCE_UPDATE_2_0_KEY));
        Assert.Equal(paid ? "RETURNING_USER_POPUP" : "MAIN_MENU", Flow.CurrentView.Key);
        if (paid)
        {
            Transform visual = Object.FindObjectOfType<ReturningUsersPopupView>().transform.Find("m_Visual");
            EngineHost.Wait(1f);
            Assert.Equal(Vector3.one, visual.localScale);
        }
    }

    [Fact]
    public void OnALowEndDeviceTheMainMenuGoesThroughTheBufferToTheNextView()
    {
        // A device whose benchmark, run on an earlier start, scored low.
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.RenderScore = 2;
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.LoadScore = 100;
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.BenchmarkCount = 1;
        CardsAndTrackSelectTests.StartToMainMenu();
        Press(Object.FindObjectOfType<MainMenuView>(), "m_OnePlayerButton");

        // The icons slide out; the menu's cameras go off, and the buffer view opens before the player selection.
        var views = new List<string>();
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Frame();
            if (Flow.CurrentView != null && !views.Contains(Flow.CurrentView.Key)) views.Add(Flow.CurrentView.Key);
        }
        Assert.Equal(new[] { "MAIN_MENU", "BUFFER", "PLAYER_SELECTION" }, views);
        Assert.False(CameraManager.Instance.GUICamera.enabled);
        Assert.Empty(Debug.Errors);
    }
}
