using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Trains: what runs before the race scene and the application services are in. The train itself (TrainController,
// its states, EngineRacingStats, TrainVisual) reads ApplicationServices and GameSceneServices, so its jobs wait for them.
public class TrainTests : EngineTest
{
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }

    [Fact]
    public void InATunnelTheTrainIsLoweredWithAnEaseAndRaisedBackAfter()
    {
        // A train's visual: its follow-target anchor stands 15 units above the rails.
        var visual = new GameObject("TrainVisual");
        var anchor = new GameObject("FollowTarget");
        anchor.transform.SetParent(visual.transform, false);
        anchor.transform.localPosition = new Vector3(0f, 15f, 2f);
        var heightController = visual.AddComponent<TrainHeightController>();
        RaceLayout.Set(heightController, "m_TrainFollowTargetAnchor", anchor.transform);
        heightController.Init();

        // The tunnel's event lowers the train to 9 units over one second, easing out.
        heightController.StartHeightTransition(1f, DG.Tweening.Ease.OutQuad, 9f);
        Frames(15);
        float halfway = anchor.transform.localPosition.y;
        Assert.True(halfway < 15f - 0.75f * 6f + 0.3f && halfway > 9f, "eased out: most of the way down at half time, got " + halfway);
        Frames(20);
        Assert.Equal(9f, anchor.transform.localPosition.y, 3);
        Assert.Equal(2f, anchor.transform.localPosition.z, 3);

        // Out of the tunnel it goes back to its own height.
        heightController.ResetHeightTransition(0.5f, DG.Tweening.Ease.OutQuad);
        Frames(20);
        Assert.Equal(15f, anchor.transform.localPosition.y, 3);
    }
}
