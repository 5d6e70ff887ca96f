using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The race scene, entered as the menus enter it: the VS loading screen, then GO_TO_GAMESCENE -> GameSceneView, whose
// track scene holds the project's plainest level (player/Scenes/Track.cs).
public class RaceSceneTests : EngineTest
{
    internal static FlowManager Flow { get { return FlowManager.Instance; } }

    // Boots the game as the player does, up to the application services.
    internal static void Boot()
    {
        EngineHost.Boot("Boot", BootScene.Build);
        for (int i = 0; i < 3000 && ApplicationServices.IsInstanceNull; i++) EngineHost.Frame();
        Assert.False(ApplicationServices.IsInstanceNull);
        for (int i = 0; i < 3000 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++) EngineHost.Frame();
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.False(ApplicationServices.IsInstanceNull, "application services kept across scenes");
    }

    // A single-player race against a level-5 rival for two cogs (or a two-player race), picked from the menus; on a
    // larger level than the track scene's if asked (its lanes laid again).
    internal static void PickRace(GameEnums.eGameModes mode = GameEnums.eGameModes.SINGLE_PLAYER, float side = Scenes.SIDE)
    {
        var status = ApplicationServices.Instance.GameStatusService;
        // The mode first: choosing it clears the trains and track picked.
        status.GameMode = mode;
        status.TrainData1 = status.TrainCollection.FindById(GameEnums.eTrainIDs.LORVOLIA);
        status.TrainData2 = status.TrainCollection.FindById(GameEnums.eTrainIDs.NIA);
        status.TrackData = status.TrackCollection.FindByType(GameEnums.eTrackTypes.FUNNEL_TUNNEL);
        status.CurrentMissionReward = 2;
        status.RivalLevel = 5;
        if (side == Scenes.SIDE) return;
        SceneManager.sceneLoaded += (scene, loadMode) =>
        {
            if (scene.name != "FunnelTunnel") return;
            var utilities = scene.GetRootGameObjects()[0].GetComponentInChildren<RaceUtilities>();
            foreach (string field in new[] { "m_RaceLanes", "m_ReversedRaceLanes" })
            {
                var lanes = RaceLayout.Get<System.Collections.Generic.List<RaceLane>>(utilities, field);
                foreach (RaceLane lane in lanes) UnityEngine.Object.DestroyImmediate(lane.gameObject);
                lanes.Clear();
            }
            Scenes.Level(utilities, side);
        };
    }

    // As the track selection does: the loading screen, and once it has shown, the race scene.
    internal static void ShowLoadingScreenThenRace()
    {
        Action onShown = null;
        onShown = () =>
        {
            ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown -= onShown;
            Flow.TriggerAction("GO_TO_GAMESCENE", null, null, LoadSceneMode.Single);
        };
        ApplicationServices.Instance.LoadingScreenService.m_OnLoadingScreenShown += onShown;
        ApplicationServices.Instance.LoadingScreenService.Show();
    }

    [Fact]
    public void PickingARaceShowsTheVersusScreenThenLoadsTheTrackAndBothTrains()
    {
        Boot();
        PickRace();
        ShowLoadingScreenThenRace();

        // The trains come in from both sides and crash together; then the rival's stars, the reward's cogs and the VS logo.
        var screen = UnityEngine.Object.FindObjectOfType<GGTLoadingScreen>();
        var trains = screen.GetComponentsInChildren<TrainVisual>();
        Assert.Equal(2, trains.Length);
        Assert.Equal(-1000f, trains[0].transform.localPosition.x, 1);
        Assert.Equal(1000f, trains[1].transform.localPosition.x, 1);
        Assert.False(screen.transform.Find("m_RightStars").gameObject.activeSelf);
        EngineHost.Wait(1.5f);
        Assert.Equal(-200f, trains[0].transform.localPosition.x, 1);
        Assert.Equal(200f, trains[1].transform.localPosition.x, 1);
        // Rival level 5: the pattern 0011111.
        var shownStars = screen.transform.Find("m_RightStars");
        Assert.True(shownStars.gameObject.activeSelf);
        for (int i = 0; i < 7; i++)
        {
            Assert.Equal(i < 5, shownStars.Find("Star" + i).gameObject.activeSelf);
        }
        Assert.True(screen.transform.Find("m_CogPiece1").gameObject.activeSelf);
        Assert.True(screen.transform.Find("m_CogPiece2").gameObject.activeSelf);
        Assert.False(screen.transform.Find("m_CogPiece3").gameObject.activeSelf);
        Assert.True(screen.transform.Find("m_VSLogo").gameObject.activeSelf);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        // Two seconds after the logo, the race scene: the track, both trains with their visuals, and the loading screen gone.
        EngineHost.Wait(3f);
        Assert.Equal("GAME_SCENE", Flow.CurrentView.Key);
        Assert.True(SceneManager.GetSceneByName("FunnelTunnel").isLoaded);
        var loading = UnityEngine.Object.FindObjectOfType<GameSceneLoadingManager>();
        Assert.Equal(GameEnums.eTrainIDs.LORVOLIA, loading.TrainControllerOne.TrainVisual.TrainID);
        Assert.Equal(GameEnums.eTrainIDs.NIA, loading.TrainControllerTwo.TrainVisual.TrainID);
        Assert.True(UnityEngine.Object.FindObjectOfType<GGTLoadingScreen>() == null);
    }
}
