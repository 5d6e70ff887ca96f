using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TouchRecorder : MonoBehaviour, ITouchable
{
    public static readonly List<string> Log = new List<string>();
    public TouchableComponent Touchable;

    public void Register(TouchHandler.Priority priority)
    {
        Touchable = new TouchableComponent(this, true);
        Touchable.RegisterTouchComponent(priority);
    }

    public bool OnTouchBegan(TouchEvent evt) { Log.Add(name); return true; }
    public void OnTouchMoved(TouchEvent evt) { }
    public void OnTouchEnded(TouchEvent evt) { }
}

public class TouchTests : EngineTest
{
    readonly Camera m_Camera;

    public TouchTests()
    {
        TouchRecorder.Log.Clear();
        m_Camera = new GameObject("Camera").AddComponent<Camera>();
        m_Camera.orthographic = true;
        m_Camera.transform.position = new Vector3(0f, 0f, -10f);
    }

    static T Touchable<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    void Tap(Vector3 worldPosition)
    {
        Vector2 point = m_Camera.WorldToScreenPoint(worldPosition);
        Input.AddTouch(0, point, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(0, point, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
    }

    [Fact]
    public void TapGoesToHighestPriorityAndSwallowingStopsIt()
    {
        var back = Touchable<TouchRecorder>("back", Vector3.zero);
        var front = Touchable<TouchRecorder>("front", new Vector3(0f, 0f, 1f));
        back.Register(TouchHandler.Priority.Low);
        front.Register(TouchHandler.Priority.Interface);

        Tap(Vector3.zero);
        Assert.Equal(new[] { "front" }, TouchRecorder.Log);

        front.Touchable.getTouchHandler().m_swallowsTouches = false;
        Tap(Vector3.zero);
        Assert.Equal(new[] { "front", "front", "back" }, TouchRecorder.Log);

        TouchManager.Instance.IsHandlingTouches = false;
        Tap(Vector3.zero);
        Assert.Equal(3, TouchRecorder.Log.Count);
    }

    [Fact]
    public void ActionButtonTriggersItsFlowAction()
    {
        FlowManager.Instance.Initialize("XML/TestFlow", "HOME");
        FlowManager.Instance.Launch();
        EngineHost.Frames(3);
        var button = Touchable<ActionUIButton>("Play", new Vector3(2f, 1f, 0f));
        button.m_ActionKey = "GO_TO_NEXT";

        Tap(new Vector3(3f, 3f, 0f));
        EngineHost.Frames(3);
        Assert.Equal("HOME", FlowManager.Instance.CurrentView.Key);

        Tap(new Vector3(2f, 1f, 0f));
        EngineHost.Frames(3);
        Assert.Equal("NEXT", FlowManager.Instance.CurrentView.Key);
    }
}
