using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Camera3D;
using UnityEngine;
using Xunit;

// The mission map's touch camera and the GUI's fit to the screen, laid out in code as their scenes would hold them.
public class CameraTests : EngineTest
{
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    static T State<T>(GameObject context, string name, string id) where T : CameraState
    {
        var state = Child(context, name, Vector3.zero).AddComponent<T>();
        state.m_CameraStateId = id;
        return state;
    }

    static void Touch(TouchPhase phase, params Vector2[] fingers)
    {
        for (int i = 0; i < fingers.Length; i++) Input.AddTouch(i, fingers[i], phase, Vector2.zero);
        EngineHost.Frame();
    }

    // One finger down, slid left by the given step a frame for the given number of frames, then lifted.
    static void SlideLeft(ref Vector2 finger, int moves, float step)
    {
        Touch(TouchPhase.Began, finger);
        for (int i = 0; i < moves; i++)
        {
            finger.x -= step;
            Touch(TouchPhase.Moved, finger);
        }
        Touch(TouchPhase.Ended, finger);
    }

    [Fact]
    public void MapCameraDragPansWithinBoundsWithInertiaAndPinchZoomsOutAndBackIn()
    {
        // The rig: the camera (registered as the main camera, so touches are cast through it), the manager, and the
        // context with its states. The drag state's collider is the ground the fingers touch; the boundaries box
        // holds the camera's positions, x in [-30, 30] and z in [-60, -20].
        var rig = new GameObject("MapCamera");
        rig.SetActive(false);
        var cameraObject = Child(rig, "Camera", new Vector3(0f, 80f, -80f));
        cameraObject.AddComponent<ManagedCamera>().m_CameraName = "MainCamera";
        var camera = cameraObject.GetComponent<Camera>();
        var context = Child(rig, "Context", Vector3.zero).AddComponent<CameraContext>();
        var manager = rig.AddComponent<Camera3DManager>();
        RaceLayout.Set(manager, "m_Camera", camera);
        RaceLayout.Set(manager, "m_CameraContext", context);

        var moveTo = State<MoveToState>(context.gameObject, "MoveTo", eStateId.MOVE_TO_STATE);
        moveTo.CameraTarget = new CameraTarget
        {
            m_TargetPosition = Child(rig, "MapView", new Vector3(0f, 50f, -40f)),
            m_TargetLookAt = Child(rig, "MapCentre", new Vector3(0f, 10f, 0f))
        };
        var drag = State<DragState>(context.gameObject, "Drag", eStateId.DRAG_STATE);
        drag.transform.position = new Vector3(0f, 10f, 0f);
        drag.gameObject.AddComponent<BoxCollider>().size = new Vector3(2000f, 1f, 2000f);
        var boundaries = Child(rig, "Boundaries", new Vector3(0f, 50f, -40f)).AddComponent<BoxCollider>();
        boundaries.size = new Vector3(60f, 1f, 40f);
        RaceLayout.Set(drag, "m_CameraBoundaries", boundaries);
        var zoomOut = State<ZoomOutState>(context.gameObject, "ZoomOut", eStateId.ZOOM_OUT_STATE);
        RaceLayout.Set(zoomOut, "m_ZoomOutPosition", Child(rig, "Overview", new Vector3(0f, 150f, -100f)));
        RaceLayout.Set(zoomOut, "m_ZoomOutLookAtTarget", Child(rig, "OverviewCentre", new Vector3(0f, 0f, -20f)));
        // Pinched back in, the camera follows the player's train marker, 60 units back along a 45-degree look.
        var follow = State<FollowState>(context.gameObject, "Follow", eStateId.FOLLOW_STATE);
        var marker = Child(rig, "TrainMarker", new Vector3(10f, 0f, 10f));
        follow.Target = marker;
        RaceLayout.Set(follow, "m_FollowRotation", new Vector3(45f, 0f, 0f));
        RaceLayout.Set(follow, "m_FollowDistance", 60f);
        rig.SetActive(true);
        EngineHost.Frame();

        // The map opens on its view, then hands the camera to the player's fingers.
        context.SetCurrentState(eStateId.MOVE_TO_STATE);
        EngineHost.Wait(5f);
        Assert.True(Vector3.Distance(camera.transform.position, new Vector3(0f, 50f, -40f)) < 0.01f, "camera at " + camera.transform.position);
        context.SetCurrentState(eStateId.DRAG_STATE);

        // A finger slides left: the map follows it, so the camera pans right; let go, it glides on, slows and stops.
        var finger = new Vector2(512f, 384f);
        SlideLeft(ref finger, 3, 20f);
        float released = manager.CameraPositionTarget.x;
        Assert.True(released > 3f, "dragged to " + released);
        EngineHost.Frames(2);
        float gliding = manager.CameraPositionTarget.x;
        Assert.True(gliding > released + 1f, "glided from " + released + " to " + gliding);
        EngineHost.Frames(30);
        float stopped = manager.CameraPositionTarget.x;
        Assert.True(stopped > gliding && stopped < 20f, "stopped at " + stopped);
        EngineHost.Frames(10);
        Assert.Equal(stopped, manager.CameraPositionTarget.x);
        EngineHost.Wait(3f);
        Assert.True(Mathf.Abs(camera.transform.position.x - stopped) < 0.01f, "camera at " + camera.transform.position);

        // A tap while it glides stops it there.
        SlideLeft(ref finger, 2, 10f);
        EngineHost.Frames(2);
        Touch(TouchPhase.Began, finger);
        Touch(TouchPhase.Ended, finger);
        float tapped = manager.CameraPositionTarget.x;
        EngineHost.Frames(10);
        Assert.Equal(tapped, manager.CameraPositionTarget.x);

        // A long drag on: the camera stops at the edge of its bounds.
        SlideLeft(ref finger, 20, 30f);
        EngineHost.Wait(3f);
        Assert.InRange(manager.CameraPositionTarget.x, 27f, 30f);
        Assert.Equal(-40f, manager.CameraPositionTarget.z, 3);

        // Two fingers pinch in: the camera zooms out to the overview, and the game hears of it.
        var events = new List<GameEvent>();
        GameEvents.GameEventHandler listener = (gameEvent, sender, data) => events.Add(gameEvent);
        GameEvents.OnGameEvent += listener;
        try
        {
            Touch(TouchPhase.Began, new Vector2(312f, 384f), new Vector2(712f, 384f));
            Touch(TouchPhase.Moved, new Vector2(412f, 384f), new Vector2(612f, 384f));
            Touch(TouchPhase.Ended, new Vector2(412f, 384f), new Vector2(612f, 384f));
        }
        finally
        {
            GameEvents.OnGameEvent -= listener;
        }
        Assert.Same(zoomOut, context.CurrentState);
        Assert.Contains(GameEvent.OnZoomOut, events);
        Assert.DoesNotContain(GameEvent.OnZoomIn, events);
        EngineHost.Wait(10f);
        Assert.True(Vector3.Distance(camera.transform.position, new Vector3(0f, 150f, -100f)) < 0.01f, "camera at " + camera.transform.position);
        Vector3 toCentre = (new Vector3(0f, 0f, -20f) - camera.transform.position).normalized;
        Assert.True(Vector3.Dot(camera.transform.forward, toCentre) > 0.999f, "camera faces " + camera.transform.forward);

        // Two fingers spread apart: the camera zooms back in on the train, and the game hears of it.
        events.Clear();
        GameEvents.OnGameEvent += listener;
        try
        {
            Touch(TouchPhase.Began, new Vector2(412f, 384f), new Vector2(612f, 384f));
            Touch(TouchPhase.Moved, new Vector2(312f, 384f), new Vector2(712f, 384f));
            Touch(TouchPhase.Ended, new Vector2(312f, 384f), new Vector2(712f, 384f));
        }
        finally
        {
            GameEvents.OnGameEvent -= listener;
        }
        Assert.Same(follow, context.CurrentState);
        Assert.Contains(GameEvent.OnZoomIn, events);
        EngineHost.Wait(10f);
        Vector3 followPosition = new Vector3(10f, 0f, 10f) - Quaternion.Euler(45f, 0f, 0f) * Vector3.forward * 60f;
        Assert.True(Vector3.Distance(camera.transform.position, followPosition) < 0.01f, "camera at " + camera.transform.position);
        Vector3 toMarker = (marker.transform.position - camera.transform.position).normalized;
        Assert.True(Vector3.Dot(camera.transform.forward, toMarker) > 0.999f, "camera faces " + camera.transform.forward);

        // The train moves on the map: the camera goes with it.
        marker.transform.position += new Vector3(20f, 0f, 0f);
        EngineHost.Wait(5f);
        Assert.True(Vector3.Distance(camera.transform.position, followPosition + new Vector3(20f, 0f, 0f)) < 0.01f, "camera at " + camera.transform.position);

        // Three fingers down and the first lifted: the other two pinch the camera out again.
        Touch(TouchPhase.Began, new Vector2(312f, 384f), new Vector2(512f, 384f), new Vector2(712f, 384f));
        Input.AddTouch(0, new Vector2(312f, 384f), TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(1, new Vector2(550f, 384f), TouchPhase.Moved, Vector2.zero);
        Input.AddTouch(2, new Vector2(650f, 384f), TouchPhase.Moved, Vector2.zero);
        EngineHost.Frame();
        Assert.Same(zoomOut, context.CurrentState);
    }

    [Fact]
    public void GuiAnchoredToScreenEdgesStaysThereScalesByDeviceRatioAndCanvasesGoToTheGuiCamera()
    {
        // The GUI camera shows 768 GUI units high, however wide the screen is.
        var guiCamera = new GameObject("GUICamera");
        guiCamera.SetActive(false);
        guiCamera.AddComponent<ManagedCamera>().m_CameraName = "GUICamera";
        guiCamera.GetComponent<Camera>().orthographic = true;
        guiCamera.GetComponent<Camera>().orthographicSize = 384f;
        guiCamera.SetActive(true);

        // Two buttons laid out for 1024 x 768, 50 units in from the top corners, anchored to their edges.
        var buttons = new List<Transform>();
        foreach (float x in new[] { -462f, 462f })
        {
            var button = new GameObject(x < 0f ? "Score" : "Pause");
            button.SetActive(false);
            button.transform.localPosition = new Vector3(x, 334f, 0f);
            button.AddComponent<RepositionToResizeCam>().m_UseAbsolutePosition = true;
            button.SetActive(true);
            buttons.Add(button.transform);
        }

        // On a 16:9 phone the screen is 1365.3 units wide: the buttons stay 50 in from its corners; back on a
        // 4:3 tablet they are where they were laid out.
        Screen.SetResolution(1920, 1080, true);
        EngineHost.Frame();
        float halfWidth = 768f * 1920f / 1080f / 2f;
        Assert.Equal(-(halfWidth - 50f), buttons[0].localPosition.x, 2);
        Assert.Equal(halfWidth - 50f, buttons[1].localPosition.x, 2);
        Assert.Equal(334f, buttons[1].localPosition.y, 2);
        Screen.SetResolution(2048, 1536, true);
        EngineHost.Frame();
        Assert.Equal(-462f, buttons[0].localPosition.x, 2);
        Assert.Equal(462f, buttons[1].localPosition.x, 2);

        // A panel scaled per screen ratio takes the scale listed for the device's.
        Screen.SetResolution(2436, 1125, true);
        Assert.Equal(Vector3.one * 0.8f, ScaledPanel().localScale);
        Screen.SetResolution(2048, 1536, true);
        Assert.Equal(Vector3.one * 1.2f, ScaledPanel().localScale);

        // A UI canvas set up for the GUI camera is drawn by it, in the camera's space.
        var canvasObject = new GameObject("HUDCanvas");
        canvasObject.SetActive(false);
        var setup = canvasObject.AddComponent<RalvoRo.BelnoTraCanvasSetup>();
        RaceLayout.Set(setup, "m_CameraToAttachTo", eCameraTypes.GUI);
        canvasObject.SetActive(true);
        var canvas = canvasObject.GetComponent<Canvas>();
        Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
        Assert.Same(guiCamera.GetComponent<Camera>(), canvas.worldCamera);
    }

    // A panel whose Inspector lists a scale of 1.2 for iPads and 0.8 for the iPhone X, made as its scene loads.
    static Transform ScaledPanel()
    {
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        var scaler = panel.AddComponent<GGTScaleByDeviceRatio>();
        var field = typeof(GGTScaleByDeviceRatio).GetField("m_ScaleByRatios", BindingFlags.Instance | BindingFlags.NonPublic);
        var list = (IList)Activator.CreateInstance(field.FieldType);
        var itemType = field.FieldType.GetGenericArguments()[0];
        foreach (var entry in new[] { (GameEnums.eScreenRatio.iPad_4_3, 1.2f), (GameEnums.eScreenRatio.iPhone_X, 0.8f) })
        {
            var item = Activator.CreateInstance(itemType);
            RaceLayout.Set(item, "ScreenRatio", entry.Item1);
            RaceLayout.Set(item, "Scale", entry.Item2);
            list.Add(item);
        }
        field.SetValue(scaler, list);
        panel.SetActive(true);
        return panel.transform;
    }
}
