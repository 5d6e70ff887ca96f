using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// A scroll list laid out in code as a scroller's scene would hold it, driven by a finger and by the scroller's calls.
public class ScrollTests : EngineTest
{
    class SnapRecorder : IObserver
    {
        public readonly List<int> Snapped = new List<int>();

        public void OnNotify(ISubject subject, object args)
        {
            var controller = (ScrollItemController)subject;
            Assert.Equal(ScrollItemController.eNotifyState.ITEM_SNAPPED, args);
            Snapped.Add(controller.ScrollItemReferenceIndex[controller.SelectedIndex]);
        }
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void DragScrollsAndSnapsAndScrollToSelectsAroundTheLoop()
    {
        var camera = new GameObject("GUICamera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        CameraManager.Instance.RegisterCamera("GUICamera", camera);

        // A looping vertical carousel: five items 2 units tall, shown between y = 3 and y = -3, centred at 0.
        var scroller = new GameObject("Scroller");
        var controller = scroller.AddComponent<GGTScrollItemController>();
        var data = Child(scroller, "ScrollData", Vector3.zero).AddComponent<ScrollData>();
        var items = new GameObject[5];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = Child(data.gameObject, "Item" + i, Vector3.zero);
            items[i].AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.1f);
            items[i].AddComponent<ScrollDataItem>().ItemId = "ABCDE".Substring(i, 1);
        }
        RaceLayout.Set(controller, "m_ScrollData", data);
        RaceLayout.Set(controller, "m_CenterPoint", Child(scroller, "Center", Vector3.zero).transform);
        RaceLayout.Set(controller, "m_BeginClippingPoint", Child(scroller, "Begin", new Vector3(0f, 3f, 0f)).transform);
        RaceLayout.Set(controller, "m_EndClippingPoint", Child(scroller, "End", new Vector3(0f, -3f, 0f)).transform);
        RaceLayout.Set(controller, "m_IsVertical", true);
        RaceLayout.Set(controller, "m_IsLoop", true);
        RaceLayout.Set(controller, "m_ScrollVelocity", 6f);
        var touchArea = Child(scroller, "TouchArea", new Vector3(0f, 0f, 1f));
        touchArea.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 0.1f);
        RaceLayout.Set(touchArea.AddComponent<ScrollTouchController>(), "m_ScrollItemController", controller);
        var recorder = new SnapRecorder();
        controller.RegisterObserver(recorder);

        EngineHost.Frame();
        // Laid out from the begin point: A at 2, B centred, C at -2; E wraps round above A; D and E are clipped.
        Assert.Equal(1, controller.ScrollItemReferenceIndex[controller.SelectedIndex]);
        Assert.Equal(2f, items[0].transform.position.y, 3);
        Assert.Equal(0f, items[1].transform.position.y, 3);
        Assert.Equal(-2f, items[2].transform.position.y, 3);
        Assert.Equal(4f, items[4].transform.position.y, 3);
        Assert.False(items[3].activeSelf);
        Assert.False(items[4].activeSelf);

        // A finger drags the list up 1.4 units: the items follow it; lifted, the list settles on C, the nearest.
        Vector2 finger = camera.WorldToScreenPoint(Vector3.zero);
        Vector2 step = (Vector2)camera.WorldToScreenPoint(new Vector3(0f, 0.7f, 0f)) - finger;
        Input.AddTouch(0, finger, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        for (int i = 0; i < 2; i++)
        {
            finger += step;
            Input.AddTouch(0, finger, TouchPhase.Moved, step);
            EngineHost.Frame();
        }
        Assert.Equal(1.4f, items[1].transform.position.y, 3);
        Assert.Equal(-0.6f, items[2].transform.position.y, 3);
        Input.AddTouch(0, finger, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
        Assert.Empty(recorder.Snapped);
        EngineHost.Wait(0.2f);
        Assert.Equal(new[] { 2 }, recorder.Snapped);
        Assert.Equal(0f, items[2].transform.position.y, 3);
        Assert.True(items[3].activeSelf);

        // ScrollTo by id glides back to A, two items the short way, and tells the observers once it is there.
        controller.ScrollTo(controller.ScrollVelocity, "A", true, false);
        EngineHost.Wait(0.4f);
        Assert.Equal(new[] { 2 }, recorder.Snapped);
        EngineHost.Wait(0.4f);
        Assert.Equal(new[] { 2, 0 }, recorder.Snapped);
        Assert.Equal(0f, items[0].transform.position.y, 3);

        // Previous from the first item loops round to E, which comes in above A; next goes back to A.
        controller.ScrollToPrevious();
        EngineHost.Wait(0.5f);
        Assert.Equal(new[] { 2, 0, 4 }, recorder.Snapped);
        Assert.Equal(0f, items[4].transform.position.y, 3);
        Assert.Equal(-2f, items[0].transform.position.y, 3);
        Assert.Equal(2f, items[3].transform.position.y, 3);
        controller.ScrollToNext();
        EngineHost.Wait(0.5f);
        Assert.Equal(new[] { 2, 0, 4, 0 }, recorder.Snapped);
        Assert.Equal(0f, items[0].transform.position.y, 3);
    }
}
