using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// A race on the small level laid out in code: the player on the left lane against the computer on the right, a
// jump ramp (an autopilot zone holding the event button, ended by a landing event) on each lane.
public class TrainRaceJobsTests : EngineTest
{
    internal static void Tap(UIButton button)
    {
        button.OnButtonDown();
        button.OnButtonFire();
        button.OnButtonUp();
    }

    // An autopilot ramp from a ratio to another on a path, as the track scene holds it.
    static TrackAttachedEvent Ramp(TrackPath path, float from, float to)
    {
        TrackAttachedEvent landing = Event(path, to, "Landing");
        TrackAttachedEvent ramp = Event(path, from, "Ramp", typeof(AutopilotStateTrackAttachedEventComponent), typeof(JumpButtonTrackAttachedEventComponent));
        Set(ramp.TrackAttachedEventComponents[0], "m_MinVelocity", 2f);
        Set(ramp.TrackAttachedEventComponents[0], "m_MaxVelocity", 3f);
        Set(ramp, "m_EndTrackAttachedEvent", landing);
        return ramp;
    }

    internal sealed class Race
    {
        public RaceUtilities Track;
        public TrainController Player, Computer;
        public GameSceneServices Services;
    }

    // The race at the countdown, as the race states put it: both trains on their lanes' start markers.
    internal static Race StartRace(System.Action<List<TrackPath>> moreEvents = null)
    {
        // As the character selection leaves it: one player, against Percy.
        GameStatusService status = ApplicationServices.Instance.GameStatusService;
        status.GameMode = GameEnums.eGameModes.SINGLE_PLAYER;
        status.TrainData1 = status.TrainCollection.FindById(GameEnums.eTrainIDs.LORVOLIA);
        status.TrainData2 = status.TrainCollection.FindById(GameEnums.eTrainIDs.PERCY);
        var race = new Race();
        race.Track = Track(400f, out List<TrackPath> left, out List<TrackPath> right);
        Ramp(left[0], 0.4f, 0.9f);
        Ramp(right[0], 0.4f, 0.9f);
        if (moreEvents != null) moreEvents(left);
        race.Track.UpdateInfos();
        // The train visuals' prefabs list the stunts they may play.
        foreach (GameEnums.eTrainIDs id in new[] { GameEnums.eTrainIDs.LORVOLIA, GameEnums.eTrainIDs.PERCY })
        {
            TrainVisual prefab = Resources.Load<TrainVisual>(GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH[id]);
            Get<List<TrainBodyAnimationController.eStuntType>>(prefab.TrainAnimationController.BodyAnimationController, "m_PossibleStunts")
                .AddRange(new[] { TrainBodyAnimationController.eStuntType.FRONT_FLIP, TrainBodyAnimationController.eStuntType.BARREL_LEFT });
        }
        race.Player = Train(GameEnums.eTrainIDs.LORVOLIA);
        race.Computer = Train(GameEnums.eTrainIDs.PERCY);
        // As the train prefab holds it: its event receiver (not the train itself) triggers the track's events.
        foreach (TrainController train in new[] { race.Player, race.Computer })
        {
            Set(Get<TrainEventReceiver>(train, "m_TrainEventReceiver"), "m_TriggerTrackAttachedEvents", true);
        }
        race.Services = StartGameSceneServices(race.Player, race.Computer);
        race.Track.Load();
        race.Track.Initialize();
        for (int i = 0; i < 2; i++)
        {
            TrainController train = i == 0 ? race.Player : race.Computer;
            train.RaceLane = race.Track.GetRaceLane(i);
            TrackAttachedEvent start = train.RaceLane.StartEventComponent.TrackAttachedEvent;
            train.SetState(eTrainStateID.INIT);
            train.InitPosition(start.TrackPath, start.transform);
            train.SetState(eTrainStateID.RACE_START);
        }
        return race;
    }

    internal static void Go(Race race)
    {
        race.Player.SetState(eTrainStateID.INITIAL_BOOST);
        race.Computer.SetState(eTrainStateID.INITIAL_BOOST);
    }

    static bool In(TrainController train, eTrainStateID state)
    {
        return train.TrainMovementContext.CurrentState == train.TrainMovementContext.GetState(state);
    }

    [Fact]
    public void TheAutopilotZoneTakesControlAndTheEventButtonPlaysTheStuntGivesTheLandingBoostAndIsRecorded()
    {
        StartApplicationServices();
        Race race = StartRace();
        EngineHost.Wait(4f);
        Go(race);
        PlayerControls controls = race.Player.PlayerRaceUI.PlayerControls;
        UIButton tapButton = Get<UIButton>(controls, "m_TapButton");

        // The player taps up to the ramp, where the autopilot takes over between its speed limits.
        for (int i = 0; i < 400 && !In(race.Player, eTrainStateID.AUTOPILOT); i++) { Tap(tapButton); EngineHost.Wait(0.1f); }
        Assert.True(In(race.Player, eTrainStateID.AUTOPILOT));
        EngineHost.Wait(0.3f);
        Assert.InRange(race.Player.CurrentVelocity, 2f, 3.05f);
        Assert.True(controls.IsEventPanelShownOrShowing, "the event button shows on the ramp");

        // The event button: the stunt plays; at the landing the train gets the landing boost.
        Tap(controls.EventButton);
        Assert.NotEqual(TrainBodyAnimationController.eStuntType.NONE, race.Player.TrainVisual.TrainAnimationController.BodyAnimationController.CurrentStuntType);
        for (int i = 0; i < 300 && In(race.Player, eTrainStateID.AUTOPILOT); i++) EngineHost.Frame();
        Assert.True(In(race.Player, eTrainStateID.INITIAL_BOOST));
        Assert.True(race.Player.EngineRacingStats.InitialBoostResultVelocity > 0f);

        // The jump is counted for the player's evaluation: one tried, one landed.
        PlayerEvaluationService evaluation = race.Services.PlayerEvaluationService;
        Assert.Equal(1, Get<int>(evaluation, "m_JumpAttemptsCount"));
        Assert.Equal(1, Get<int>(evaluation, "m_JumpSuccessCount"));
    }

    [Fact]
    public void TheComputerTapsBoostsAndJumpsOnItsOwnFasterAtHigherRivalLevels()
    {
        var distances = new List<float>();
        foreach (int level in new[] { 1, 7 })
        {
            // Each level on a fresh engine, as a new run of the program.
            EngineHost.Reset(DataPath + level);
            ResetPlainSingletons();
            EngineHost.Boot();
            ApplicationServices services = StartApplicationServices();
            services.GameStatusService.RivalLevel = level;
            // The player's evaluation so far: a sure jumper.
            SaveManager.Instance.Save("PlayerJumpScore", 1f);
            Race race = StartRace();

            // Its stats come from the difficulty data of its level and the player's evaluation.
                AIDifficultyScriptableObject.DifficultyLevelData data = services.AIDifficultyService.GetDifficultyLevelData(race.Computer.TrainId, level);
            EngineRacingStats stats = race.Computer.EngineRacingStats;
            PlayerEvaluationService.PlayerScore score = race.Services.PlayerEvaluationService.CurrentPlayerScore;
            Assert.Equal(data.MinIntervalBetweenTaps + score.m_TapScore * (data.MaxIntervalBetweenTaps - data.MinIntervalBetweenTaps), stats.AIntervalBetweenTaps, 4);
            Assert.Equal(data.MinJumpSuccessPercentage + (data.MaxJumpSuccessPercentage - data.MinJumpSuccessPercentage), stats.AIJumpSuccessPercentage, 4);

            EngineHost.Wait(4f);
            Go(race);
            var seen = new HashSet<string>();
            bool jumped = false;
            for (int i = 0; i < 30 * 25; i++)
            {
                EngineHost.Frame();
                seen.Add(race.Computer.TrainMovementContext.CurrentState.GetType().Name);
                if (In(race.Computer, eTrainStateID.AUTOPILOT) && Get<bool>(race.Computer.TrainMovementContext.CurrentState, "m_TrickPerformed")) jumped = true;
            }
            Assert.Contains("AITapState", seen);
            Assert.Contains("AIBoostState", seen);
            Assert.Contains("AIAutopilotState", seen);
            if (level == 7) Assert.True(jumped, "a sure jumper's rival at the top level lands the jump");
            distances.Add(race.Computer.TotalDistance);
            // The player never tapped: left on the line.
            Assert.True(race.Player.TotalDistance < race.Computer.TotalDistance);
        }
        Assert.True(distances[1] > distances[0] * 1.1f, "level 7 " + distances[1] + " against level 1 " + distances[0]);
    }

    // A part of a track event's prop, as the scene holds it.
    internal static T Child<T>(Component owner, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(owner.transform, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)child.transform : child.AddComponent<T>();
    }

    [Fact]
    public void AtARestartTheRoadCrossingAndTheAnimatorActOnceAsAtTheFirstStart()
    {
        StartApplicationServices();
        RoadCrossingTrackAttachedEventComponent crossing = null;
        AnimatorTrackAttachedEventComponent animated = null;
        Race race = StartRace(left =>
        {
            // A road crossing from a fifth of the first path to a third of the next, and an animated prop before it.
            TrackAttachedEvent end = Event(left[1], 0.3f, "CrossingEnd");
            TrackAttachedEvent start = Event(left[0], 0.2f, "Crossing", typeof(RoadCrossingTrackAttachedEventComponent));
            Set(start, "m_EndTrackAttachedEvent", end);
            crossing = (RoadCrossingTrackAttachedEventComponent)start.TrackAttachedEventComponents[0];
            Set(crossing, "m_GateAnchor", Child<Transform>(crossing, "Gate"));
            Set(crossing, "m_LeftLight", Child<MeshRenderer>(crossing, "LeftLight"));
            Set(crossing, "m_RightLight", Child<MeshRenderer>(crossing, "RightLight"));
            Set(crossing, "m_RaisedGateRotation", new Vector3(0f, 0f, 80f));
            Set(crossing, "m_RedLightOn", Color.red);
            Set(crossing, "m_GreenLightOn", Color.green);
            Set(crossing, "m_LightOff", Color.black);
            TrackAttachedEvent prop = Event(left[0], 0.15f, "Prop", typeof(AnimatorTrackAttachedEventComponent));
            animated = (AnimatorTrackAttachedEventComponent)prop.TrackAttachedEventComponents[0];
            Set(animated, "m_Animator", Child<Animator>(animated, "Animator"));
            Set(animated, "m_AnimationName", "Open");
            Set(animated, "m_MultiplySpeedWithTrainVelocity", true);
            Set(animated, "m_AnimationMultiplyerAtNormalVelocity", 2f);
            Set(animated, "m_TrainVelocityUsedToSetDefaultMultiplier", 8f);
        });
        // The race restarts: the track's events are prepared again.
        race.Track.Reset();
        race.Track.Initialize();

        EngineHost.Wait(4f);
        Go(race);
        UIButton tapButton = Get<UIButton>(race.Player.PlayerRaceUI.PlayerControls, "m_TapButton");
        Transform gate = Get<Transform>(crossing, "m_GateAnchor");
        Material leftLight = Get<Renderer>(crossing, "m_LeftLight").sharedMaterial;
        Animator animator = Get<Animator>(animated, "m_Animator");
        int open = Animator.StringToHash("Open");

        // The train reaches the prop: it plays at the train's speed (×1 at the normal velocity, however many starts).
        for (int i = 0; i < 300 && animator.GetCurrentAnimatorStateInfo(0).shortNameHash != open; i++) { Tap(tapButton); EngineHost.Frame(); }
        Assert.Equal(open, animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        float multiplier = Get<Dictionary<int, float>>(animator, "m_Floats")[Animator.StringToHash("SpeedMultiplier")];
        Assert.InRange(multiplier / (race.Player.CurrentVelocity / 4f), 0.9f, 1.1f);

        // Then the crossing: its lights blink, one change each fifth of a second, while the gate rises.
        for (int i = 0; i < 300 && !Get<bool>(crossing, "m_IsBlinking"); i++) EngineHost.Frame();
        Assert.True(Get<bool>(crossing, "m_IsBlinking"));
        var changes = 0;
        Color last = leftLight.GetColor("_Color");
        for (int i = 0; i < 18; i++)
        {
            EngineHost.Frame();
            if (leftLight.GetColor("_Color") != last) { changes++; last = leftLight.GetColor("_Color"); }
        }
        Assert.InRange(changes, 2, 3);
        Assert.InRange(gate.localEulerAngles.z, 1f, 80f);

        // Raised, green; once the train is past the end of the crossing, down again and red.
        for (int i = 0; i < 60 && leftLight.GetColor("_Color") != Color.green; i++) EngineHost.Frame();
        Assert.Equal(80f, gate.localEulerAngles.z, 1);
        Assert.Equal(Color.green, leftLight.GetColor("_Color"));
        while (race.Player.TotalDistance < 360f + 120f + 1f) { Tap(tapButton); EngineHost.Frame(); }
        EngineHost.Wait(1.1f);
        Assert.Equal(0f, gate.localEulerAngles.z, 1);
        Assert.Equal(Color.red, leftLight.GetColor("_Color"));
    }
}
