// Each track scene (every scene that GameConstants.TRACK_IDS_TO_SCENE_NAME names), as the plainest level the race
// code needs: the race's services, and the track's utilities holding two lanes, each a closed lap of rails with its
// start and its lap line, the fly-by and the final cameras' dolly tracks. Baked as the editor bakes it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The side of a lane's square lap: long enough for a race to outlast the delay before the first boost
    // (EngineRacingStats.DEFAULT_FIRST_TIME_BOOST_DELAY), as a track's laps do.
    public const float SIDE = 400f;

    static bool IsTrackScene(string name)
    {
        return GameConstants.TRACK_IDS_TO_SCENE_NAME.ContainsValue(name);
    }

    static void Track(GameObject root)
    {
        UnityEngine.Object.Instantiate(RaceServicesPrefab()).transform.SetParent(root.transform, false);
        RaceUtilities utilities = UnityEngine.Object.Instantiate(RaceUtilitiesPrefab());
        utilities.transform.SetParent(root.transform, false);
        Level(utilities, SIDE);
    }

    // The track's utilities prefab (made once): the fly-by, two segments each a 3-second dolly ride; the final and
    // the fly-by's cameras run along a dolly track.
    public static RaceUtilities RaceUtilitiesPrefab()
    {
        var utilities = Resources.Load<RaceUtilities>("RaceUtilities");
        var segments = (List<RacePreviewCameraSegment>)Get(utilities, "m_RacePreviewCameraSegments");
        if (segments.Count > 0) return utilities;
        for (int i = 0; i < 2; i++)
        {
            var segmentObject = new GameObject("PreviewSegment" + i);
            segmentObject.transform.SetParent(utilities.transform, false);
            var dolly = segmentObject.AddComponent<TimeBasedDollyCameraController>();
            Set(dolly, "m_Duration", 3f);
            Set(dolly, "m_CinemachineVirtualCamera", segmentObject.AddComponent<Cinemachine.CinemachineVirtualCamera>());
            var segment = segmentObject.AddComponent<RacePreviewCameraSegment>();
            Set(segment, "m_TimeBasedDollyCameraController", dolly);
            segments.Add(segment);
        }
        foreach (TimeBasedDollyCameraController dolly in utilities.GetComponentsInChildren<TimeBasedDollyCameraController>(true))
        {
            var virtualCamera = (Cinemachine.CinemachineVirtualCamera)Get(dolly, "m_CinemachineVirtualCamera");
            virtualCamera.gameObject.AddComponent<Cinemachine.CinemachineTrackedDolly>().m_Path = virtualCamera.gameObject.AddComponent<Cinemachine.CinemachinePath>();
        }
        return utilities;
    }

    // The level: its two lanes each way round (every track can be raced reversed), each with its lap line half-way
    // along its first path.
    public static void Level(RaceUtilities utilities, float side)
    {
        foreach (bool reversed in new[] { false, true })
        {
            foreach (RaceLane lane in Lanes(utilities, side, reversed))
            {
                Event(lane.GetComponentInChildren<TrackPath>(), 0.5f, lane.name + "Lap", typeof(LapTrackAttachedEventComponent));
            }
        }
        utilities.UpdateInfos();
    }

    // The two lanes, alike: the left one at the track's origin, the right one 20 units beside it.
    public static List<RaceLane> Lanes(RaceUtilities utilities, float side, bool reversed = false)
    {
        var lanes = (List<RaceLane>)Get(utilities, reversed ? "m_ReversedRaceLanes" : "m_RaceLanes");
        string prefix = reversed ? "Reversed" : "";
        lanes.Add(Lane(utilities.transform, prefix + "L", Vector3.zero, side, reversed));
        lanes.Add(Lane(utilities.transform, prefix + "R", new Vector3(-side - 20f, 0f, 0f), side, reversed));
        utilities.UpdateInfos();
        return lanes;
    }

    // One lane: a square loop of four straight paths of the given side, starting at the lane's origin going +z (or,
    // reversed, at its far corner going the other way round); its start a tenth along the first. Ids are prefixed by
    // the lane's name. Built inactive, as a scene loads: the paths wake with their ids set.
    public static RaceLane Lane(Transform track, string name, Vector3 origin, float side, bool reversed = false)
    {
        var laneObject = new GameObject(name);
        laneObject.SetActive(false);
        laneObject.transform.SetParent(track, false);
        laneObject.transform.localPosition = origin;
        Vector3[] corners = { Vector3.zero, new Vector3(0f, 0f, side), new Vector3(side, 0f, side), new Vector3(side, 0f, 0f) };
        if (reversed)
        {
            Array.Reverse(corners);
        }
        var paths = new List<TrackPath>();
        for (int i = 0; i < 4; i++)
        {
            Vector3 from = corners[i], to = corners[(i + 1) % 4];
            Vector3 direction = (to - from).normalized;
            paths.Add(Path(laneObject.transform, name + i,
                Anchor(laneObject.transform, name + "Start" + i, from, -direction),
                Anchor(laneObject.transform, name + "End" + i, to, direction),
                name + ((i + 1) % 4), name + ((i + 3) % 4)));
        }
        var lane = laneObject.AddComponent<RaceLane>();
        Set(lane, "m_StartTrackPath", paths[0]);
        Set(lane, "m_SecondTrackPath", paths[1]);
        laneObject.SetActive(true);
        Event(paths[0], 0.1f, name + "Start", typeof(StartTrackAttachedEventComponent));
        return lane;
    }

    // A rail's end: its position, facing away from the rail.
    public static TrackAnchor Anchor(Transform parent, string name, Vector3 position, Vector3 outward)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.LookRotation(outward);
        var anchor = go.AddComponent<TrackAnchor>();
        anchor.m_AnchorPosition = go.transform;
        return anchor;
    }

    // A rail between two anchors, with the ids of the paths it leads on to.
    public static TrackPath Path(Transform parent, string id, TrackAnchor start, TrackAnchor end, params string[] connectingPaths)
    {
        var go = new GameObject("Path" + id);
        go.transform.SetParent(parent, false);
        var path = go.AddComponent<TrackPath>();
        path.m_Id = id;
        path.m_StartAnchor = start;
        path.m_EndAnchor = end;
        path.m_ConnectingPaths.AddRange(connectingPaths);
        return path;
    }

    // An event at a ratio on a path holding the given components (made as children of the event).
    public static TrackAttachedEvent Event(TrackPath path, float ratio, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(path.transform, false);
        var trackEvent = go.AddComponent<TrackAttachedEvent>();
        trackEvent.m_TrackPath = path;
        trackEvent.m_RatioOnPath = ratio;
        var list = (List<TrackAttachedEventComponent>)Get(trackEvent, "m_TrackAttachedEventComponents");
        foreach (Type type in components)
        {
            var child = new GameObject(type.Name);
            child.transform.SetParent(go.transform, false);
            list.Add((TrackAttachedEventComponent)child.AddComponent(type));
        }
        go.SetActive(true);
        return trackEvent;
    }
}
