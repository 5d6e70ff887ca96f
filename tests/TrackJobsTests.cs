using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// Junctions, alternating events, the race's lanes and utilities, event components and track meshes, laid out in
// code as a track scene holds them.
public class TrackJobsTests : EngineTest
{
    static bool Drive(VehicleBase vehicle, float distance)
    {
        bool moved = true;
        for (float travelled = 0f; travelled < distance - 0.001f && moved; travelled += 0.5f)
        {
            moved = vehicle.MoveBy(0.5f);
        }
        return moved;
    }

    static VehicleBase Vehicle(TrackPath path)
    {
        var vehicleObject = new GameObject("Vehicle");
        vehicleObject.transform.position = path.GetPointOnPath(0f);
        vehicleObject.transform.rotation = Quaternion.LookRotation(path.GetPointOnPath(0.1f) - path.GetPointOnPath(0f));
        var vehicle = vehicleObject.AddComponent<VehicleBase>();
        Set(vehicle, "m_TriggerTrackAttachedEvents", true);
        vehicle.InitPosition(path, path.GetPointOnPath(0f));
        return vehicle;
    }

    [Fact]
    public void ATapOnAJunctionButtonSwitchesItsBranchAndMaterialAndTheTrainTakesTheOtherBranch()
    {
        // The scene's camera, which the touch manager casts from.
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.transform.position = new Vector3(0f, 0f, -10f);

        // A straight piece A, then a junction whose branches B (left) and C (right) leave the same anchor.
        var track = new GameObject("Track");
        track.SetActive(false);
        TrackPath a = Path(track.transform, "A", Anchor(track.transform, "S", Vector3.zero, Vector3.back), Anchor(track.transform, "E", new Vector3(0f, 0f, 10f), Vector3.forward), "B", "C");
        TrackAnchor split = Anchor(track.transform, "Split", new Vector3(0f, 0f, 10f), Vector3.back);
        TrackPath b = Path(track.transform, "B", split, Anchor(track.transform, "BEnd", new Vector3(-5f, 0f, 20f), Vector3.forward), "A");
        TrackPath c = Path(track.transform, "C", split, Anchor(track.transform, "CEnd", new Vector3(5f, 0f, 20f), Vector3.forward), "A");

        // The piece's handler links a button on screen to each branch.
        var handler = track.AddComponent<TrackPieceConfigurationHandler>();
        var links = new List<TrackHandlerLinker>();
        var enabled = new Material();
        var disabled = new Material();
        foreach (TrackPath branch in new[] { b, c })
        {
            var buttonObject = new GameObject("Button" + branch.m_Id);
            buttonObject.SetActive(false);
            buttonObject.transform.SetParent(track.transform, false);
            buttonObject.transform.position = branch == b ? new Vector3(-3f, 0f, 0f) : new Vector3(3f, 0f, 0f);
            buttonObject.AddComponent<BoxCollider>();
            var button = buttonObject.AddComponent<TrackHandlerButton>();
            Set(button, "m_Renderer", buttonObject.AddComponent<MeshRenderer>());
            Set(button, "m_EnabledMaterial", enabled);
            Set(button, "m_DisabledMaterial", disabled);
            links.Add(new TrackHandlerLinker { m_Button = button, m_Path = branch });
        }
        Set(handler, "m_Links", links);
        foreach (TrackHandlerLinker link in links) link.m_Button.gameObject.SetActive(true);
        track.SetActive(true);

        EngineHost.Frame();

        Renderer bRenderer = Get<Renderer>(links[0].m_Button, "m_Renderer");
        Assert.Same(enabled, bRenderer.sharedMaterial);

        // The train first takes B.
        VehicleBase vehicle = Vehicle(a);
        Assert.True(Drive(vehicle, 11f));
        Assert.Same(b, vehicle.CurrentTrackPath);

        // A tap on B's button switches B off and shows it off; the train now takes C.
        Vector2 point = camera.WorldToScreenPoint(new Vector3(-3f, 0f, 0f));
        Input.AddTouch(0, point, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(0, point, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();

        Assert.False(b.IsPathActive);
        Assert.True(c.IsPathActive);
        Assert.Same(disabled, bRenderer.sharedMaterial);
        Assert.Same(enabled, Get<Renderer>(links[1].m_Button, "m_Renderer").sharedMaterial);
        vehicle.InitPosition(a, a.GetPointOnPath(0f));
        Assert.True(Drive(vehicle, 11f));
        Assert.Same(c, vehicle.CurrentTrackPath);
    }

    [Fact]
    public void TheAlternatorRotatesWhichOfItsEventsIsActive()
    {
        var track = new GameObject("Track");
        track.SetActive(false);
        TrackPath a = Path(track.transform, "A", Anchor(track.transform, "S", Vector3.zero, Vector3.back), Anchor(track.transform, "E", new Vector3(0f, 0f, 100f), Vector3.forward));
        track.SetActive(true);

        // Three events further on, only the first active at the start; the alternator before them.
        var events = new List<TrackAttachedEvent>();
        for (int i = 0; i < 3; i++)
        {
            TrackAttachedEvent trackEvent = Event(a, 0.5f + 0.1f * i, "Event" + i);
            Set(trackEvent, "m_IsEventActiveOnRaceStart", i == 0);
            trackEvent.Init();
            events.Add(trackEvent);
        }
        var alternatorObject = new GameObject("Alternator");
        alternatorObject.SetActive(false);
        alternatorObject.transform.SetParent(a.transform, false);
        var alternator = alternatorObject.AddComponent<TrackAttachedEventAlternator>();
        alternator.m_TrackPath = a;
        alternator.m_RatioOnPath = 0.2f;
        Get<List<TrackAttachedEvent>>(alternator, "m_TrackAttachedEvents").AddRange(events);
        alternatorObject.SetActive(true);
        alternator.Init();

        var fired = new List<string>();
        foreach (TrackAttachedEvent trackEvent in events)
        {
            trackEvent.m_OnTriggered += (e, v) => fired.Add(e.name);
        }

        // Each pass crosses the alternator first: it moves on to the next event (looping), which alone fires.
        VehicleBase vehicle = Vehicle(a);
        for (int pass = 0; pass < 4; pass++)
        {
            vehicle.InitPosition(a, a.GetPointOnPath(0f));
            Drive(vehicle, 95f);
        }
        Assert.Equal(new[] { "Event1", "Event2", "Event0", "Event1" }, fired);
    }

    // A lane of the reversed track: its paths and its start event marked reversed, as the editor bakes them.
    static RaceLane ReversedLane(RaceUtilities utilities, string name, Vector3 origin, float side)
    {
        RaceLane lane = Scenes.Lane(utilities.transform, name, origin, side);
        Set(lane, "m_IsReversed", true);
        foreach (TrackAttachedEvent trackEvent in lane.GetComponentInChildren<TrackPath>().GetComponentsInChildren<TrackAttachedEvent>()) Set(trackEvent, "m_IsReversed", true);
        Get<List<RaceLane>>(utilities, "m_ReversedRaceLanes").Add(lane);
        return lane;
    }

    [Fact]
    public void RaceUtilitiesPrepareTheLanesOfTheTrackOrOfTheReversedTrack()
    {
        ApplicationServices services = StartApplicationServices();
        GameStatusService status = services.GameStatusService;
        status.LapCount = 3;

        foreach (bool reversed in new[] { true, false })
        {
            status.IsReversed = reversed;
            RaceUtilities utilities = Track(100f, out List<TrackPath> left, out List<TrackPath> right);
            RaceLane reversedLane = ReversedLane(utilities, "RL", new Vector3(200f, 0f, 0f), 50f);
            ReversedLane(utilities, "RR", new Vector3(300f, 0f, 0f), 60f);
            var reverseOnly = new GameObject("ReverseOnly");
            reverseOnly.transform.SetParent(utilities.transform, false);
            Get<List<GameObject>>(utilities, "m_ReverseOnlyObjects").Add(reverseOnly);
            Transform gateAnchor = Get<Transform>(utilities, "m_ReversedRaceGateAnchor");
            gateAnchor.position = new Vector3(5f, 0f, 7f);
            gateAnchor.eulerAngles = new Vector3(0f, 180f, 0f);
            Vector3 gatePosition = utilities.RaceGate.transform.position;
            utilities.UpdateInfos();

            utilities.Initialize();
            utilities.Load();

            // The lanes of the track, or of the reversed track, are the race's, their events on.
            RaceLane lane = utilities.GetRaceLane(0);
            Assert.Equal(reversed, lane.IsReversed);
            TrackAttachedEvent start = (TrackAttachedEvent)lane.AllTrackEvents[0];
            Assert.True(start.IsEventActive);
            Assert.Same(start.GetTrackAttachedEventComponent<StartTrackAttachedEventComponent>(), lane.StartEventComponent);
            Assert.Equal(reversed ? 200f : 400f, lane.LapDistance, 1);
            Assert.Equal(lane.LapDistance * 1.5f / (lane.LapDistance * 3f), utilities.GetTrainRatioOnRace(lane.LapDistance * 1.5f, lane), 4);
            Assert.True(float.IsNaN(utilities.GetTrainRatioOnRace(10f, reversed ? utilities.GetComponentsInChildren<RaceLane>()[0] : reversedLane)));

            // The reverse-only objects show only on the reversed track, where the gate stands at its reversed place.
            Assert.Equal(reversed, reverseOnly.activeSelf);
            if (reversed)
            {
                Assert.Equal(gateAnchor.position, utilities.RaceGate.transform.position);
                Assert.Equal(180f, utilities.RaceGate.transform.eulerAngles.y, 2);
            }
            else
            {
                Assert.Equal(gatePosition, utilities.RaceGate.transform.position);
            }

            // A restart turns the events back on; the clean-up takes the track away.
            start.IsEventActive = false;
            utilities.Reset();
            Assert.True(start.IsEventActive);
            utilities.CleanUp();
            EngineHost.Frame();
            Assert.True(RaceUtilities.IsInstanceNull);
            Assert.False(utilities);
        }
    }
}
