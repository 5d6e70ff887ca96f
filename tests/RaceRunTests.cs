using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static RaceLayout;

// The race run from the flow on the track scene's small level (two lanes, a lap line half-way along the
// first path, two laps): its phases, the end, the card payoff, pause on focus loss.
public class RaceRunTests : EngineTest
{
    internal static RaceController Race { get { return GameSceneServices.Instance.RaceController; } }

    internal static string Phase
    {
        get
        {
            if (GameSceneServices.IsInstanceNull || Race.RaceContext.CurrentRaceState == null) return null;
            return Race.RaceContext.CurrentRaceState.m_RaceStateId;
        }
    }

    // A race picked from the menus (single-player: the human on the left lane), up to the race scene.
    internal static GameSceneLoadingManager EnterRace(int reward, int rivalLevel = 5, GameEnums.eGameModes mode = GameEnums.eGameModes.SINGLE_PLAYER, float side = Scenes.SIDE, bool reversed = false)
    {
        RaceSceneTests.Boot();
        RaceSceneTests.PickRace(mode, side);
        ApplicationServices.Instance.GameStatusService.IsReversed = reversed;
        ApplicationServices.Instance.GameStatusService.CurrentMissionReward = reward;
        ApplicationServices.Instance.GameStatusService.RivalLevel = rivalLevel;
        // No random swap of sides here.
        Set(ApplicationServices.Instance, "m_DisableTrackRandomization", true);
        RaceSceneTests.ShowLoadingScreenThenRace();
        GameSceneLoadingManager loading = null;
        for (int i = 0; i < 900 && (loading == null || loading.TrainControllerTwo == null); i++)
        {
            EngineHost.Frame();
            loading = UnityEngine.Object.FindObjectOfType<GameSceneLoadingManager>();
        }
        return loading;
    }

    // The player taps ten times a second until the condition holds (at most a minute).
    internal static void TapUntil(TrainController train, Func<bool> condition)
    {
        for (int i = 0; i < 600 && !condition(); i++)
        {
            if (Phase == "RACING")
            {
                UIButton tap = Get<UIButton>(train.PlayerRaceUI.PlayerControls, "m_TapButton");
                tap.OnButtonDown();
                tap.OnButtonFire();
                tap.OnButtonUp();
            }
            EngineHost.Wait(0.1f);
        }
        Assert.True(condition());
    }

    [Fact]
    public void TheRaceGoesThroughItsPhasesAndTheHumanWinnerGetsTheCardPayoff()
    {
        // Against the slowest rival, on a short level (100-unit sides).
        GameSceneLoadingManager loading = EnterRace(2, 1, GameEnums.eGameModes.SINGLE_PLAYER, 100f);
        TrainController player = loading.TrainControllerOne;
        int cogs = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA).CogPiecesCollected;

        // After the loading delay: init (done in its first frame), the preview fly-by, the countdown, then the race.
        var phases = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 900 && Phase != "RACING"; i++)
        {
            EngineHost.Frame();
            if (Phase != null && (phases.Count == 0 || phases[phases.Count - 1] != Phase)) phases.Add(Phase);
        }
        Assert.Equal(new[] { "PREVIEW", "START", "RACING" }, phases.FindAll(p => p != "NONE"));
        Assert.Equal(0f, player.TotalDistance);
        Assert.True(player.IsHuman);
        Assert.False(loading.TrainControllerTwo.IsHuman);

        // Two laps: the lap line is crossed once a lap; the first to cross it twice wins, and the finish slows time.
        TapUntil(player, () => Race.Winner != null);
        Assert.Same(player, Race.Winner);
        Assert.Equal("END", Phase);
        Assert.Equal(2, Get<System.Collections.Generic.Dictionary<VehicleBase, int>>(Race, "m_LapCompleted")[player.Vehicle]);
        Assert.True(player.TotalDistance > 270f && player.TotalDistance < 490f, "two crossings of the lap line, at " + player.TotalDistance);
        float slowest = 1f;
        for (int i = 0; i < 90; i++) { EngineHost.Frame(); slowest = Mathf.Min(slowest, Time.timeScale); }
        Assert.Equal(0.2f, slowest, 2);

        // Then time runs again, the winner's cogs are saved, and the human winner with a reward goes to the card payoff.
        TapUntil(player, () => FlowManager.Instance.CurrentView == null || FlowManager.Instance.CurrentView.Key != "GAME_SCENE");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(cogs + 2, ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(GameEnums.eTrainIDs.LORVOLIA).CogPiecesCollected);
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, ApplicationServices.Instance.GameStatusService.TrainAwaitingPayoff);
        // The level has no jump: the player's saved jump score, which sets the next rival's jumps, stays a number.
        Assert.False(float.IsNaN(SaveManager.Instance.Load("PlayerJumpScore", 0f)));
        for (int i = 0; i < 300 && FlowManager.Instance.CurrentView == null; i++) EngineHost.Frame();
        Assert.Equal("CARD_EVOLUTION", FlowManager.Instance.CurrentView.Key);
    }

    [Fact]
    public void FingersOnTheTrainsSideOfTheScreenRunAndBoostItAndOnThePauseButtonPauseTheRace()
    {
        // On a large level (2000-unit sides), to be racing still once the boost is ready.
        GameSceneLoadingManager loading = EnterRace(2, 5, GameEnums.eGameModes.SINGLE_PLAYER, 2000f);
        TrainController player = loading.TrainControllerOne;
        for (int i = 0; i < 900 && Phase != "RACING"; i++) EngineHost.Frame();
        PlayerControls controls = player.PlayerRaceUI.PlayerControls;
        for (int i = 0; i < 300 && !controls.IsBoostReady; i++) SettingsHomeTests.Touch(Get<UIButton>(controls, "m_TapButton"));
        Assert.True(player.TotalDistance > 20f, "the train at " + player.TotalDistance);
        SettingsHomeTests.Touch(Get<UIButton>(controls, "m_BoostButton"));
        Assert.Same(player.TrainMovementContext.GetState(eTrainStateID.BOOST), player.TrainMovementContext.CurrentState);
        SettingsHomeTests.Touch(Get<UIButton>(GameSceneServices.Instance.GameUIService, "m_PauseButton"));
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.True(GameSceneServices.Instance.GameUIService.PauseMenuController.IsPauseUIActive);

        // Resumed, once its countdown is over, the boost meter runs on.
        SettingsHomeTests.Touch(GameSceneServices.Instance.GameUIService.PauseMenuController.PauseResumeButtonSP);
        for (int i = 0; i < 600 && PauseManager.Instance.IsPaused; i++) EngineHost.Frame();
        Assert.True(Get<Tweener>(player.PlayerRaceUI.BoostMeter, "m_BoostTweener").IsPlaying());
    }

    // Every track can be raced the other way round (as a rival heading the other way on the map asks): the race runs
    // on the level's reversed lanes to its end.
    [Fact]
    public void AReversedRaceRunsOnTheLevelsReversedLanesToItsEnd()
    {
        GameSceneLoadingManager loading = EnterRace(2, 1, reversed: true);
        TrainController player = loading.TrainControllerOne;
        for (int i = 0; i < 900 && Phase != "RACING"; i++) EngineHost.Frame();
        Assert.Contains(player.RaceLane, Get<System.Collections.Generic.List<RaceLane>>(RaceUtilities.Instance, "m_ReversedRaceLanes"));
        TapUntil(player, () => Race.Winner != null);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void LosingFocusPausesTheRaceAndShowsThePauseMenu()
    {
        GameSceneLoadingManager loading = EnterRace(2);
        TrainController player = loading.TrainControllerOne;
        TapUntil(player, () => player.TotalDistance > 50f);

        // Focus lost: the pause menu, and everything stands still until the player resumes.
        EngineHost.SendFocus(false);
        EngineHost.Frame();
        Assert.True(PauseManager.Instance.IsPaused);
        PauseMenuController pauseMenu = GameSceneServices.Instance.GameUIService.PauseMenuController;
        Assert.True(pauseMenu.IsPauseUIActive);
        float distance = player.TotalDistance, rival = loading.TrainControllerTwo.TotalDistance;
        EngineHost.Wait(2f);
        Assert.Equal(distance, player.TotalDistance);
        Assert.Equal(rival, loading.TrainControllerTwo.TotalDistance);
    }

    [Fact]
    public void InATwoPlayerRaceTheTrailingPlayersBoostComesBackSooner()
    {
        // Two players on a large level (2000-unit sides): player one taps on, player two only boosts, once.
        GameSceneLoadingManager loading = EnterRace(2, 5, GameEnums.eGameModes.TWO_PLAYERS, 2000f);
        TrainController one = loading.TrainControllerOne, two = loading.TrainControllerTwo;
        for (int i = 0; i < 900 && Phase != "RACING"; i++) EngineHost.Frame();
        PlayerControls controls = two.PlayerRaceUI.PlayerControls;
        TapUntil(one, () => controls.IsBoostReady);
        TrainRaceJobsTests.Tap(Get<UIButton>(controls, "m_BoostButton"));
        TapUntil(one, () => !controls.IsBoostReady);
        float cooldownStart = Time.time;
        Assert.Equal(12f, two.EngineRacingStats.BoostCooldown - two.EngineRacingStats.BoostStat * two.EngineRacingStats.BaseBoostCooldownDurationMultiplier);

        // Far behind, player two gets the boost back in about half its 12-second cooldown (never under 6 s).
        TapUntil(one, () => controls.IsBoostReady);
        Assert.InRange(Time.time - cooldownStart, 6f, 8f);
        Assert.True(one.TotalDistance > two.TotalDistance + 1000f);
        Assert.Equal("RACING", Phase);
    }

    // From the fly-by's start to the countdown: whether the skip button showed (pressed as soon as it shows), and
    // the time it took.
    static float WatchPreview(out bool skipShown)
    {
        for (int i = 0; i < 900 && Phase != "PREVIEW"; i++) EngineHost.Frame();
        float start = Time.time;
        skipShown = false;
        GameUIService ui = GameSceneServices.Instance.GameUIService;
        for (int i = 0; i < 900 && Phase == "PREVIEW"; i++)
        {
            EngineHost.Frame();
            if (ui.SkipPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN && !skipShown)
            {
                skipShown = true;
                TrainRaceJobsTests.Tap(ui.SkipButton);
            }
        }
        Assert.Equal("START", Phase);
        return Time.time - start;
    }

    [Fact]
    public void TheFlyByCanBeSkippedOnlyOnceItHasBeenSeen()
    {
        // First time on the track: the whole fly-by (two 3-second segments), with no skip button; then it counts as seen.
        EnterRace(2);
        float watched = WatchPreview(out bool skipShown);
        Assert.False(skipShown);
        Assert.InRange(watched, 6f, 8f);
        Assert.True(SaveManager.Instance.Load(GameConstants.TRACK_IDS_TO_PREVIEW_SEEN_SAVE_KEY[GameEnums.eTrackTypes.FUNNEL_TUNNEL], false));

        // In the next run the skip button shows, and pressing it cuts the fly-by short.
        EngineHost.Reset(DataPath);
        ResetPlainSingletons();
        EngineHost.Boot();
        EnterRace(2);
        float skipped = WatchPreview(out skipShown);
        Assert.True(skipShown);
        Assert.True(skipped < 2f, "skipped after " + skipped + " s");
    }
}
