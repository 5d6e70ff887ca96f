using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContainerTests : EngineTest
{
    [Fact]
    public void DelayedCallsFireOnTimeThroughTheUpdateRunnerUnlessCancelled()
    {
        var fired = new List<string>();
        DelayCall.ByOneFrame(() => fired.Add("frame"));
        DelayCall.BySeconds(2f, () => fired.Add("two"));
        int byId = DelayCall.BySeconds(1f, () => fired.Add("by id"));
        DelayCall.BySeconds(1f, () => fired.Add("by tag"), "tagged");

        Assert.True(DelayCall.CancelWithID(byId));
        Assert.True(DelayCall.CancelWithTag("tagged"));
        EngineHost.Frames(2);
        Assert.Equal(new[] { "frame" }, fired);

        EngineHost.Wait(1.8f);
        Assert.DoesNotContain("two", fired);
        EngineHost.Wait(0.2f);
        Assert.Equal(new[] { "frame", "two" }, fired);
        Assert.False(DelayCall.CancelWithID(byId));
    }

    [Fact]
    public void TypeSafeEnumValuesAndNamesRoundTrip()
    {
        Assert.Equal("RACING", (string)eRaceStateId.RACING);
        var state = TypeSafeEnum.CastedImplicitOperator<eRaceStateId>("PREVIEW");
        Assert.Same(eRaceStateId.PREVIEW, state);
        Assert.Equal(6, state.Values.Count);
        Assert.Throws<System.InvalidCastException>(() => TypeSafeEnum.CastedImplicitOperator<eRaceStateId>("FLYING"));
    }

    [Fact]
    public void FixedSizedQueueDropsItsOldestItems()
    {
        var queue = new FixedSizedQueue<int>(3);
        for (int i = 1; i <= 5; i++) queue.Enqueue(i);
        Assert.Equal(new[] { 3, 4, 5 }, queue.ToArray());

        queue.Limit = 2;
        Assert.Equal(new[] { 4, 5 }, queue.ToArray());
    }

    [Fact]
    public void ShuffleBagDrawsEachEntryAsOftenAsItsWeightPerBag()
    {
        var bag = new ProbabilityShuffleBag<string>(new List<string> { "common", "common", "common", "rare" });
        var draws = Enumerable.Range(0, 8).Select(_ => bag.GetNext()).ToList();

        Assert.Equal(3, draws.Take(4).Count(d => d == "common"));
        Assert.Equal(1, draws.Skip(4).Count(d => d == "rare"));
    }
}
