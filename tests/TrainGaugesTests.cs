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

    // The race at the countdown (both trains on their start markers, in RACE_START). `beforeInit` lays out what the
    // scene or the loading manager gives the trains before the race controller starts them.
    static Race StartRace(System.Action<Race> moreEvents = null, System.Action<Race> beforeInit = null, System.Action<GameSceneServices> sceneData = null)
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
        if (sceneData != null) sceneData(race.Services);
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

    // The go button's dial as the scene holds it: the needle turning from its first zone's start, each zone ending
    // 22° further round.
    static void LayOutGoDial(GameSceneServices services)
    {
        foreach (AccelerationButton button in services.GetComponentsInChildren<AccelerationButton>(true))
        {
            Transform needle = Get<Transform>(Get<DialController>(button, "m_Dial"), "m_NeedleAnchor");
            var zones = Get<System.Collections.IList>(button, "m_GoMeterZones");
            Get<Transform>(zones[0], "ZoneStartAnchor").position = needle.position + Vector3.left;
            for (int i = 0; i < zones.Count; i++)
            {
                float angle = (i + 1) * 22f * Mathf.Deg2Rad;
                Get<Transform>(zones[i], "ZoneEndAnchor").position = needle.position + new Vector3(-Mathf.Cos(angle), Mathf.Sin(angle), 0f);
            }
        }
    }

    [Fact]
    public void TheGoDialAndTheBoostButtonFollowTheTrainsState()
    {
        SaveStats(GameEnums.eTrainIDs.LORVOLIA, 1, 2, 0);
        StartApplicationServices();
        Race race = StartRace(sceneData: LayOutGoDial);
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
}
