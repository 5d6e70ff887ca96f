using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The card collection, the character card, the train preview with its stat panel, and the roster, from the flow.
public class CardsTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    static CardCollectionView OpenCardCollection(string boughtPack = null)
    {
        CardsAndTrackSelectTests.StartToMainMenu(boughtPack);
        var cards = Object.FindObjectOfType<MainMenuView>().GetComponentsInChildren<UIButton>().First(b => b.name == "m_CardsCollectionButton");
        cards.OnButtonFire();
        EngineHost.Wait(1.5f);
        Assert.Equal("CARD_COLLECTION", Flow.CurrentView.Key);
        return Object.FindObjectOfType<CardCollectionView>();
    }

    static bool BackShown(GGTScrollRowItemAnchor anchor)
    {
        return (bool)Scenes.Get(anchor.Card, "m_BackShown");
    }

    [Fact]
    public void CardCollectionShowsTheRosterLockedCardsGoToTheStoreAndANewCardFlipsOnce()
    {
        // James's pack is bought (through the billing stand-in's own test call): his card is new.
        var view = OpenCardCollection(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[GameEnums.eTrainIDs.JAMES]);
        var roster = ApplicationServices.Instance.GameStatusService.TrainCollection.m_Trains;
        var anchors = view.GetComponentsInChildren<GGTScrollRowItemAnchor>(true).Where(a => a.Card != null).ToList();

        // One card a train, unlocked ones first; locked cards and cards not yet flipped show their backs.
        Assert.Equal(roster.Count, anchors.Count);
        Assert.Equal(roster.OrderByDescending(t => t.Unlocked).Select(t => t.TrainID), anchors.Select(a => a.Card.ID));
        var locked = anchors.First(a => !((GGTTrainDataItem)a.DataItem).Unlocked);
        var toFlip = anchors.Single(a => ((GGTTrainDataItem)a.DataItem).CanFlip);
        Assert.Equal(GameEnums.eTrainIDs.JAMES, toFlip.Card.ID);
        Assert.True(BackShown(locked));
        Assert.True(BackShown(toFlip));
        Assert.False(BackShown(anchors.First(a => a.Card.ID == GameEnums.eTrainIDs.LORVOLIA)));

        // Tapping the new card flips it face up, and it stays flipped.
        ((UIButton)Scenes.Get(toFlip, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(4f);
        Assert.False(BackShown(toFlip));
        Assert.False(((GGTTrainDataItem)toFlip.DataItem).CanFlip);
        Assert.Empty(Debug.Errors);

        // Tapping a locked card opens the store at that train's pack.
        ((UIButton)Scenes.Get(locked, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(1f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[locked.Card.ID], ((System.Collections.Generic.Dictionary<string, object>)Scenes.Get(Flow.CurrentView, "m_Parameters"))["SnapToPack"]);
    }

    [Fact]
    public void DraggingTheSliderScrollsTheCardRowsAndDraggingTheRowsMovesTheSlider()
    {
        // The slider takes its finger through the GUI camera (slider laid out at the right of the screen, 600 high).
        CardsAndTrackSelectTests.StartToMainMenu();
        Object.FindObjectOfType<MainMenuView>().GetComponentsInChildren<UIButton>().First(b => b.name == "m_CardsCollectionButton").OnButtonFire();
        EngineHost.Wait(3f);
        var scroller = Object.FindObjectOfType<CardCollectionView>().GetComponentsInChildren<GGTCardScrollController>().Single();
        var slider = (CardCollectionUISlider)Scenes.Get(scroller, "m_UISlider");
        Transform firstRow = ((GGTScrollDataItem)scroller.ScrollItemController.ScrollData.ComponentList[0]).m_GGTScrollRow.transform;
        float top = firstRow.position.y;

        // Down the slider from near its top to near its middle: the rows scroll up, further as the finger goes.
        Vector2 finger = new Vector2(812f, 654f);
        SelectionTests.Finger(finger, TouchPhase.Began, Vector2.zero);
        Assert.Equal(0.95f, slider.CurrentValue, 3);
        float near = firstRow.position.y;
        Assert.True(near > top);
        for (int i = 0; i < 5; i++)
        {
            finger.y -= 60f;
            SelectionTests.Finger(finger, TouchPhase.Moved, new Vector2(0f, -60f));
        }
        SelectionTests.Finger(finger, TouchPhase.Ended, Vector2.zero);
        Assert.Equal(0.45f, slider.CurrentValue, 3);
        float scrolled = firstRow.position.y;
        Assert.True(scrolled > near + 20f);

        // A finger pulling the rows down between two cards brings the slider back up.
        EngineHost.Wait(1f);
        finger = new Vector2(612f, 384f);
        SelectionTests.Finger(finger, TouchPhase.Began, Vector2.zero);
        for (int i = 0; i < 3; i++)
        {
            finger.y -= 40f;
            SelectionTests.Finger(finger, TouchPhase.Moved, new Vector2(0f, -40f));
        }
        Assert.True(firstRow.position.y < scrolled);
        Assert.True(slider.CurrentValue > 0.5f);
        Assert.Empty(Debug.Errors);
    }
}
