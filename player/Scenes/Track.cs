// Each track scene (every scene that GameConstants.TRACK_IDS_TO_SCENE_NAME names), as the plainest level the race
// code needs: the race's services, and the track's utilities holding two lanes side by side, each a closed lap of
// rails with its start and lap events, and the final cameras' dolly tracks. Baked as the editor bakes it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The length of a lap's straights; its turns are 40 units across.
    public const float STRAIGHT = 100f;

    const float TURN = 40f;

    // The lanes lie 60 units apart.
    const float LANE_SPACING = 60f;

    static bool IsTrackScene(string name)
    {
        return GameConstants.TRACK_IDS_TO_SCENE_NAME.ContainsValue(name);
    }

    static void Track(GameObject root)
    {
        UnityEngine.Object.Instantiate(RaceServicesPrefab()).transform.SetParent(root.transform, false);
        RaceUtilities utilities = UnityEngine.Object.Instantiate(RaceUtilitiesPrefab());
        utilities.transform.SetParent(root.transform, false);
        Lanes(utilities, STRAIGHT);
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

    // The level's two lanes, the left one at the track's origin, with straights of the given length.
    public static void Lanes(RaceUtilities utilities, float straight)
    {
        var lanes = (List<RaceLane>)Get(utilities, "m_RaceLanes");
        lanes.Add(Lane(utilities.transform, "Left", Vector3.zero, straight, TURN));
        lanes.Add(Lane(utilities.transform, "Right", new Vector3(0f, 0f, LANE_SPACING), straight, TURN));
        utilities.UpdateInfos();
    }

    // One lane: a closed lap of four paths (a straight along +x, a turn, a straight back, a turn) starting at the
    // lane's origin; the start at its beginning and the lap line half-way along the first straight. Path ids are
    // prefixed by the lane's name. Built inactive, as a scene loads: the paths wake with their ids set.
    public static RaceLane Lane(Transform track, string name, Vector3 origin, float straight, float turn)
    {
        var laneObject = new GameObject(name);
        laneObject.SetActive(false);
        laneObject.transform.SetParent(track, false);
        laneObject.transform.localPosition = origin;
        Transform lane = laneObject.transform;
        Vector3 far = new Vector3(straight, 0f, 0f), farAcross = new Vector3(straight, 0f, turn), across = new Vector3(0f, 0f, turn);
        TrackPath a = Path(lane, name + "A", Anchor(lane, "A0", Vector3.zero, Vector3.left), Anchor(lane, "A1", far, Vector3.right), name + "B");
        TrackPath b = Path(lane, name + "B", Anchor(lane, "B0", far, Vector3.left), Anchor(lane, "B1", farAcross, Vector3.left), name + "C");
        Path(lane, name + "C", Anchor(lane, "C0", farAcross, Vector3.right), Anchor(lane, "C1", across, Vector3.left), name + "D");
        Path(lane, name + "D", Anchor(lane, "D0", across, Vector3.right), Anchor(lane, "D1", Vector3.zero, Vector3.right), name + "A");
        var raceLane = laneObject.AddComponent<RaceLane>();
        Set(raceLane, "m_StartTrackPath", a);
        Set(raceLane, "m_SecondTrackPath", b);
        laneObject.SetActive(true);
        Event(a, 0f, name + "Start", typeof(StartTrackAttachedEventComponent));
        Event(a, 0.5f, name + "Lap", typeof(LapTrackAttachedEventComponent));
        return raceLane;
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
