using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;
using static TrainRaceJobsTests;

// The track's event components acting on the train of a race that crosses them, and the track's meshes, laid out
// in code as a track scene holds them.
public class TrackEventsAndMeshTests : EngineTest
{
    static T Part<T>(TrackAttachedEvent trackEvent) where T : TrackAttachedEventComponent
    {
        return trackEvent.GetTrackAttachedEventComponent<T>();
    }

    static ParticleSystem Particles(Component owner, string name)
    {
        ParticleSystem particles = Child<ParticleSystem>(owner, name);
        Set(particles, "m_PlayOnAwake", false);
        return particles;
    }

    static void DriveUntil(Race race, System.Func<bool> done)
    {
        UIButton tapButton = Get<UIButton>(race.Player.PlayerRaceUI.PlayerControls, "m_TapButton");
        for (int i = 0; i < 2000 && !done(); i++) { Tap(tapButton); EngineHost.Frame(); }
        Assert.True(done());
    }

    [Fact]
    public void TheLapMarkerCountsTheLapAndTheWinnerAndLoserMarkersTeleportTheTrain()
    {
        StartApplicationServices();
        ApplicationServices.Instance.GameStatusService.LapCount = 3;
        TrackAttachedEvent winnerPlace = null, loserPlace = null;
        Race race = StartRace(left =>
        {
            Event(left[0], 0.2f, "Lap", typeof(LapTrackAttachedEventComponent));
            winnerPlace = Event(left[2], 0.5f, "WinnerPlace", typeof(WinnerTeleportTrackAttachedEventComponent));
            loserPlace = Event(left[3], 0.25f, "LoserPlace", typeof(LoserTeleportTrackAttachedEventComponent));
        });
        EngineHost.Wait(4f);
        Go(race);

        // The player's train crosses the lap marker: one lap of three done (the start marker counts none).
        // (The lap counts start at none, as RaceController.InitRace sets them.)
        var laps = Get<Dictionary<VehicleBase, int>>(race.Services.RaceController, "m_LapCompleted");
        laps[race.Player.Vehicle] = 0;
        laps[race.Computer.Vehicle] = 0;
        // (The distance counts from the start marker, at a tenth of the first path.)
        DriveUntil(race, () => race.Player.TotalDistance > (0.2f - 0.1f) * 400f + 1f);
        Assert.Equal(1, laps[race.Player.Vehicle]);
        Assert.Equal(0, laps[race.Computer.Vehicle]);

        // At the race's end the winner and the loser are put at their lane's markers, as RaceEndState does.
        RaceUtilities.Instance.GetTrackAttachedEventComponent<WinnerTeleportTrackAttachedEventComponent>(0).Teleport(race.Player);
        Assert.Same(winnerPlace.TrackPath, race.Player.Vehicle.CurrentTrackPath);
        Assert.True(Vector3.Distance(winnerPlace.transform.position, race.Player.Vehicle.transform.position) < 0.1f, "the winner is at " + race.Player.Vehicle.transform.position);
        RaceUtilities.Instance.GetTrackAttachedEventComponent<LoserTeleportTrackAttachedEventComponent>(0).Teleport(race.Player);
        Assert.Same(loserPlace.TrackPath, race.Player.Vehicle.CurrentTrackPath);
        Assert.True(Vector3.Distance(loserPlace.transform.position, race.Player.Vehicle.transform.position) < 0.1f, "the loser is at " + race.Player.Vehicle.transform.position);
    }
}
