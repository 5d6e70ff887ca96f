using UnityEngine;
using Xunit;

public class TestHomeView : View
{
}

public class TestNextView : View
{
}

public class TestPopupView : View
{
}

public class FlowTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    [Fact]
    public void ActionsOpenViewsPopupsStackCloseAndBackReturn()
    {
        Flow.Initialize("XML/TestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);

        Assert.True(Flow.TriggerAction("GO_TO_NEXT"));
        Assert.False(Flow.TriggerAction("GO_TO_POPUP"));
        EngineHost.Frames(3);
        Assert.Equal("NEXT", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<TestHomeView>());

        Assert.True(Flow.TriggerAction("GO_TO_POPUP"));
        EngineHost.Frames(3);
        Assert.Equal("POPUP", Flow.CurrentView.Key);
        Assert.True(Flow.IsViewOnTheStack("NEXT"));
        Assert.Equal(View.eStateId.FOCUS_LOST, Object.FindObjectOfType<TestNextView>().State);

        Assert.True(Flow.TriggerAction("CLOSE"));
        EngineHost.Frames(3);
        Assert.Equal("NEXT", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<TestPopupView>());

        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Input.ReleaseKey(KeyCode.Escape);
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);
        Assert.Equal("NEXT", Flow.CurrentView.FromViewKey);
    }

    [Fact]
    public void UnknownActionOrViewIsRefused()
    {
        Flow.Initialize("XML/TestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);

        Assert.False(Flow.TriggerAction("GO_TO_NOWHERE"));
        Assert.False(Flow.IsBusy);
        Assert.Equal("HOME", Flow.CurrentView.Key);
    }
}
