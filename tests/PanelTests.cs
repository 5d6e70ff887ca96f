using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PanelTests : EngineTest
{
    class SlidingPanel : EliteUIPanel
    {
        public Vector3 HiddenOffset { set { m_HiddenPositionDiff = value; } }
    }

    [Fact]
    public void PanelSlidesOutAndInAndCallsBackWhenDone()
    {
        var panel = new GameObject("Panel").AddComponent<SlidingPanel>();
        panel.HiddenOffset = new Vector3(0f, -10f, 0f);
        var calls = new List<bool>();
        panel.OnCompleteCallback += (isHidden, p) => calls.Add(isHidden);

        panel.Hide(0.5f);
        Assert.Equal(EliteUIPanel.ePanelStatus.HIDING, panel.CurrentStatus);
        EngineHost.Wait(0.6f);
        Assert.Equal(EliteUIPanel.ePanelStatus.HIDDEN, panel.CurrentStatus);
        Assert.Equal(-10f, panel.transform.localPosition.y, 3);

        panel.Hide(0.5f);
        panel.Show(0.5f, false, false);
        EngineHost.Wait(0.6f);
        Assert.Equal(EliteUIPanel.ePanelStatus.SHOWN, panel.CurrentStatus);
        Assert.Equal(0f, panel.transform.localPosition.y, 3);
        Assert.Equal(new[] { true }, calls);
    }
}
