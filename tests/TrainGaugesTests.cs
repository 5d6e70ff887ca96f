using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// The trains' stats, gauges, wagons, wheels and sound on the small level RaceLayout lays out: the player on the left
// lane against the computer on the right, as the race states put them at the countdown.
public class TrainGaugesTests : EngineTest
{
    static void Tap(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonFire();
        button.OnButtonUp();
    }

    sealed class Race
    {
        public RaceUtilities Track;
        public List<TrackPath> Left;
        public TrainController Player, Computer;
        public GameSceneServices Services;
        public UIButton TapButton { get { return Get<UIButton>(Player.PlayerRaceUI.PlayerControls, "m_TapButton"); } }
    }

    // The race at the countdown, as the race's init state puts it (both trains on their start markers and sides, in
    // RACE_START). `beforeInit` lays out what the
    // scene or the loading manager gives the trains before the race controller starts them.
    static Race StartRace(System.Action<Race> moreEvents = null, System.Action<Race> beforeInit = null)
    {
        GameStatusService status = ApplicationServices.Instance.GameStatusService;
        status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;
        status.TrainData1 = status.TrainCollection.FindById(GameEnums.eTrainIDs.LORVOLIA);
        status.TrainData2 = status.TrainCollection.FindById(GameEnums.eTrainIDs.PERCY);
        var race = new Race();
        race.Track = Track(400f, out race.Left, out List<TrackPath> right);
        if (moreEvents != null) moreEvents(race);
        race.Track.UpdateInfos();
        race.Player = Train(GameEnums.eTrainIDs.LORVOLIA);
        race.Computer = Train(GameEnums.eTrainIDs.PERCY);
        foreach (TrainController train in new[] { race.Player, race.Computer })
        {
            Set(Get<TrainEventReceiver>(train, "m_TrainEventReceiver"), "m_TriggerTrackAttachedEvents", true);
        }
        if (beforeInit != null) beforeInit(race);
        race.Services = StartGameSceneServices(race.Player, race.Computer);
        race.Track.Load();
        race.Track.Initialize();
        for (int i = 0; i < 2; i++)
        {
            TrainController train = i == 0 ? race.Player : race.Computer;
            train.RaceLane = race.Track.GetRaceLane(i);
            train.RaceLane.TrackSide = i == 0 ? RaceLane.eTrackSide.LEFT : RaceLane.eTrackSide.RIGHT;
            TrackAttachedEvent start = train.RaceLane.StartEventComponent.TrackAttachedEvent;
            train.SetState(eTrainStateID.INIT);
            train.InitPosition(start.TrackPath, start.transform);
            train.SetState(eTrainStateID.RACE_START);
        }
        return race;
    }

    static bool In(TrainController train, eTrainStateID state)
    {
        return train.TrainMovementContext.CurrentState == train.TrainMovementContext.GetState(state);
    }

    // The character's stats as the card screen saves them (read back when the application starts).
    static void SaveStats(GameEnums.eTrainIDs id, int acceleration, int boost, int startingSpeed)
    {
        string name = GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[id];
        SaveManager.Instance.Save(name + "_CURRENT_ACCELERATION_STAT", acceleration);
        SaveManager.Instance.Save(name + "_CURRENT_BOOST_STAT", boost);
        SaveManager.Instance.Save(name + "_CURRENT_STARTING_SPEED_STAT", startingSpeed);
    }

    [Fact]
    public void AHumanTrainsSpeedsComeFromItsCharactersSavedStats()
    {
        var tops = new List<float>();
        foreach (int acceleration in new[] { 0, 3 })
        {
            // Each on a fresh engine, as a new run of the program with the stats the card screen saved.
            EngineHost.Reset(DataPath + acceleration);
            ResetPlainSingletons();
            EngineHost.Boot();
            SaveStats(GameEnums.eTrainIDs.LORVOLIA, acceleration, 2, 1);
            StartApplicationServices();
            Race race = StartRace();
            EngineRacingStats stats = race.Player.EngineRacingStats;
            Assert.Equal(acceleration, stats.AccelerationStat);
            Assert.Equal(2, stats.BoostStat);
            Assert.Equal(1, stats.InitialBoostStat);
            Assert.Equal(4f + acceleration * 0.2f, stats.TapMaxVelocity, 4);

            // Tapping flat out, the train's speed tops out under that tap speed.
            EngineHost.Wait(4f);
            race.Player.SetState(eTrainStateID.INITIAL_BOOST);
            float top = 0f;
            for (int i = 0; i < 60 * 12; i++)
            {
                Tap(race.TapButton);
                EngineHost.Frame();
                if (In(race.Player, eTrainStateID.TAP)) top = Mathf.Max(top, race.Player.CurrentVelocity);
            }
            Assert.InRange(top, 3f, stats.TapMaxVelocity);
            tops.Add(top);
        }
        Assert.True(tops[1] > tops[0] + 0.2f, "acceleration 3 tops at " + tops[1] + ", 0 at " + tops[0]);
    }

    [Fact]
    public void TheGoDialAndTheBoostButtonFollowTheTrainsState()
    {
        SaveStats(GameEnums.eTrainIDs.LORVOLIA, 1, 2, 0);
        StartApplicationServices();
        Race race = StartRace();
        PlayerControls controls = race.Player.PlayerRaceUI.PlayerControls;
        Transform needle = Get<Transform>(Get<DialController>(controls.GoButton, "m_Dial"), "m_NeedleAnchor");
        BoostSequenceManager boost = controls.BoostSequenceManager;
        Animation button = Get<Animation>(boost, "m_BoostButtonVisualAnimator");
        AlriLix icon = Get<AlriLix>(boost, "m_BoostButtonIcon");
        Material screenLight = Get<Material>(boost, "m_ScreenLightCachedMaterial");
        // The button of the boost stat's level.
        Assert.Equal("LV_2", Get<string>(button, "m_CurrentClip"));

        // Go: the cooldown before the first boost fills the screen in blue; the dial's needle turns with the speed,
        // up to the end of the zone the acceleration stat opens (the second: 44°).
        EngineHost.Wait(4f);
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        for (int i = 0; i < 60; i++) { if (i % 6 == 0) Tap(race.TapButton); EngineHost.Frame(); }
        Assert.True(In(race.Player, eTrainStateID.TAP));
        float velocity = race.Player.CurrentVelocity;
        Assert.Equal(-44f * Mathf.Min(1.1f * velocity / race.Player.EngineRacingStats.TapMaxVelocity, 1f), Mathf.DeltaAngle(0f, needle.localEulerAngles.z), 1);
        Assert.InRange(Mathf.DeltaAngle(0f, needle.localEulerAngles.z), -43f, -5f);
        Assert.False(controls.IsBoostReady);
        Assert.Equal(new Color(0.31f, 0.76f, 1f), screenLight.GetColor("_Color"));
        float filling = screenLight.GetFloat("_PositionTop");
        Assert.InRange(filling, 0.2f, 0.8f);
        EngineHost.Wait(0.25f);
        Assert.True(screenLight.GetFloat("_PositionTop") > filling, "fills");

        // Ready: the button comes up and glows.
        for (int i = 0; i < 600 && !controls.IsBoostReady; i++) { if (i % 6 == 0) Tap(race.TapButton); EngineHost.Frame(); }
        Assert.True(controls.IsBoostReady);
        Assert.Equal("LV_2_ON", Get<string>(button, "m_CurrentClip"));
        var sprites = new HashSet<string>();
        for (int i = 0; i < 90; i++) { EngineHost.Frame(); sprites.Add(icon.CurrentSprite); }
        Assert.Contains("BoostButton_Up", sprites);
        Assert.Contains("BoostButton_Glow_01", sprites);

        // Boost: the button goes down and the screen drains in red over the boost; then the cooldown again.
        Tap(Get<UIButton>(controls, "m_BoostButton"));
        Assert.Equal("LV_2_OFF", Get<string>(button, "m_CurrentClip"));
        EngineHost.Wait(1f);
        Assert.True(In(race.Player, eTrainStateID.BOOST));
        Assert.Equal("BoostButton_Down", icon.CurrentSprite);
        Assert.Equal(new Color(1f, 0.16f, 0.2f), screenLight.GetColor("_Color"));
        float draining = screenLight.GetFloat("_PositionTop");
        EngineHost.Wait(0.5f);
        Assert.True(screenLight.GetFloat("_PositionTop") < draining, "drains");
        for (int i = 0; i < 600 && !In(race.Player, eTrainStateID.TAP); i++) EngineHost.Frame();
        EngineHost.Wait(1f);
        Assert.False(controls.IsBoostReady);
        Assert.Equal(new Color(0.31f, 0.76f, 1f), screenLight.GetColor("_Color"));
    }

    // The circles of a tap hint that start a pulse within a number of frames.
    static HashSet<PulseHintCircle> Pulses(TapPulseHint hint, int frames)
    {
        var seen = new HashSet<PulseHintCircle>();
        foreach (PulseHintCircle circle in Get<List<PulseHintCircle>>(hint, "m_PulseHintCircles")) Get<Transform>(circle, "m_PulseAnimationAnchor").gameObject.SetActive(false);
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame();
            seen.UnionWith(Get<List<PulseHintCircle>>(hint, "m_PulseHintCircles").FindAll(c => Get<Transform>(c, "m_PulseAnimationAnchor").gameObject.activeSelf));
        }
        return seen;
    }

    [Fact]
    public void TheTapHintPulsesAtTheCountdownUntilATapAndOnTheJumpRampUntilTheLanding()
    {
        StartApplicationServices();
        Race race = StartRace(moreEvents: r =>
        {
            // A jump ramp (an autopilot zone holding the event button, ended by a landing event) on the player's lane.
            TrackAttachedEvent landing = Event(r.Left[0], 0.9f, "Landing");
            TrackAttachedEvent ramp = Event(r.Left[0], 0.4f, "Ramp", typeof(AutopilotStateTrackAttachedEventComponent), typeof(JumpButtonTrackAttachedEventComponent));
            Set(ramp.TrackAttachedEventComponents[0], "m_MinVelocity", 2f);
            Set(ramp.TrackAttachedEventComponents[0], "m_MaxVelocity", 3f);
            Set(ramp, "m_EndTrackAttachedEvent", landing);
        });
        TapPulseHint hint = race.Player.PlayerRaceUI.PlayerControls.TapPulseHint;

        // The countdown: the circles pulse one after the other, again and again, until the player taps.
        Assert.True(Pulses(hint, 150).Count > 1);
        Tap(race.TapButton);
        EngineHost.Wait(1.1f);
        Assert.Empty(Pulses(hint, 120));

        // Going: none up to the ramp.
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        var before = new HashSet<PulseHintCircle>();
        for (int i = 0; i < 1800 && !In(race.Player, eTrainStateID.AUTOPILOT); i++)
        {
            if (i % 6 == 0) Tap(race.TapButton);
            HashSet<PulseHintCircle> pulses = Pulses(hint, 1);
            if (!In(race.Player, eTrainStateID.AUTOPILOT)) before.UnionWith(pulses);
        }
        Assert.True(In(race.Player, eTrainStateID.AUTOPILOT));
        Assert.Empty(before);

        // On the ramp they pulse; landed, they stop.
        Assert.True(Pulses(hint, 60).Count > 1);
        for (int i = 0; i < 600 && In(race.Player, eTrainStateID.AUTOPILOT); i++) EngineHost.Frame();
        Assert.False(In(race.Player, eTrainStateID.AUTOPILOT));
        EngineHost.Wait(1.1f);
        Assert.Empty(Pulses(hint, 180));
    }

    [Fact]
    public void TheRaceMeterMovesEachIconByItsShareOfTheRaceAndSwapsFirstAndSecondOnAnOvertake()
    {
        StartApplicationServices();
        Race race = StartRace();
        RaceMeter meter = race.Services.GameUIService.RaceMeter;
        // The meter as the scene holds it: from 0 to 10 units high.
        Get<Transform>(meter, "m_MeterEndAnchor").localPosition = new Vector3(0f, 10f, 0f);
        Transform left = Get<AlriLix>(meter, "m_LeftFaceSprite").transform;
        Transform right = Get<AlriLix>(meter, "m_RightFaceSprite").transform;
        LocalizedSprite position = Get<LocalizedSprite>(meter, "m_LeftTrainPositionTextLocalizedSprite");
        var leaders = new List<RaceLane.eTrackSide>();
        meter.m_OnRaceLeaderChange += side => leaders.Add(side);
        // The race is on (its racing phase).
        var racing = new GameObject("Racing").AddComponent<RaceBaseState>();
        racing.StateId = eRaceStateId.RACING;
        Set(race.Services.RaceController.RaceContext, "m_CurrentState", racing);
        race.Services.GameUIService.StartRaceCountdown();
        EngineHost.Wait(4f);

        // The player goes first (the computer is held on the line): the left icon climbs by the player's share.
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        for (int i = 0; i < 90; i++) { if (i % 6 == 0) Tap(race.TapButton); EngineHost.Frame(); }
        float share = race.Track.GetTrainRatioOnRace(race.Player.TotalDistance, race.Player.RaceLane);
        Assert.InRange(share, 0.01f, 0.5f);
        // (each frame the icon takes the share the train had before it moves)
        EngineHost.Frame();
        Assert.Equal(10f * share, left.localPosition.y, 2);
        Assert.Equal(10f * race.Track.GetTrainRatioOnRace(race.Computer.TotalDistance, race.Computer.RaceLane), right.localPosition.y, 2);
        Assert.Equal(new[] { RaceLane.eTrackSide.LEFT }, leaders);
        Assert.Equal("RaceTrack_Position_1_", position.m_SpriteBaseName);

        // The computer starts and the player stops tapping: the computer overtakes; the player is second.
        race.Computer.SetState(eTrainStateID.INITIAL_BOOST);
        for (int i = 0; i < 60 * 40 && race.Track.GetTrainRatioOnRace(race.Computer.TotalDistance, race.Computer.RaceLane) <= race.Track.GetTrainRatioOnRace(race.Player.TotalDistance, race.Player.RaceLane) + 0.02f; i++) EngineHost.Frame();
        EngineHost.Wait(0.5f);
        Assert.True(right.localPosition.y > left.localPosition.y);
        Assert.Equal(new[] { RaceLane.eTrackSide.LEFT, RaceLane.eTrackSide.RIGHT }, leaders);
        Assert.Equal("RaceTrack_Position_2_", position.m_SpriteBaseName);
    }

    // A wheel animator in a visual prefab's wheel controller, as the prefab holds it.
    static void GiveWheels(string visualPath)
    {
        TrainVisual prefab = Resources.Load<TrainVisual>(visualPath);
        var wheels = new GameObject("Wheels");
        wheels.transform.SetParent(prefab.transform, false);
        Get<List<Animator>>(prefab.TrainAnimationController.WheelController, "m_WheelAnimators").Add(wheels.AddComponent<Animator>());
    }

    static float WheelSpeed(TrainVisual visual)
    {
        Animator wheels = visual.TrainAnimationController.WheelController.WheelAnimatorList[0];
        Assert.Equal(Animator.StringToHash("WheelAnimation"), wheels.GetCurrentAnimatorStateInfo(0).shortNameHash);
        return Get<Dictionary<int, float>>(wheels, "m_Floats")[Animator.StringToHash("SpeedMultiplier")];
    }

    [Fact]
    public void ATrainCarriesItsWagonOnTheRailsAndTheirWheelsTurnWithItsSpeed()
    {
        StartApplicationServices();
        // The train's visual is 6 units long behind its anchor, the wagon's 6 units ahead of its own.
        const string wagonPath = "Prefabs/Wagons/Visuals/Tender";
        string trainPath = GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[GameEnums.eTrainIDs.LORVOLIA];
        GiveWheels(trainPath);
        GiveWheels(wagonPath);
        Get<Transform>(Resources.Load<TrainVisual>(trainPath), "m_BackAnchor").localPosition = new Vector3(0f, 0f, -6f);
        // The train prefab carries its visual on its vehicle.
        TrainController basicTrain = Resources.Load<TrainController>("Prefabs/Trains/BasicTrain");
        basicTrain.TrainVisualAnchor.SetParent(Get<GGTVehicleBase>(basicTrain, "m_TrainVehicle").transform, false);
        Get<Transform>(Resources.Load<TrainVisual>(wagonPath), "m_FrontAnchor").localPosition = new Vector3(0f, 0f, 6f);
        Wagon wagon = null;
        Race race = StartRace(beforeInit: r =>
        {
            // As the loading manager spawns a train's wagons.
            wagon = Object.Instantiate(Resources.Load<Wagon>("Prefabs/Wagons/BasicWagon"));
            TrainVisual visual = Object.Instantiate(Resources.Load<TrainVisual>(wagonPath));
            visual.transform.parent = wagon.TrainVisualAnchor;
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localEulerAngles = Vector3.zero;
            wagon.TrainVisual = visual;
            wagon.TrainController = r.Player;
            r.Player.AddWagon(wagon);
        });

        // On the line the wagon stands on the rails right behind the train; the wheels are still.
        Assert.Equal(new Vector3(0f, 0f, 40f), race.Player.Vehicle.transform.position);
        Assert.Equal(new Vector3(0f, 0f, 28f), wagon.transform.position);
        Assert.Equal(0f, WheelSpeed(race.Player.TrainVisual));
        Assert.Equal(0f, WheelSpeed(wagon.TrainVisual));

        // Going round the corner, the wagon follows 12 units behind along the rails; the wheels turn with the speed.
        EngineHost.Wait(4f);
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        while (race.Player.TotalDistance < 360f + 30f) { Tap(race.TapButton); EngineHost.Wait(0.1f); }
        Assert.Same(race.Left[1], wagon.CurrentTrackPath);
        Assert.Equal(race.Player.Vehicle.transform.position.x - 12f, wagon.transform.position.x, 1);
        Assert.Equal(400f, wagon.transform.position.z, 1);
        EngineHost.Frame();
        float velocity = race.Player.CurrentVelocity;
        EngineHost.Frame();
        Assert.True(velocity > 1f);
        Assert.Equal(velocity, WheelSpeed(race.Player.TrainVisual), 3);
        Assert.Equal(velocity, WheelSpeed(wagon.TrainVisual), 3);
    }

    [Fact]
    public void TheTrainsRunningSoundsPitchFollowsItsSpeed()
    {
        StartApplicationServices();
        Race race = StartRace();
        TrainMovementSFXController sfx = race.Player.TrainMovementContext.TrainMovementSFXController;
        EngineHost.Wait(4f);
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        System.Func<float, float> pitch = v => v >= 1f ? Mathf.Clamp(0.9f + v / 10f, 1f, 1.5f) : v;

        // Running: the engine and wind loops play under the train, pitched by its speed (slow, then fast).
        var pitches = new List<float>();
        foreach (int tapEvery in new[] { 12, 3 })
        {
            for (int i = 0; i < 240; i++) { if (i % tapEvery == 0) Tap(race.TapButton); EngineHost.Frame(); }
            float velocity = race.Player.CurrentVelocity;
            Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_TrainNormalSpeed", sfx.gameObject));
            Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_NormalWind_LOOP", sfx.gameObject));
            LoopingSFX3DHandler[] loops = sfx.GetComponentsInChildren<LoopingSFX3DHandler>();
            Assert.Equal(2, loops.Length);
            foreach (LoopingSFX3DHandler loop in loops) Assert.Equal(pitch(velocity), loop.LoopingAudioSource.pitch, 3);
            pitches.Add(loops[0].LoopingAudioSource.pitch);
        }
        Assert.True(pitches[1] > pitches[0] + 0.1f, "fast " + pitches[1] + ", slow " + pitches[0]);

        // Stopped by the drag, the loops stop.
        for (int i = 0; i < 60 * 30 && race.Player.CurrentVelocity > 0f; i++) EngineHost.Frame();
        EngineHost.Frame();
        Assert.False(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_TrainNormalSpeed", sfx.gameObject));
        Assert.False(AudioManager.Instance.IsLooping3DSFXPlaying("GGT2_IG_NormalWind_LOOP", sfx.gameObject));
    }

    [Fact]
    public void InATunnelTheTrainIsLoweredAndRaisedBackAtItsEnd()
    {
        StartApplicationServices();
        // The train's visual follows an anchor 20 units up.
        TrainVisual prefab = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[GameEnums.eTrainIDs.LORVOLIA]);
        Get<Transform>(prefab.TrainHeightController, "m_TrainFollowTargetAnchor").localPosition = new Vector3(0f, 20f, 0f);
        Race race = StartRace(moreEvents: r =>
        {
            // A tunnel from a third to two thirds of the first path, 8 units high, entered in half a second.
            TrackAttachedEvent end = Event(r.Left[0], 0.66f, "TunnelEnd");
            TrackAttachedEvent tunnel = Event(r.Left[0], 0.33f, "Tunnel", typeof(TunnelTrackAttachedEventComponent));
            Set(tunnel.TrackAttachedEventComponents[0], "m_MaxTrainHeightInTunnel", 8f);
            Set(tunnel.TrackAttachedEventComponents[0], "m_Duration", 0.5f);
            Set(tunnel, "m_EndTrackAttachedEvent", end);
        });
        Transform anchor = Get<Transform>(race.Player.TrainVisual.TrainHeightController, "m_TrainFollowTargetAnchor");
        EngineHost.Wait(4f);
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);

        System.Func<System.Func<bool>, float> tapUntil = condition =>
        {
            for (int i = 0; i < 60 * 30 && !condition(); i++) { if (i % 6 == 0) Tap(race.TapButton); EngineHost.Frame(); }
            Assert.True(condition());
            return race.Player.TotalDistance;
        };
        tapUntil(() => race.Player.TotalDistance > 50f);
        Assert.Equal(20f, anchor.localPosition.y);
        // In (at the tunnel's start, a third of the way, 92 units from the line): down to its height, eased.
        Assert.InRange(tapUntil(() => anchor.localPosition.y < 20f), 132f - 40f - 15f, 132f - 40f + 5f);
        Assert.InRange(anchor.localPosition.y, 8.01f, 19.99f);
        EngineHost.Wait(0.5f);
        Assert.Equal(8f, anchor.localPosition.y, 3);
        // Out at its end: back up.
        Assert.InRange(tapUntil(() => anchor.localPosition.y > 8.001f), 264f - 40f - 15f, 264f - 40f + 5f);
        EngineHost.Wait(0.6f);
        Assert.Equal(20f, anchor.localPosition.y, 3);
    }

    [Fact]
    public void ThroughACurveTheTrainTiltsWithWheelSparksAndStraightensAfterIt()
    {
        // A train fast enough to tilt (its acceleration stat at the top).
        SaveStats(GameEnums.eTrainIDs.LORVOLIA, 5, 0, 0);
        StartApplicationServices();
        // The train prefab's vehicle is its root: the curvature notifier reads where the train controller stands.
        TrainController basicTrain = Resources.Load<TrainController>("Prefabs/Trains/BasicTrain");
        Object.DestroyImmediate(Get<GGTVehicleBase>(basicTrain, "m_TrainVehicle").gameObject);
        Set(basicTrain, "m_TrainVehicle", basicTrain.gameObject.AddComponent<GGTVehicleBase>());
        // The visual's effects hold its tilt, with a spark emitter (idle until played) at each side's wheels.
        TrainVisual prefab = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[GameEnums.eTrainIDs.LORVOLIA]);
        TrainTiltVFX tiltPrefab = TrainRaceJobsTests.Child<TrainTiltVFX>(prefab.TrainVFXController, "TiltVFX");
        foreach (string side in new[] { "m_LeftWheelGrindingSparks", "m_RightWheelGrindingSparks" })
        {
            ParticleSystem sparks = TrainRaceJobsTests.Child<ParticleSystem>(tiltPrefab, side);
            Set(sparks, "m_PlayOnAwake", false);
            Set(tiltPrefab, side, sparks);
        }
        Get<List<TrainVFX>>(prefab.TrainVFXController, "m_TrainVFXList").Add(tiltPrefab);
        Race race = StartRace();
        TrainTiltVFX tilt = race.Player.TrainVisual.GetComponentInChildren<TrainTiltVFX>();
        Transform body = race.Player.TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.BODY_ANIMATION_ANCHOR];
        ParticleSystem left = Get<ParticleSystem>(tilt, "m_LeftWheelGrindingSparks"), right = Get<ParticleSystem>(tilt, "m_RightWheelGrindingSparks");
        EngineHost.Wait(4f);
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        System.Action<float> tapTo = distance =>
        {
            for (int i = 0; i < 60 * 30 && race.Player.TotalDistance < distance; i++) { Tap(race.TapButton); EngineHost.Frame(); }
        };

        // On the straight (the corner behind the start line long passed): upright, no sparks.
        tapTo(250f);
        Assert.Equal(0f, body.localEulerAngles.z);
        Assert.False(left.isPlaying || right.isPlaying);

        // Into the right-hand corner 360 units from the line: the body leans and the sparks fly at the wheels.
        tapTo(380f);
        Assert.InRange(body.localEulerAngles.z, 5f, 30f);
        Assert.True(left.isPlaying);
        Assert.False(right.isPlaying);

        // Well past it: upright again, the sparks stopped.
        tapTo(560f);
        Assert.Equal(0f, body.localEulerAngles.z);
        Assert.False(left.isPlaying || right.isPlaying);
    }
}
