using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static RaceLayout;

// Rails and the events attached to them, laid out in code as a track scene holds them.
public class RailJobsTests : EngineTest
{
    [Fact]
    public void AnEventFiresOnceWhenAVehicleCrossesItOnlyWhileActiveAndSwitchesTheEventsItNames()
    {
        var track = new GameObject("Track");
        track.SetActive(false);
        TrackPath a = Path(track.transform, "A", Anchor(track.transform, "S", Vector3.zero, Vector3.back), Anchor(track.transform, "E", new Vector3(0f, 0f, 100f), Vector3.forward));
        track.SetActive(true);
        TrackAttachedEvent first = Event(a, 0.3f, "First");
        TrackAttachedEvent second = Event(a, 0.6f, "Second");
        Get<List<TrackAttachedEvent>>(first, "m_TrackAttachedEventToDisableOnTrigger").Add(second);
        first.Init();
        second.Init();

        var fired = new List<string>();
        first.m_OnTriggered += (e, v) => fired.Add("first");
        second.m_OnTriggered += (e, v) => fired.Add("second");

        var vehicleObject = new GameObject("Vehicle");
        vehicleObject.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        var vehicle = vehicleObject.AddComponent<VehicleBase>();
        Set(vehicle, "m_TriggerTrackAttachedEvents", true);
        vehicle.InitPosition(a, Vector3.zero);
        for (int i = 0; i < 180; i++) vehicle.MoveBy(0.5f);

        // The first fired once, as the vehicle crossed it, and switched the second off before it got there.
        Assert.Equal(new[] { "first" }, fired);
        Assert.False(second.IsEventActive);

        // Back on: a second run fires both, each once.
        fired.Clear();
        first.Reset();
        second.Reset();
        Get<List<TrackAttachedEvent>>(first, "m_TrackAttachedEventToDisableOnTrigger").Clear();
        vehicle.InitPosition(a, Vector3.zero);
        for (int i = 0; i < 180; i++) vehicle.MoveBy(0.5f);
        Assert.Equal(new[] { "first", "second" }, fired);
    }
}
