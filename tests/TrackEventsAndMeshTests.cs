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

    [Fact]
    public void TheEventsTheTrainCrossesActOnItAndTheirPropsUntilItPassesTheirEnd()
    {
        StartApplicationServices();
        TrackAttachedEvent trackEvent = null;
        ParticleSystem speedLinesPrefab = null, sparks = null, dust = null, glassDust = null;
        GameObject mound = null, glass = null, brokenGlass = null;
        Transform arm = null;
        var pieces = new List<Transform>();
        Race race = StartRace(left =>
        {
            // One event from a fifth of the first path to its third, holding a component of each kind (the train's effect: its speed lines).
            TrackAttachedEvent end = Event(left[0], 0.3f, "End");
            trackEvent = Event(left[0], 0.2f, "Props", typeof(TimeScaleTrackAttachedEventComponent), typeof(TrainVFXTrackAttachedEventComponent),
                typeof(ParticleTrackAttachedEventComponent), typeof(BreakableObstacleTrackAttachedComponent),
                typeof(CrankyTrackAttachedEventComponent), typeof(GlassExplosionTrackAttachedEventComponent));
            Set(trackEvent, "m_EndTrackAttachedEvent", end);
            Set(Part<TrainVFXTrackAttachedEventComponent>(trackEvent), "m_TrainVFX", TrainVFXController.eTrainVFX.SPEED_LINES);

            // The player's train visual, as its prefab holds it, has speed lines among its effects.
            TrainVisual visual = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[GameEnums.eTrainIDs.LORVOLIA]);
            var speedLines = Child<ParticleSystemVFX>(visual, "SpeedLines");
            speedLinesPrefab = Particles(speedLines, "Lines");
            Set(speedLines, "m_ParticleSystems", new List<ParticleSystem> { speedLinesPrefab });
            Set(speedLines, "m_TrainVFX", TrainVFXController.eTrainVFX.SPEED_LINES);
            Set(speedLines, "m_CutVFXBelowTier", TierService.eDeviceTier.LOW);
            Set(visual.TrainVFXController, "m_TrainVFXList", new List<TrainVFX> { speedLines });

            // The jump (the ramp from 0.4 to 0.9): airborne from half the path to four fifths of it.
            Set(Event(left[0], 0.5f, "Airborne", typeof(TrainAirBorneAttachedEventComponent)), "m_EndTrackAttachedEvent", Event(left[0], 0.8f, "Landed"));

            var particles = Part<ParticleTrackAttachedEventComponent>(trackEvent);
            sparks = Particles(particles, "Sparks");
            Set(particles, "m_ParticleSystems", new List<ParticleSystem> { sparks });

            var obstacle = Part<BreakableObstacleTrackAttachedComponent>(trackEvent);
            mound = Child<Transform>(obstacle, "Mound").gameObject;
            dust = Particles(obstacle, "Dust");
            Set(obstacle, "m_Mound", mound);
            Set(obstacle, "m_ParticleSystems", new List<ParticleSystem> { dust });

            var crane = Part<CrankyTrackAttachedEventComponent>(trackEvent);
            arm = Child<Transform>(crane, "Arm");
            Set(crane, "m_ArmRotationAnchor", arm);
            Set(crane, "m_ArmInactiveAnchor", Child<Transform>(crane, "Down"));
            Transform up = Child<Transform>(crane, "Up");
            up.localEulerAngles = new Vector3(0f, 0f, 60f);
            Set(crane, "m_ArmActiveAnchor", up);

            // A pane of four pieces, hit on its left.
            var explosion = Part<GlassExplosionTrackAttachedEventComponent>(trackEvent);
            glass = Child<Transform>(explosion, "Glass").gameObject;
            brokenGlass = Child<Transform>(explosion, "Broken").gameObject;
            glassDust = Particles(explosion, "GlassDust");
            var anchors = new List<Transform>();
            foreach (Vector3 place in new[] { new Vector3(-2f, -2f, 0f), new Vector3(2f, -2f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f) })
            {
                Transform piece = Child<Transform>(brokenGlass.GetComponent<Transform>(), "Piece");
                piece.localPosition = place;
                pieces.Add(piece);
                anchors.Add(Child<Transform>(piece, "Rotation"));
            }
            Set(explosion, "m_GlassPieceContainers", pieces);
            Set(explosion, "m_GlassPieceRotationAnchors", anchors);
            Set(explosion, "m_CompleteGlassObject", glass);
            Set(explosion, "m_CompleteBrokenGlassObject", brokenGlass);
            Set(explosion, "m_SmallGlassParticles", glassDust);
            Set(explosion, "m_LeftImpactAnchor", Child<Transform>(explosion, "LeftImpact"));
            Set(explosion, "m_RightImpactAnchor", Child<Transform>(explosion, "RightImpact"));
        });
        EngineHost.Wait(4f);
        Go(race);
        Assert.True(mound.activeSelf);
        Assert.False(brokenGlass.activeSelf);
        Assert.All(pieces, p => Assert.False(p.gameObject.activeInHierarchy));
        ParticleSystem speedLines = Get<List<ParticleSystem>>(race.Player.TrainVisual.GetComponentInChildren<ParticleSystemVFX>(), "m_ParticleSystems")[0];
        Assert.NotSame(speedLinesPrefab, speedLines);
        Assert.False(speedLines.isPlaying);
        GameObject sound = race.Player.TrainMovementContext.TrainMovementSFXController.gameObject;

        // The train reaches the event.
        DriveUntil(race, () => !mound.activeSelf);
        float velocity = race.Player.CurrentVelocity;
        // Time slows down, the more the faster the train goes (0.3 at 3 m/s down to 0.1 at 7.5).
        float slowed = 0.3f + Mathf.Clamp01((velocity - 3f) / 4.5f) * (0.1f - 0.3f);
        Assert.InRange(Time.timeScale, slowed - 0.01f, slowed + 0.01f);
        Assert.True(speedLines.isPlaying);
        Assert.True(sparks.isPlaying);
        Assert.True(dust.isPlaying);
        Assert.False(glass.activeSelf);
        Assert.True(brokenGlass.activeSelf);
        Assert.True(glassDust.isPlaying);
        var start = new List<Vector3>();
        foreach (Transform piece in pieces) start.Add(piece.localPosition);

        // The pieces fly away from the impact (those left of it to -x too) and forward; the arm rises.
        EngineHost.Wait(0.5f);
        for (int i = 0; i < pieces.Count; i++)
        {
            Vector3 moved = pieces[i].localPosition - start[i];
            Assert.True(moved.z > 1f, "piece " + i + " moved " + moved);
            Assert.True(Mathf.Sign(moved.x) == Mathf.Sign(start[i].x) && Mathf.Abs(moved.x) > 0.5f, "piece " + i + " moved " + moved);
        }
        Assert.InRange(arm.localEulerAngles.z, 1f, 60f);

        // Past the end: time runs again, the speed lines and the particles stop, the mound is back; the pieces are gone.
        DriveUntil(race, () => mound.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(speedLines.isPlaying);
        Assert.False(sparks.isPlaying);
        Assert.False(dust.isPlaying);
        Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_TrainNormalSpeed", sound));
        DriveUntil(race, () => !pieces.Exists(p => p.gameObject.activeInHierarchy));

        // In the air (on the jump) the train's rolling sound is off; landed, its rolling sound and the wind are back.
        DriveUntil(race, () => race.Player.TotalDistance > (0.5f - 0.1f) * 400f + 1f);
        Assert.False(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_TrainNormalSpeed", sound));
        DriveUntil(race, () => race.Player.TotalDistance > (0.8f - 0.1f) * 400f + 1f);
        Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_TrainNormalSpeed", sound));
        Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_NormalWind_LOOP", sound));

        // By then the crane's arm is down again.
        Assert.Equal(0f, arm.localEulerAngles.z, 1);

        // A restart puts the pane back whole.
        race.Track.Reset();
        Assert.True(glass.activeSelf);
        Assert.False(brokenGlass.activeSelf);
        Assert.Equal(start[0], pieces[0].localPosition);
    }
}
