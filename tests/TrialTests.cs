using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// Trials of locked trains (offered by the AB test configuration in two-player select): a trial train that starts a
// race uses its trial, on the small level laid out in code.
public class TrialTests : EngineTest
{
    [Fact]
    public void ATrialTrainThatStartsARaceUsesItsTrialAndTheNextTrainIsOffered()
    {
        StartApplicationServices();
        // Two trials offered: Gordon first, then Yong Bao; both locked.
        ABTestConfiguration.TWO_PLAYERS_TRIAL_COUNT = 2;
        Assert.True(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));
        Assert.Equal(GameEnums.eTrainIDs.GORDON, ABTestConfiguration.GetNextAvailableTrainForTrial());

        // As two-player select leaves it when Gordon is picked for his trial.
        GameStatusService status = ApplicationServices.Instance.GameStatusService;
        status.TrialTrainInUse = GameEnums.eTrainIDs.GORDON;

        List<TrackPath> left, right;
        RaceUtilities track = Track(400f, out left, out right);
        TrainController train = Train(GameEnums.eTrainIDs.GORDON);
        PlaceOnStart(track, train);

        // The countdown: the trial is not used yet.
        train.SetState(eTrainStateID.RACE_START);
        UIButton tapButton = Get<UIButton>(train.PlayerRaceUI.PlayerControls, "m_TapButton");
        for (int i = 0; i < 90; i++)
        {
            if (i % 3 == 0) TrainRaceJobsTests.Tap(tapButton);
            EngineHost.Frame();
        }
        Assert.Equal(GameEnums.eTrainIDs.GORDON, status.TrialTrainInUse);
        Assert.True(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));

        // Go: the start uses Gordon's trial (saved), and Yong Bao is offered next.
        train.SetState(eTrainStateID.INITIAL_BOOST);
        EngineHost.Frame();
        Assert.Equal(GameEnums.eTrainIDs.NONE, status.TrialTrainInUse);
        Assert.False(ABTestConfiguration.IsTrainAvailableForTrial(GameEnums.eTrainIDs.GORDON));
        Assert.Equal(GameEnums.eTrainIDs.YONG_BAO, ABTestConfiguration.GetNextAvailableTrainForTrial());
        Assert.False(CharactersService.IsCharacterUnlocked(GameEnums.eTrainIDs.GORDON));
    }
}
