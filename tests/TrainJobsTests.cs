using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// Trains on a small level laid out in code (two square lanes of straight rails under a RaceUtilities), with
// the race scene's services and the trains spawned and assigned as the loading manager and the race controller do.
public class TrainJobsTests : EngineTest
{
    // A finger on a UI button: down, fired, up.
    static void Tap(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonFire();
        button.OnButtonUp();
    }

    [Fact]
    public void CountdownTapsFillTheTachometerThenTheTrainRunsTheLaneTappingAndBoosting()
    {
        StartApplicationServices();
        List<TrackPath> left, right;
        RaceUtilities track = Track(400f, out left, out right);
        TrainController train = Train(GameEnums.eTrainIDs.LORVOLIA);

        // As the race's init state: on the lane's start marker (a tenth of the first 400-unit path).
        PlaceOnStart(track, train);
        Assert.Equal(new Vector3(0f, 0f, 40f), train.Vehicle.transform.position);
        Assert.Equal(1600f, train.RaceLane.LapDistance, 1);

        // The countdown: taps fill the tachometer (the train stays on the line).
        train.SetState(eTrainStateID.RACE_START);
        PlayerControls controls = train.PlayerRaceUI.PlayerControls;
        UIButton tapButton = Get<UIButton>(controls, "m_TapButton");
        UIButton boostButton = Get<UIButton>(controls, "m_BoostButton");
        Tachometer tachometer = train.PlayerRaceUI.Tachometer;
        for (int i = 0; i < 130; i++)
        {
            if (i % 3 == 0) Tap(tapButton);
            EngineHost.Frame();
        }
        Assert.True(tachometer.CurrentZoneIndex > 0, "the needle climbs into the zones");
        Assert.Equal(new Vector3(0f, 0f, 40f), train.Vehicle.transform.position);

        // Go: the initial boost hands over to tapping; taps raise the speed (v·50 units a second along the rails).
        train.SetState(eTrainStateID.INITIAL_BOOST);
        for (int i = 0; i < 16; i++) { Tap(tapButton); EngineHost.Wait(0.25f); }
        Assert.Equal(40f + train.TotalDistance, train.Vehicle.transform.position.z, 1);
        Assert.Same(train.TrainMovementContext.GetState(eTrainStateID.TAP), train.TrainMovementContext.CurrentState);
        float tapping = train.CurrentVelocity;
        Assert.True(tapping > 1.5f, "tapping, got " + tapping);
        EngineHost.Wait(2f);
        Assert.True(train.CurrentVelocity < tapping * 0.8f, "drag, got " + train.CurrentVelocity);
        for (int i = 0; i < 8; i++) { Tap(tapButton); EngineHost.Wait(0.25f); }

        // At the corner the train passes from the first path onto the next, along it.
        Assert.Same(left[1], train.Vehicle.CurrentTrackPath);
        Assert.Equal(400f, train.Vehicle.transform.position.z, 1);
        Assert.Equal(train.TotalDistance - 360f, train.Vehicle.transform.position.x, 1);

        // Its share of the race: distance over lap length × laps.
        Assert.Equal(train.TotalDistance / (1600f * ApplicationServices.Instance.GameStatusService.LapCount), track.GetTrainRatioOnRace(train.TotalDistance, train.RaceLane), 4);

        // Once the cooldown is over the boost button boosts while the meter drains; after it the cooldown starts again.
        while (!controls.IsBoostReady) { Tap(tapButton); EngineHost.Wait(0.25f); }
        float beforeBoost = train.CurrentVelocity;
        Tap(boostButton);
        EngineHost.Wait(1.5f);
        Assert.Same(train.TrainMovementContext.GetState(eTrainStateID.BOOST), train.TrainMovementContext.CurrentState);
        Assert.True(train.CurrentVelocity > beforeBoost * 1.5f, "boost " + train.CurrentVelocity + " from " + beforeBoost);
        EngineHost.Wait(10f);
        Assert.Same(train.TrainMovementContext.GetState(eTrainStateID.TAP), train.TrainMovementContext.CurrentState);
        Assert.False(controls.IsBoostReady);
    }
}
