using System;
using System.Collections.Generic;
using System.Reflection;
using TelraTia.GoGoLorvolia.Benchmarks;
using UnityEngine;
using Xunit;

// The train's effects and the map's birds, laid out in code as their prefabs and scenes hold them.
public class VfxTests : EngineTest
{
    // The benchmark's scores as a first run saves them: a fast device is HIGH tier, a slow one LOW.
    static ApplicationServices StartServices(bool highTier, GameEnums.eGameModes mode = GameEnums.eGameModes.SINGLE_PLAYER)
    {
        BenchmarkStatistics.RenderScore = highTier ? 20 : 1;
        BenchmarkStatistics.LoadScore = 100;
        return RaceCameraTests.StartServices(mode);
    }

    // A train as the race makes it: the train controller with its movement state machine, and its visual from
    // its prefab, whose VFX controller lists the chimney smoke (particles, cut below MID tier).
    static TrainController MakeTrain(GameEnums.eBoostTypes boost, out ParticleSystem smoke)
    {
        var visual = UnityEngine.Object.Instantiate(Resources.Load<TrainVisual>("Prefabs/Trains/TrainVisual"));
        var smokeObject = new GameObject("ChimneySmoke");
        smokeObject.transform.SetParent(visual.transform, false);
        smokeObject.SetActive(false);
        smoke = smokeObject.AddComponent<ParticleSystem>();
        RaceLayout.Set(smoke, "m_PlayOnAwake", false);
        var smokeVfx = smokeObject.AddComponent<ParticleSystemVFX>();
        RaceLayout.Set(smokeVfx, "m_ParticleSystems", new List<ParticleSystem> { smoke });
        RaceLayout.Set(smokeVfx, "m_TrainVFX", TrainVFXController.eTrainVFX.CHIMNEY_SMOKE);
        RaceLayout.Set(smokeVfx, "m_CutVFXBelowTier", TierService.eDeviceTier.MID);
        smokeObject.SetActive(true);
        RaceLayout.Set(visual.TrainVFXController, "m_TrainVFXList", new List<TrainVFX> { smokeVfx });
        visual.TrainVFXController.OverrideBoostType = boost;

        var train = UnityEngine.Object.Instantiate(Resources.Load<TrainController>("Prefabs/Trains/Train"));
        var context = UnityEngine.Object.Instantiate(Resources.Load<TrainMovementContext>("Prefabs/Trains/TrainMovementStateMachine"), train.transform);
        RaceLayout.Set(train, "m_TrainMovementContext", context);
        context.TrainController = train;
        train.m_EngineRacingStats = new EngineRacingStats(GameEnums.eTrainIDs.GORDON, true);
        train.TrainVisual = visual;
        visual.TrainVFXController.OnTrainPositionInitialized();
        return train;
    }

    [Fact]
    public void ThunderDriveRunsForTheBoostAndStopsCleanlyAndTheChimneySmokeKeepsOn()
    {
        StartServices(true);
        UnityEngine.Object.Instantiate(Resources.Load<GameSceneServices>("GameSceneServices"));
        var train = MakeTrain(GameEnums.eBoostTypes.THUNDER_DRIVE, out var smoke);
        var vfx = train.TrainVisual.TrainVFXController;
        var thunder = Assert.IsType<ThunderDriveVFX>(vfx.CurrentBoostVFX);
        var bolt = RaceLayout.Get<ParticleSystem>(thunder, "m_BoltParticleSystem");

        // The smoke starts with the race and keeps on.
        EngineHost.Wait(2f);
        Assert.True(smoke.isPlaying);

        // The boost: the bolts play, the train blinks in its copy of the material, and the boost is active.
        var ownMaterial = train.TrainVisual.TrainRenderersSharedMaterial;
        var body = new GameObject("Body").AddComponent<MeshRenderer>();
        RaceLayout.Get<List<Renderer>>(train.TrainVisual, "m_TrainRenderers").Add(body);
        vfx.PlayBoostAnimation(4f);
        Assert.True(thunder.IsActive);
        Assert.True(bolt.isPlaying);
        Assert.NotSame(ownMaterial, body.sharedMaterial);

        // Paused with the game, its particles hold; resumed, they go on.
        vfx.OnPause();
        Assert.True(bolt.isPaused);
        vfx.OnResume();
        Assert.True(bolt.isPlaying);

        // The boost ends: the effect stops and the train wears its own material again; the end of the race keeps only the smoke.
        vfx.CancelBoostAnimation();
        Assert.False(thunder.IsActive);
        Assert.False(bolt.isPlaying);
        Assert.Same(ownMaterial, body.sharedMaterial);
        vfx.SetToEndRaceState();
        Assert.True(smoke.isPlaying);

        // Cleaned up with the race.
        vfx.CleanUp();
        Assert.Null(vfx.CurrentBoostVFX);
        Assert.False(smoke.isPlaying);
    }

    [Fact]
    public void OnALowTierDeviceTheChimneySmokeIsCut()
    {
        StartServices(false);
        MakeTrain(GameEnums.eBoostTypes.THUNDER_DRIVE, out var smoke);
        EngineHost.Frame();
        Assert.False(smoke.isPlaying);
    }

    // A child of a prefab, holding the component the prefab's list names.
    static T PrefabPart<T>(Component prefab, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(prefab.transform, false);
        return go.AddComponent<T>();
    }

    static ParticleSystem Particles(Component prefab, string name)
    {
        var particles = PrefabPart<ParticleSystem>(prefab, name);
        RaceLayout.Set(particles, "m_PlayOnAwake", false);
        return particles;
    }

    [Fact]
    public void EachBoostIsLoadedForItsTrainPlaysAndStopsCleanly()
    {
        StartServices(true);
        UnityEngine.Object.Instantiate(Resources.Load<GameSceneServices>("GameSceneServices"));

        // The boosts' prefabs as the game scene holds them.
        Scenes.BoostPrefabs();

        // Shooting star (its prefab is the second version, ShootingStarVFX_V2): a trail, tinted half-seen here, and
        // two particle systems; the train wears a rainbow copy of its material while it lasts.
        var starPrefab = Resources.Load<TrainBoostVFX>("Prefabs/Trains/Boosts/ShootingStarVFX_V2");
        RaceLayout.Get<List<TrailRenderer>>(starPrefab, "m_ShootingStarTrailRenderers")[0].sharedMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.8f));

        var train = MakeTrain(GameEnums.eBoostTypes.SHOOTING_STAR, out _);
        var vfx = train.TrainVisual.TrainVFXController;
        var star = Assert.IsType<ShootingStarVFX>(vfx.CurrentBoostVFX);
        var body = new GameObject("Body").AddComponent<MeshRenderer>();
        RaceLayout.Get<List<Renderer>>(train.TrainVisual, "m_TrainRenderers").Add(body);
        var ownMaterial = train.TrainVisual.TrainRenderersSharedMaterial;
        var starTrail = RaceLayout.Get<List<TrailRenderer>>(star, "m_ShootingStarTrailRenderers")[0];
        var stars = RaceLayout.Get<ParticleSystem>(star, "m_StarsParticleSystem");
        Assert.False(starTrail.gameObject.activeSelf);

        vfx.PlayBoostAnimation(3f);
        Assert.True(star.IsActive);
        Assert.True(stars.isPlaying);
        Assert.True(starTrail.gameObject.activeSelf);
        Assert.NotSame(ownMaterial, body.sharedMaterial);
        EngineHost.Wait(0.6f);
        Assert.Equal(0.8f, starTrail.sharedMaterial.GetColor("_TintColor").a, 3);

        // The boost ends: the particles stop, the train is itself again and the trail fades out, then hides. The race
        // over, the train's visual goes and its boost is cleaned up with it.
        vfx.CancelBoostAnimation();
        Assert.False(star.IsActive);
        Assert.False(stars.isPlaying);
        Assert.Same(ownMaterial, body.sharedMaterial);
        EngineHost.Wait(0.6f);
        Assert.Equal(0f, starTrail.sharedMaterial.GetColor("_TintColor").a, 3);
        Assert.False(starTrail.gameObject.activeSelf);
        UnityEngine.Object.Destroy(train.TrainVisual.gameObject);
        EngineHost.Frame();
        Assert.Null(vfx.CurrentBoostVFX);

        // Whirly wind: clouds and wind streaks; the train squashes, stretches and spins, then lands back to its shape.
        train = MakeTrain(GameEnums.eBoostTypes.WHIRLY_WIND, out _);
        vfx = train.TrainVisual.TrainVFXController;
        var wind = Assert.IsType<WhirlyWindVFX>(vfx.CurrentBoostVFX);
        var clouds = RaceLayout.Get<List<ParticleSystem>>(wind, "m_CloudParticleSystems")[0];
        var windStreak = RaceLayout.Get<List<TrailRenderer>>(wind, "m_WindStreakTrailRenderers")[0];
        var bodyAnchor = train.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
        var groundAnchor = train.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];

        vfx.PlayBoostAnimation(1.5f);
        Assert.True(wind.IsActive);
        Assert.True(clouds.isPlaying);
        Assert.True(windStreak.gameObject.activeSelf);
        Assert.Same(groundAnchor, bodyAnchor.parent);
        EngineHost.Wait(0.1f);
        Assert.True(groundAnchor.localScale.x > 1.1f && groundAnchor.localScale.y < 0.9f, "squashed to " + groundAnchor.localScale);
        EngineHost.Wait(0.6f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, bodyAnchor.localEulerAngles.z)) > 1f || groundAnchor.localScale != Vector3.one, "the train never moved");
        Assert.True(windStreak.sharedMaterial.GetColor("_TintColor").a > 0.5f);

        vfx.CancelBoostAnimation();
        Assert.False(wind.IsActive);
        Assert.False(clouds.isPlaying);
        EngineHost.Wait(1f);
        Assert.Equal(Vector3.one, groundAnchor.localScale);
        Assert.Equal(0f, windStreak.sharedMaterial.GetColor("_TintColor").a, 3);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, bodyAnchor.localEulerAngles.z), 1);
        UnityEngine.Object.Destroy(train.TrainVisual.gameObject);
        EngineHost.Frame();
        Assert.Null(vfx.CurrentBoostVFX);

        // Fire: flames at both wheels, moved onto the train's wheel anchors.
        train = MakeTrain(GameEnums.eBoostTypes.FLASH_FIRE, out _);
        vfx = train.TrainVisual.TrainVFXController;
        var fire = Assert.IsType<FireBoostVFX>(vfx.CurrentBoostVFX);
        var flames = RaceLayout.Get<List<ParticleSystem>>(fire, "m_FireParticles");
        var leftWheels = RaceLayout.Get<Transform>(fire, "m_LeftWheelGroup");
        Assert.Same(train.TrainVisual.BoostAnchorsDictionary[GameEnums.eBoostTypes.FLASH_FIRE][TrainBoostVFX.eBoostAnchor.FIRE_BOOST_LEFT_WHEEL], leftWheels.parent);

        vfx.PlayBoostAnimation(2f);
        Assert.True(fire.IsActive);
        Assert.All(flames, f => Assert.True(f.isPlaying));
        vfx.OnPause();
        Assert.All(flames, f => Assert.True(f.isPaused));
        vfx.OnResume();
        vfx.CancelBoostAnimation();
        Assert.False(fire.IsActive);
        Assert.All(flames, f => Assert.False(f.isPlaying));
        vfx.CleanUp();
        Assert.Same(RaceLayout.Get<Transform>(fire, "m_VFXContainer"), leftWheels.parent);
        Assert.DoesNotContain(Debug.Errors, e => e.Contains("Exception"));
    }

    class TrackEffects
    {
        public TrackVFXHandler Handler;
        public ParticleSystem Waterfall;
        public Transform Bunting, Bird;
        public OptionalEventTrackAttachedComponent Event;
    }

    // A track scene's optional effects, all cut on a LOW tier: a waterfall's spray, a bird flying its loop, bunting
    // shown in single player only, and a track event whose component is loaded only when the tier allows.
    static TrackEffects MakeTrackEffects()
    {
        var effects = new TrackEffects();
        var track = new GameObject("TrackVFX");
        track.SetActive(false);
        effects.Handler = track.AddComponent<TrackVFXHandler>();

        var spray = PrefabPart<OptionalParticleVFX>(track.transform, "Spray");
        effects.Waterfall = Particles(spray, "Waterfall");
        RaceLayout.Set(spray, "m_OptionalParticleSystems", new List<ParticleSystem> { effects.Waterfall });
        RaceLayout.Set(spray, "m_CutVFXBelowTier", TierService.eDeviceTier.LOW);

        var aerial = PrefabPart<OptionalAerialVFX>(track.transform, "Birds");
        var follower = PrefabPart<AerialPathFollower>(aerial, "Bird");
        effects.Bird = new GameObject("Flyer").transform;
        effects.Bird.SetParent(follower.transform, false);
        RaceLayout.Set(follower, "m_Flyer", effects.Bird);
        var points = new List<Transform>();
        foreach (var point in new[] { new Vector3(0f, 20f, 0f), new Vector3(40f, 20f, 0f), new Vector3(40f, 20f, 40f), new Vector3(0f, 20f, 40f) })
        {
            var waypoint = new GameObject("Waypoint").transform;
            waypoint.position = point;
            points.Add(waypoint);
        }
        RaceLayout.Set(follower, "m_Paths", points);
        RaceLayout.Set(aerial, "m_AerialObjects", new List<AerialPathFollower> { follower });
        RaceLayout.Set(aerial, "m_CutVFXBelowTier", TierService.eDeviceTier.LOW);

        var decoration = PrefabPart<OpitonalMeshVFX>(track.transform, "Decoration");
        effects.Bunting = new GameObject("Bunting").transform;
        effects.Bunting.SetParent(decoration.transform, false);
        RaceLayout.Set(decoration, "m_OptionalMeshes", new List<Transform> { effects.Bunting });
        RaceLayout.Set(decoration, "m_CutVFXBelowTier", TierService.eDeviceTier.LOW);
        RaceLayout.Set(decoration, "m_SinglePlayerOnly", true);

        RaceLayout.Set(effects.Handler, "m_OptionalVFX", new List<OptionalVFX> { spray, aerial, decoration });
        effects.Event = new GameObject("TrackEvent").AddComponent<OptionalEventTrackAttachedComponent>();
        RaceLayout.Set(effects.Event, "m_TrackAttachedComponentPath", "Prefabs/TrackEvents/VignetteTrackAttachedEventComponent");
        RaceLayout.Set(effects.Event, "m_TrackAttachedComponentSpawnAnchor", null);
        RaceLayout.Set(effects.Event, "m_CutVFXBelowTier", TierService.eDeviceTier.LOW);
        track.SetActive(true);
        return effects;
    }

    [Fact]
    public void OnAHighTierTheOptionalTrackEffectsShowAndSinglePlayerOnesHideInTwoPlayer()
    {
        var services = StartServices(true);
        var effects = MakeTrackEffects();
        effects.Handler.Initialize();
        effects.Event.Load();

        Assert.True(effects.Waterfall.isPlaying);
        Assert.True(effects.Bunting.gameObject.activeSelf);
        Assert.NotNull(effects.Event.GetComponentInChildren<VignetteTrackAttachedEventComponent>());

        // The bird flies its loop: a quarter of the way round after a quarter of its ten seconds.
        EngineHost.Wait(2.5f);
        Assert.True(effects.Bird.gameObject.activeInHierarchy);
        Assert.True(Vector3.Distance(effects.Bird.position, new Vector3(0f, 20f, 0f)) > 10f, "the bird is at " + effects.Bird.position);
        Vector3 seen = effects.Bird.position;
        EngineHost.Wait(2.5f);
        Assert.True(Vector3.Distance(seen, effects.Bird.position) > 10f, "the bird stays at " + effects.Bird.position);

        // The next race is for two players: the bunting is single-player only.
        services.GameStatusService.GameMode = GameEnums.eGameModes.TWO_PLAYERS;
        effects.Handler.Initialize();
        Assert.False(effects.Bunting.gameObject.activeSelf);
        Assert.True(effects.Waterfall.isPlaying);
    }

    [Fact]
    public void OnALowTierTheOptionalTrackEffectsAreHidden()
    {
        StartServices(false);
        var effects = MakeTrackEffects();
        effects.Handler.Initialize();
        effects.Event.Load();

        Assert.False(effects.Waterfall.isPlaying);
        Assert.False(effects.Bunting.gameObject.activeSelf);
        Assert.False(effects.Bird.gameObject.activeInHierarchy);
        Assert.Null(effects.Event.GetComponentInChildren<VignetteTrackAttachedEventComponent>());
    }
}
