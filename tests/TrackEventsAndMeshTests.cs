using System.Collections.Generic;
using System.Linq;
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

    // A path on its own, between two anchors, as a track scene holds it.
    static TrackPath LonePath(Vector3 end, Vector3 endOutward)
    {
        var track = new GameObject("Track");
        track.SetActive(false);
        TrackPath path = Path(track.transform, "A", Anchor(track.transform, "S", Vector3.zero, Vector3.back), Anchor(track.transform, "E", end, endOutward));
        track.SetActive(true);
        return path;
    }

    [Fact]
    public void ATrackPathsMeshIsExtrudedAlongItsCurve()
    {
        // A path turning a quarter right, and the rail's silhouette: a 2 x 1 rectangle standing on it.
        TrackPath path = LonePath(new Vector3(10f, 0f, 10f), Vector3.right);
        var shape = new Mesh();
        shape.vertices = new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f) };
        shape.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        var rail = new GameObject("Rail");
        rail.SetActive(false);
        MeshFilter filter = rail.AddComponent<MeshFilter>();
        rail.AddComponent<MeshRenderer>();
        var extrusion = rail.AddComponent<MeshExtrusionRenderer>();
        extrusion.m_SilhouetteShape = shape;
        extrusion.SetPath(path);
        rail.SetActive(true);
        // The silhouette's outline is read as the editor reads it when it bakes the track.
        Call(extrusion, "ProcessSilhouetteShape");
        extrusion.UpdateMesh();

        // One section of the outline every two units (the run-time definition), each across the path at its point.
        Mesh mesh = filter.sharedMesh;
        Assert.Same(extrusion.Mesh, mesh);
        int quads = Mathf.CeilToInt(path.Length * 0.5f);
        Assert.True(quads >= 8, "the path is " + path.Length + " long");
        Vector3[] vertices = mesh.vertices;
        Assert.Equal((quads + 1) * 4, vertices.Length);
        Assert.Equal(quads * 4 * 6, mesh.triangles.Length);
        for (int i = 0; i <= quads; i++)
        {
            float ratio = (float)i / quads;
            Vector3 center = (vertices[i * 4] + vertices[i * 4 + 1] + vertices[i * 4 + 2] + vertices[i * 4 + 3]) / 4f;
            Assert.True(Vector3.Distance(path.GetPointOnPath(ratio, Space.World) + Vector3.up * 0.5f, center) < 0.01f, "section " + i + " is at " + center);
            Vector3 across = vertices[i * 4 + 1] - vertices[i * 4];
            Assert.Equal(2f, across.magnitude, 3);
            Assert.Equal(0f, Vector3.Dot(across, path.GetLocalForward(ratio).normalized), 2);
        }
        // It starts going +z and ends going +x: the first section lies along x, the last along z.
        Assert.InRange(Mathf.Abs((vertices[1] - vertices[0]).x), 1.8f, 2f);
        Assert.InRange(Mathf.Abs((vertices[quads * 4 + 1] - vertices[quads * 4]).z), 1.8f, 2f);
    }

    [Fact]
    public void OnAHighTierTheTrackLoadsItsHDMeshAndOtherwiseKeepsTheBakedOne()
    {
        // The HD mesh the build's Resources folder holds for a rail of the track.
        const string hdPath = "Meshes/Tracks/FunnelTunnel/HD/Rail7";
        foreach (bool high in new[] { true, false })
        {
            var hd = new Mesh { name = "Rail7" };
            var assets = (Dictionary<string, Object>)typeof(Resources).GetField("s_Loaded", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            assets["UnityEngine.Object:" + hdPath] = hd;
            TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.RenderScore = high ? 20 : 1;
            TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.LoadScore = 100;
            ApplicationServices services = StartApplicationServices();
            var rail = new GameObject("Rail");
            rail.SetActive(false);
            MeshFilter filter = rail.AddComponent<MeshFilter>();
            rail.AddComponent<MeshRenderer>();
            var extrusion = rail.AddComponent<GGTMeshExtrusionRenderer>();
            var baked = new Mesh();
            filter.sharedMesh = baked;
            Set(extrusion, "m_MeshName", "Rail7");
            Set(extrusion, "m_TrackName", "FunnelTunnel");
            rail.SetActive(true);
            EngineHost.Frame();

            if (high)
            {
                Assert.Same(hd, filter.sharedMesh);
            }
            else
            {
                Assert.Same(baked, filter.sharedMesh);
            }
            Object.DestroyImmediate(services.gameObject);
            Object.DestroyImmediate(rail);
        }
    }

    [Fact]
    public void TheSkewPlaneFollowsItsControlPoints()
    {
        // A plane of 2 x 1 quads (two rows of three vertices), one control point per row holding a point per vertex.
        var planeObject = new GameObject("Plane");
        planeObject.SetActive(false);
        planeObject.transform.position = new Vector3(5f, 0f, 0f);
        MeshFilter filter = planeObject.AddComponent<MeshFilter>();
        var grid = new Mesh();
        var corners = new List<Vector3>();
        for (int row = 0; row < 2; row++) for (int column = 0; column < 3; column++) corners.Add(new Vector3(column, 0f, row));
        grid.vertices = corners.ToArray();
        grid.triangles = new[] { 0, 3, 1, 1, 3, 4, 1, 4, 2, 2, 4, 5 };
        filter.sharedMesh = grid;
        var plane = planeObject.AddComponent<SkewPlane>();
        var rows = new List<SkewPlaneControlPoint>();
        for (int row = 0; row < 2; row++)
        {
            var controlPoint = Child<SkewPlaneControlPoint>(plane, "Row" + row);
            controlPoint.transform.localPosition = new Vector3(0f, 0f, row);
            var points = new List<Transform>();
            for (int column = 0; column < 3; column++)
            {
                Transform point = Child<Transform>(controlPoint, "Point" + column);
                point.localPosition = new Vector3(column, 0f, 0f);
                points.Add(point);
            }
            Set(controlPoint, "m_SubControlPoints", points);
            rows.Add(controlPoint);
        }
        Set(plane, "m_MeshFilter", filter);
        Set(plane, "m_ControlPoints", rows);
        Set(plane, "m_PlaneDimensions", new Vector2(2f, 1f));
        Set(plane, "m_InitializeOnAwake", true);
        planeObject.SetActive(true);

        // The far row is raised and a point of the near row pulled aside: the plane's vertices follow.
        rows[1].transform.localPosition += Vector3.up * 2f;
        rows[0].transform.GetChild(2).localPosition = new Vector3(3f, 0f, -1f);
        EngineHost.Frame();
        Vector3[] vertices = filter.mesh.vertices;
        Assert.Equal(new Vector3(0f, 0f, 0f), vertices[0]);
        Assert.Equal(new Vector3(1f, 0f, 0f), vertices[1]);
        Assert.Equal(new Vector3(3f, 0f, -1f), vertices[2]);
        for (int column = 0; column < 3; column++) Assert.Equal(new Vector3(column, 2f, 1f), vertices[3 + column]);

        // Reset puts the rows back; the plane lies flat again.
        plane.Reset();
        EngineHost.Frame();
        Assert.Equal(new Vector3(1f, 0f, 1f), filter.mesh.vertices[4]);
    }

    // A prop of the given length as its prefab holds it: its two length anchors and a mesh.
    static TrackProp PropPrefab(string name, float length)
    {
        var propObject = new GameObject(name);
        propObject.SetActive(false);
        var prop = propObject.AddComponent<TrackProp>();
        Set(prop, "m_LenghtAnchorA", Child<Transform>(prop, "A"));
        Transform b = Child<Transform>(prop, "B");
        b.localPosition = new Vector3(0f, 0f, length);
        Set(prop, "m_LenghtAnchorB", b);
        Child<MeshFilter>(prop, "Mesh").gameObject.AddComponent<MeshRenderer>();
        propObject.SetActive(true);
        return prop;
    }

    // A track mesh on a straight path 20 long going +z, with the given prop types, combining them or not.
    static DynamicTrackMesh PropsMesh(bool combine, params DynamicTrackMesh.TrackPropsData[] props)
    {
        TrackPath path = LonePath(new Vector3(0f, 0f, 20f), Vector3.forward);
        var trackMesh = new GameObject("TrackMesh").AddComponent<DynamicTrackMesh>();
        trackMesh.SetPath(path);
        Set(trackMesh, "m_CombineProps", combine);
        Get<List<DynamicTrackMesh.TrackPropsData>>(trackMesh, "m_TrackProps").AddRange(props);
        return trackMesh;
    }

    [Fact]
    public void TheTrackMeshBakesThePropsOfEveryTypeAtTheirPlaces()
    {
        // Sleepers (1 long, 1 apart) and posts (1 long, 3 apart, 1.5 to the right).
        DynamicTrackMesh trackMesh = PropsMesh(false,
            new DynamicTrackMesh.TrackPropsData { m_PropsPrefab = PropPrefab("Sleeper", 1f), m_SpacingOnTrack = 1f },
            new DynamicTrackMesh.TrackPropsData { m_PropsPrefab = PropPrefab("Post", 1f), m_SpacingOnTrack = 3f, m_TrackOffset = new Vector3(1.5f, 0f, 0f) });
        GameObject meshObject = trackMesh.gameObject;

        // The previous path left half a unit of the sleepers' spacing over: the first sleeper comes that much sooner.
        var leftovers = trackMesh.BakeProps(new Dictionary<string, float> { { "Sleeper", 0.5f } });

        var sleepers = new List<Vector3>();
        var posts = new List<Vector3>();
        foreach (TrackProp prop in meshObject.GetComponentsInChildren<TrackProp>(true))
        {
            (prop.name.StartsWith("Sleeper") ? sleepers : posts).Add(prop.transform.position);
        }
        Assert.Equal(10, sleepers.Count);
        for (int i = 0; i < sleepers.Count; i++) Assert.True(Vector3.Distance(new Vector3(0f, 0f, 1.5f + 2f * i), sleepers[i]) < 0.05f, "sleeper " + i + " at " + sleepers[i]);
        Assert.Equal(4, posts.Count);
        for (int i = 0; i < posts.Count; i++) Assert.True(Vector3.Distance(new Vector3(1.5f, 0f, 4f + 4f * i), posts[i]) < 0.05f, "post " + i + " at " + posts[i]);
        Assert.Equal(new[] { "Post", "Sleeper" }, leftovers.Keys.OrderBy(k => k));

        // Baked again, the props are replaced, not added to.
        trackMesh.BakeProps(new Dictionary<string, float>());
        Assert.Equal(9 + 4, meshObject.GetComponentsInChildren<TrackProp>(true).Length);
    }

    [Fact]
    public void CombinedTheBakedPropsOfEveryTypeAreReplacedOnARebakeAndATypeWithNoRoomLeavesNoProp()
    {
        DynamicTrackMesh trackMesh = PropsMesh(true,
            new DynamicTrackMesh.TrackPropsData { m_PropsPrefab = PropPrefab("Sleeper", 1f), m_SpacingOnTrack = 1f },
            new DynamicTrackMesh.TrackPropsData { m_PropsPrefab = PropPrefab("Post", 1f), m_SpacingOnTrack = 3f },
            new DynamicTrackMesh.TrackPropsData { m_PropsPrefab = PropPrefab("Lamp", 1f), m_SpacingOnTrack = 3f, m_StartRatio = 0.8f, m_EndRatio = 0.5f });

        trackMesh.BakeProps(new Dictionary<string, float>());
        trackMesh.BakeProps(new Dictionary<string, float>());

        // One combined container a type, the lamps' empty; the props themselves are all gone into the meshes.
        Transform[] containers = trackMesh.GetComponentsInChildren<Transform>(true).Where(t => t.name.EndsWith("_COMBINED_container")).ToArray();
        Assert.Equal(new[] { "Lamp", "Post", "Sleeper" }, containers.Select(t => t.name.Split('_')[0]).OrderBy(n => n));
        Assert.Equal(0, containers.Single(t => t.name.StartsWith("Lamp")).childCount);
        Assert.DoesNotContain(Object.FindObjectsOfType<TrackProp>(), p => p.name.EndsWith("(Clone)"));
    }
}
