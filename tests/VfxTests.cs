using System;
using System.Collections.Generic;
using System.Reflection;
using TelraTia.GoGoLorvolia.Benchmarks;
using UnityEngine;
using Xunit;

// The train's effects and the map's birds, laid out in code as their prefabs and scenes hold them.
public class VfxTests : EngineTest
{
    static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null) { info.SetValue(target, value); return; }
        }
        throw new ArgumentException(field);
    }

    static T Get<T>(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null) return (T)info.GetValue(target);
        }
        throw new ArgumentException(field);
    }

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
        Set(smoke, "m_PlayOnAwake", false);
        var smokeVfx = smokeObject.AddComponent<ParticleSystemVFX>();
        Set(smokeVfx, "m_ParticleSystems", new List<ParticleSystem> { smoke });
        Set(smokeVfx, "m_TrainVFX", TrainVFXController.eTrainVFX.CHIMNEY_SMOKE);
        Set(smokeVfx, "m_CutVFXBelowTier", TierService.eDeviceTier.MID);
        smokeObject.SetActive(true);
        Set(visual.TrainVFXController, "m_TrainVFXList", new List<TrainVFX> { smokeVfx });
        visual.TrainVFXController.OverrideBoostType = boost;

        var train = UnityEngine.Object.Instantiate(Resources.Load<TrainController>("Prefabs/Trains/Train"));
        var context = UnityEngine.Object.Instantiate(Resources.Load<TrainMovementContext>("Prefabs/Trains/TrainMovementStateMachine"), train.transform);
        Set(train, "m_TrainMovementContext", context);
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
        var bolt = Get<ParticleSystem>(thunder, "m_BoltParticleSystem");

        // The smoke starts with the race and keeps on.
        EngineHost.Wait(2f);
        Assert.True(smoke.isPlaying);

        // The boost: the bolts play, the train blinks in its copy of the material, and the boost is active.
        var ownMaterial = train.TrainVisual.TrainRenderersSharedMaterial;
        var body = new GameObject("Body").AddComponent<MeshRenderer>();
        Get<List<Renderer>>(train.TrainVisual, "m_TrainRenderers").Add(body);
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
}
