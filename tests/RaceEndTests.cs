using System;
using UnityEngine;
using Xunit;
using static RaceLayout;

// The end of a race and the pause menu, on the track scene's small level, the race entered from the flow.
public class RaceEndTests : EngineTest
{
    static RaceController Race { get { return RaceRunTests.Race; } }
    static string Phase { get { return RaceRunTests.Phase; } }
    static GameUIService UI { get { return GameSceneServices.Instance.GameUIService; } }
    static string View { get { return FlowManager.Instance.CurrentView == null ? null : FlowManager.Instance.CurrentView.Key; } }
    static GameStatusService Status { get { return ApplicationServices.Instance.GameStatusService; } }

    static void Press(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonFire();
        button.OnButtonUp();
    }

    static bool EndMenuShown
    {
        get { return !GameSceneServices.IsInstanceNull && Get<UIButton>(UI, "m_EndRaceRestartButton").gameObject.activeInHierarchy; }
    }

    static void WaitForView(string key)
    {
        for (int i = 0; i < 900 && View != key; i++) EngineHost.Frame();
        Assert.Equal(key, View);
    }

    // Console output (the ad service's impressions) while the action runs.
    static string Log(Action action)
    {
        var log = new System.IO.StringWriter();
        var output = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(output); }
        return log.ToString();
    }

    [Fact]
    public void TheComputerWinsTheEndMenuOffersTheMapAfterTheInterstitialAndALowEndDeviceGoesThroughTheBuffer()
    {
        // On a short level (100-unit sides), where the rival's start keeps it ahead.
        GameSceneLoadingManager loading = RaceRunTests.EnterRace(2, 5, GameEnums.eGameModes.SINGLE_PLAYER, 100f);
        TrainController player = loading.TrainControllerOne;

        // The level-5 rival laps first; the race ends once the player is home too.
        string log = Log(() => RaceRunTests.TapUntil(player, () => EndMenuShown));
        Assert.False(Race.Winner.IsHuman);
        Assert.Same(player, Race.Loser);
        Assert.True(UI.WinnerUITextContainer.activeSelf);
        Assert.False(Race.WillTriggerCardPayoff);
        Assert.Equal(GameEnums.eTrainIDs.NONE, Status.TrainAwaitingPayoff);
        Assert.Equal("GAME_SCENE", View);
        Assert.Equal("Map_Up", Get<UIButton>(UI, "m_EndRaceQuitOrMapSelectionButton").m_ButtonUpSpriteName);
        Assert.Contains("Showing Overlay EndRaceMenu", log);
        Assert.True(SaveManager.Instance.Load("LAST_MISSION_FAILED", false));

        // The map button on a low-end device: the buffer scene first, then the mission map.
        Set(ApplicationServices.Instance.TierService, "m_CurrentDeviceTier", TierService.eDeviceTier.LOW);
        var views = new System.Collections.Generic.List<string>();
        Press(Get<UIButton>(UI, "m_EndRaceQuitOrMapSelectionButton"));
        for (int i = 0; i < 900 && View != "MISSION_SELECTION"; i++)
        {
            EngineHost.Frame();
            if (View != null && (views.Count == 0 || views[views.Count - 1] != View)) views.Add(View);
        }
        Assert.Equal(new[] { "BUFFER", "MISSION_SELECTION" }, views.FindAll(v => v != "GAME_SCENE"));
    }

    [Fact]
    public void TheCardPayoffComesOnlyForAHumanWinnerInSinglePlayerWithARewardBelowFoil()
    {
        // A win with no reward: the end menu, no payoff and no interstitial; Home goes to the main menu.
        GameSceneLoadingManager loading = RaceRunTests.EnterRace(0, 1);
        TrainController player = loading.TrainControllerOne;
        string log = Log(() => RaceRunTests.TapUntil(player, () => EndMenuShown));
        Assert.Same(player, Race.Winner);
        Assert.False(Race.WillTriggerCardPayoff);
        Assert.Equal(GameEnums.eTrainIDs.NONE, Status.TrainAwaitingPayoff);
        Assert.Equal("Home_Up", Get<UIButton>(UI, "m_EndRaceQuitOrMapSelectionButton").m_ButtonUpSpriteName);
        Assert.DoesNotContain("EndRaceMenu", log);

        // The same winner with a reward would get it; not with a FOIL card, nor in a two-player race.
        Status.CurrentMissionReward = 2;
        Assert.True(Race.WillTriggerCardPayoff);
        var card = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(player.TrainId);
        int cogs = card.CogPiecesCollected;
        card.CogPiecesCollected = 1000;
        Assert.Equal(CharacterCard.eCharacterEvolution.FOIL, card.GetCurrentCharacterEvolution());
        Assert.False(Race.WillTriggerCardPayoff);
        card.CogPiecesCollected = cogs;
        Status.GameMode = GameEnums.eGameModes.TWO_PLAYERS;
        Assert.False(Race.WillTriggerCardPayoff);
        Status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;

        Press(Get<UIButton>(UI, "m_EndRaceQuitOrMapSelectionButton"));
        WaitForView("MAIN_MENU");
    }

    [Fact]
    public void ThePauseMenuResumesAfterACountdownRestartsBehindAWhiteFlashAndGoesBackToCharacterSelect()
    {
        GameSceneLoadingManager loading = RaceRunTests.EnterRace(2);
        TrainController player = loading.TrainControllerOne, rival = loading.TrainControllerTwo;
        RaceRunTests.TapUntil(player, () => player.TotalDistance > 30f);
        PauseMenuController menu = UI.PauseMenuController;
        UIButton pause = Get<UIButton>(UI, "m_PauseButton");

        // A finger on each button, through the touch manager and the boot scene's cameras. Pause: the menu, and
        // the race stands still.
        SettingsHomeTests.Touch(pause);
        EngineHost.Frame();
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.True(menu.IsPauseUIActive);
        float distance = rival.TotalDistance;

        // Resume: the menu goes, a 3-2-1 countdown, then the race runs on.
        SettingsHomeTests.Touch(menu.PauseResumeButtonSP);
        EngineHost.Wait(2f);
        Assert.False(menu.IsPauseUIActive);
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.Equal(distance, rival.TotalDistance);
        EngineHost.Wait(2f);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.True(rival.TotalDistance > distance);

        // Restart: the white screen comes over the race, which starts again from the line.
        SettingsHomeTests.Touch(pause);
        EngineHost.Frame();
        SettingsHomeTests.Touch(menu.PauseRestartButtonSP);
        EngineHost.Wait(0.1f);
        Assert.Equal(WhiteScreenController.eWhiteScreenStatus.SHOWING, UI.WhiteScreenController.CurrentStatus);
        EngineHost.Wait(0.3f);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.False(menu.IsPauseUIActive);
        Assert.Equal(0f, player.TotalDistance);
        Assert.Equal(0f, rival.TotalDistance);
        Assert.Null(Race.Winner);
        for (int i = 0; i < 900 && Phase != "RACING"; i++) EngineHost.Frame();
        Assert.Equal("RACING", Phase);

        // Character select: out of the race to the solo character select.
        SettingsHomeTests.Touch(pause);
        EngineHost.Frame();
        SettingsHomeTests.Touch(menu.PauseCharacterSelectButtonSP);
        WaitForView("PLAYER_SELECTION");
        Assert.False(PauseManager.Instance.IsPaused);
    }

    [Fact]
    public void ATwoPlayerRaceHasTheTwoPlayerPauseSetAndItsWinnerGoesBackToTwoPlayerSelect()
    {
        GameSceneLoadingManager loading = RaceRunTests.EnterRace(2, 5, GameEnums.eGameModes.TWO_PLAYERS);
        TrainController one = loading.TrainControllerOne, two = loading.TrainControllerTwo;
        Assert.True(one.IsHuman);
        Assert.True(two.IsHuman);
        PauseMenuController menu = UI.PauseMenuController;
        RaceRunTests.TapUntil(one, () => one.TotalDistance > 30f);

        // The pause menu shows its two-player set.
        Press(Get<UIButton>(UI, "m_PauseButton"));
        EngineHost.Frame();
        Assert.True(menu.IsPauseUIActive);
        Assert.True(Get<GameObject>(menu, "m_MultiplayerContainer").activeInHierarchy);
        Assert.False(Get<GameObject>(menu, "m_SingleplayerContainer").activeInHierarchy);
        Press(Get<UIButton>(menu, "m_PauseResumeButtonMP"));
        EngineHost.Wait(4f);
        Assert.False(PauseManager.Instance.IsPaused);

        // Player one taps, player two doesn't: player one wins, with no card payoff; the interstitial, then two-player select.
        RaceRunTests.TapUntil(one, () => Race.Winner != null);
        Assert.Same(one, Race.Winner);
        Assert.False(Race.WillTriggerCardPayoff);
        string log = Log(() => RaceRunTests.TapUntil(one, () => View != "GAME_SCENE"));
        Assert.Equal(GameEnums.eTrainIDs.NONE, Status.TrainAwaitingPayoff);
        Assert.Contains("Showing Overlay EndRaceMenu", log);
        WaitForView("TWO_PLAYER_SELECTION");
    }

    [Fact]
    public void ThePauseMenusSwitchSidesButtonSwapsTheControlsAndSavesTheSidePreference()
    {
        GameSceneLoadingManager loading = RaceRunTests.EnterRace(2);
        TrainController player = loading.TrainControllerOne;
        RaceRunTests.TapUntil(player, () => player.TotalDistance > 30f);
        PauseMenuController menu = UI.PauseMenuController;
        // The scene holds the two sets of controls at the screen's sides; the player's are on the right by default.
        Assert.Same(Get<PlayerControls>(UI, "m_RightPlayerControls"), player.PlayerRaceUI.PlayerControls);
        Assert.False(GGTUserPreferences.SwitchPlayerSideEnabled);
        Assert.Equal("Lefty_Up", menu.PauseSwitchControlsButtonSP.m_ButtonUpSpriteName);

        // Switch sides from the pause menu: the player's controls go left, the pause button with them, and the
        // preference the settings' switch row shows is saved; once the switch animation is over the button shows it.
        Press(Get<UIButton>(UI, "m_PauseButton"));
        EngineHost.Frame();
        Press(menu.PauseSwitchControlsButtonSP);
        Assert.Equal(new Vector3(-400f, -250f, 0f), player.PlayerRaceUI.PlayerControls.transform.position);
        Assert.Equal(new Vector3(400f, -250f, 0f), Get<PlayerControls>(UI, "m_LeftPlayerControls").transform.position);
        Assert.Same(Get<Transform>(UI, "m_SinglePlayerPausePanelSwitchAnchor"), Get<Transform>(UI, "m_PauseButtonPanelContainer").parent);
        Assert.True(GGTUserPreferences.SwitchPlayerSideEnabled);
        EngineHost.Wait(2f);
        Assert.False(Get<Transform>(menu, "m_SwitchPanelContainer").gameObject.activeSelf);
        Assert.Equal("Righty_Up", menu.PauseSwitchControlsButtonSP.m_ButtonUpSpriteName);
    }

    [Fact]
    public void WithSidesSwitchedARaceGivesThePlayerTheLeftControlsAndTheSinglePlayerBoostMeterMovedToTheirSide()
    {
        // Sides switched in an earlier run.
        RaceSceneTests.Boot();
        GGTUserPreferences.SwitchPlayerSideEnabled = true;
        TrainController player = RaceRunTests.EnterRace(2).TrainControllerOne;
        for (int i = 0; i < 900 && Phase != "RACING"; i++) EngineHost.Frame();
        Assert.Same(Get<PlayerControls>(UI, "m_LeftPlayerControls"), player.PlayerRaceUI.PlayerControls);
        Assert.Same(Get<BoostMeter>(UI, "m_SinglePlayerBoostMeter"), player.PlayerRaceUI.BoostMeter);
        Assert.Same(Get<Transform>(UI, "m_SinglePlayerBoostMeterSideSwitchAnchor"), player.PlayerRaceUI.BoostMeter.transform.parent);
    }
}
