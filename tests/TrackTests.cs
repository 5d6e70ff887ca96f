using System;
using UnityEngine;
using Xunit;

// The rails, laid out in code as a track scene would hold them: pieces with their anchors and paths, the
// ids and links the editor bakes. Trains are not in yet; the vehicle base they share drives along the rails.
public class TrackTests : EngineTest
{
    // The handle a path gives its tips (TrackPath.TIP_BEZIER_HANDLE_OFFSET) draws a quarter circle of this radius.
    const float CURVE_RADIUS = 1f / 0.5522847f;

    static GameObject Piece(GameObject track, string name)
    {
        var piece = new GameObject(name);
        piece.transform.SetParent(track.transform, false);
        return piece;
    }

    // Moves the vehicle as a race does, a little each frame; false once it can't go on.
    static bool Drive(VehicleBase vehicle, float distance)
    {
        bool moved = true;
        for (float travelled = 0f; travelled < distance - 0.001f && moved; travelled += 0.5f)
        {
            moved = vehicle.MoveBy(0.5f);
        }
        return moved;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void PathsWhoseAnchorsMeetConnectAndAnInactiveBranchIsSkipped()
    {
        // A straight piece (A, 10 units along x), then a junction whose two branches leave the same anchor:
        // B curves a quarter circle to the left, C goes straight on for 6 units. The whole track is moved
        // and turned in the world, as a scene places it.
        var track = new GameObject("Track");
        track.SetActive(false);
        track.transform.position = new Vector3(100f, 0f, 50f);
        track.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        var straight = Piece(track, "Straight");
        var a = RaceLayout.Path(straight.transform, "A",
            RaceLayout.Anchor(straight.transform, "Start", Vector3.zero, Vector3.left),
            RaceLayout.Anchor(straight.transform, "End", new Vector3(10f, 0f, 0f), Vector3.right),
            "B", "C");

        var junction = Piece(track, "Junction");
        var split = RaceLayout.Anchor(junction.transform, "Split", new Vector3(10f, 0f, 0f), Vector3.left);
        var b = RaceLayout.Path(junction.transform, "B", split, RaceLayout.Anchor(junction.transform, "CurveEnd", new Vector3(10f + CURVE_RADIUS, 0f, CURVE_RADIUS), Vector3.forward), "A");
        var c = RaceLayout.Path(junction.transform, "C", split, RaceLayout.Anchor(junction.transform, "StraightEnd", new Vector3(16f, 0f, 0f), Vector3.right), "A");
        track.SetActive(true);

        Func<float, float, Vector3> world = (x, z) => track.transform.TransformPoint(new Vector3(x, 0f, z));

        // Points along a path are spaced by distance, whatever the curve, in world space.
        Assert.Equal(10f, a.Length, 2);
        Near(world(2.5f, 0f), a.GetPointOnPath(0.25f));
        Assert.Equal(0.4f, a.GetNearestPoint(world(4f, 3f)), 3);
        Assert.Equal(Mathf.PI * CURVE_RADIUS / 2f, b.Length, 2);
        Assert.Equal(6f, c.Length, 2);

        // Near the end of A, the next path is the first branch of the junction.
        Assert.Same(b, TrackController.Instance.GetTrackPath("B"));
        Assert.Same(b, TrackController.Instance.GetNextTrackPath(a.GetPointOnPath(0.99f), a));

        // A vehicle set at the start of A, facing along it, rolls over the end of A onto B, half a unit round the curve.
        var vehicleObject = new GameObject("Vehicle");
        vehicleObject.transform.position = world(0f, 0f);
        vehicleObject.transform.rotation = Quaternion.LookRotation(track.transform.TransformDirection(Vector3.right));
        var vehicle = vehicleObject.AddComponent<VehicleBase>();
        vehicle.InitPosition(a, world(0f, 0f));

        Assert.True(Drive(vehicle, 10.5f));
        Assert.Same(b, vehicle.CurrentTrackPath);
        float angle = 0.5f / CURVE_RADIUS;
        Near(world(10f + CURVE_RADIUS * Mathf.Sin(angle), CURVE_RADIUS - CURVE_RADIUS * Mathf.Cos(angle)), vehicleObject.transform.position);

        // B switched off, as a junction button does: the vehicle takes C.
        b.IsPathActive = false;
        vehicle.InitPosition(a, world(0f, 0f));
        Assert.True(Drive(vehicle, 12f));
        Assert.Same(c, vehicle.CurrentTrackPath);
        Near(world(12f, 0f), vehicleObject.transform.position);

        // Both branches off: A leads nowhere and the vehicle stops at its end.
        c.IsPathActive = false;
        Assert.Null(TrackController.Instance.GetNextTrackPath(a.GetPointOnPath(0.99f), a));
        vehicle.InitPosition(a, world(0f, 0f));
        Assert.False(Drive(vehicle, 12f));
        Assert.True(vehicle.IsTrackCompleted);
    }
}
