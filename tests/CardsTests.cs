using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// What a scroller's scene holds and the filler can't give (shared references, lists, clipping points, row anchors),
// laid out in code as the scene would hold it, as each scene is made and before its view is told it is loaded.
static class ScrollerScene
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // The boot scene as the player builds it; each scene loaded after it is laid out.
    public static void BootToTheFlow()
    {
        EngineHost.Boot("Boot", BootScene.Build);
        LayOutEachScene();
    }

    public static void LayOutEachScene()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // The services' scene data: the ramp texture of each card evolution.
            var ramps = new List<CharactersService.CardEvolutionTextureMap>();
            foreach (CharacterCard.eCharacterEvolution evolution in Enum.GetValues(typeof(CharacterCard.eCharacterEvolution)))
            {
                var ramp = new CharactersService.CardEvolutionTextureMap();
                Set(ramp, "m_Evolution", evolution);
                Set(ramp, "m_EvolutionRampTexturePath", "Textures/CardRamps/" + evolution);
                ramps.Add(ramp);
            }
            if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.CharactersService != null)
            {
                Set(ApplicationServices.Instance.CharactersService, "m_CardEvolutionTextureMap", ramps);
            }
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                foreach (var scroller in root.GetComponentsInChildren<GGTBaseScrollController>(true)) LayOut(scroller);
            }
        };
    }

    public static object Get(object target, string field)
    {
        return Field(target, field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    static FieldInfo Field(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, Any);
            if (info != null) return info;
        }
        throw new ArgumentException(field);
    }

    static void LayOut(GGTBaseScrollController scroller)
    {
        if (scroller is GGTTrackScrollController)
        {
            // The track select scene's scroller is set up as a track collection.
            Set(scroller, "m_ScrollerType", GGTBaseScrollController.eScrollerTypes.TRACK_COLLECTION);
        }
        else if (scroller is GGTCardScrollController)
        {
            // The card collection scene's scroller is set up as a card collection, with its slider.
            Set(scroller, "m_ScrollerType", GGTBaseScrollController.eScrollerTypes.CARD_COLLECTION);
        }
        var type = (GGTBaseScrollController.eScrollerTypes)Get(scroller, "m_ScrollerType");
        bool vertical = type == GGTBaseScrollController.eScrollerTypes.CARD_COLLECTION;
        var items = (GGTScrollItemController)Get(scroller, "m_ScrollItemController");
        var data = (ScrollData)Get(scroller, "m_ScrollData");
        Set(items, "m_ScrollData", data);
        Set(items, "m_IsVertical", vertical);
        Set(items, "m_ScrollVelocity", 20f);
        Set(items, "m_IsLoop", !vertical);
        Vector3 axis = vertical ? Vector3.down : Vector3.right;
        ((Transform)Get(items, "m_BeginClippingPoint")).position = -axis * 6f;
        ((Transform)Get(items, "m_EndClippingPoint")).position = axis * 6f;
        ((Transform)Get(items, "m_CenterPoint")).position = Vector3.zero;
        var touch = (ScrollTouchController)Get(scroller, "m_ScrollTouchController");
        Object.DestroyImmediate(((Component)Get(touch, "m_ScrollItemController")).gameObject);
        Set(touch, "m_ScrollItemController", items);
        touch.gameObject.AddComponent<BoxCollider>().size = new Vector3(12f, 12f, 0.1f);
        // The card collection's slider runs up and down at the right of the screen.
        var slider = (CardCollectionUISlider)Get(scroller, "m_UISlider");
        if (vertical && slider != null)
        {
            slider.m_IsHorizontal = false;
            slider.transform.position = new Vector3(300f, 0f, 10f);
            slider.GetComponent<BoxCollider>().size = new Vector3(40f, 600f, 1f);
        }

        // The row prefab: its own scroll item, its size, one anchor per card with the anchor's click button.
        var row = (GGTScrollRow)Get(scroller, "m_ScrollRowPrefab");
        var rowItem = row.gameObject.AddComponent<GGTScrollDataItem>();
        rowItem.m_GGTScrollRow = row;
        Object.DestroyImmediate(row.m_scrollDataItem.gameObject);
        row.m_scrollDataItem = rowItem;
        var rowCollider = (BoxCollider)Get(scroller, "m_ScrollRowCollider");
        rowCollider.size = new Vector3(vertical ? 12f : 4f, vertical ? 4f : 12f, 0.1f);
        row.gameObject.AddComponent<BoxCollider>().size = rowCollider.size;
        var anchors = (List<GGTScrollRowItemAnchor>)Get(row, "m_Anchors");
        int perRow = (int)Get(scroller, "m_ItemsPerRow");
        for (int i = 0; i < perRow; i++)
        {
            var anchor = new GameObject("Anchor" + i);
            anchor.transform.SetParent(row.transform, false);
            anchor.transform.localPosition = new Vector3((i - (perRow - 1) / 2f) * 4f, 0f, 0f);
            var button = new GameObject("m_ItemClickButton").AddComponent<UIButton>();
            button.transform.SetParent(anchor.transform, false);
            var anchorComponent = anchor.AddComponent<GGTScrollRowItemAnchor>();
            Set(anchorComponent, "m_ItemClickButton", button);
            anchors.Add(anchorComponent);
        }
        var trackCard = (TrackCard)Get(row, "m_TrackCard");
        if (type != GGTBaseScrollController.eScrollerTypes.TRACK_COLLECTION)
        {
            // A row of character cards holds no track card.
            Set(trackCard, "m_TrackImage", trackCard.gameObject.AddComponent<MeshRenderer>());
            Object.DestroyImmediate(trackCard.gameObject);
            Set(row, "m_TrackCard", null);
        }
        else
        {
            // A row of track cards holds no character card; the track card's image, title and name renderers.
            Set(row, "m_ChrCardPrefab", null);
            foreach (string part in new[] { "m_TrackImage", "m_TitleRenderer", "m_TrackNameRenderer" })
            {
                var renderer = new GameObject(part).AddComponent<MeshRenderer>();
                renderer.transform.SetParent(trackCard.transform, false);
                Set(trackCard, part, renderer);
            }
            foreach (string part in new[] { "m_BorderMaterial", "m_TitleMaterial", "m_MetalMaterial" })
            {
                Set(trackCard, part, new Material());
            }
            var video = new GameObject("m_TrackSelectionVideoController").AddComponent<TrackSelectionVideoController>();
            video.transform.SetParent(trackCard.transform, false);
            var videoRenderer = new GameObject("m_VideoRenderer").AddComponent<MeshRenderer>();
            videoRenderer.transform.SetParent(video.transform, false);
            Set(video, "m_VideoRenderer", videoRenderer);
            Set(video, "m_VideoRendererGameObject", videoRenderer.gameObject);
            Set(trackCard, "m_TrackSelectionVideoController", video);
            var reversed = new GameObject("m_ReversedUIButton").AddComponent<UIToggleButton>();
            reversed.transform.SetParent(trackCard.transform, false);
            Set(trackCard, "m_ReversedUIButton", reversed);
            var icon = new GameObject("m_ReversedIcon");
            icon.transform.SetParent(reversed.transform, false);
            icon.AddComponent<MeshRenderer>();
            Set(trackCard, "m_ReversedIcon", icon.AddComponent<AlriLix>());
        }
        if (Get(row, "m_ChrCardPrefab") != null)
        {
            var card = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
            // A row of empty and full cogs per stat, as many as a stat can hold.
            foreach (string stat in new[] { "m_StartingSpeedCogStats", "m_AccelerationCogStats", "m_BoostCogStats" })
            {
                var cogs = (List<CharacterCard.CogStat>)Get(card, stat);
                for (int i = cogs.Count; i < 8; i++)
                {
                    var cog = new CharacterCard.CogStat();
                    foreach (string part in new[] { "m_EmptyCog", "m_StatCog" })
                    {
                        var renderer = new GameObject(stat + i + part).AddComponent<MeshRenderer>();
                        renderer.transform.SetParent(card.transform, false);
                        Set(cog, part, renderer);
                    }
                    cogs.Add(cog);
                }
            }
            Set(row, "m_ChrCardPrefab", card);
        }
        row.gameObject.SetActive(false);
    }
}

// The card collection, the character card, the train preview with its stat panel, and the roster, from the flow.
public class CardsTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    static CardCollectionView OpenCardCollection(string boughtPack = null)
    {
        ScrollerScene.BootToTheFlow();
        for (int i = 0; i < 40 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++)
        {
            EngineHost.Wait(0.5f);
        }
        EngineHost.Wait(3f);
        if (boughtPack != null)
        {
            UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTests();
            TelraTia.StoreFront.StoreFrontUnityIAPUtility.Instance.Purchase(boughtPack);
        }
        var cards = Object.FindObjectOfType<MainMenuView>().GetComponentsInChildren<UIButton>().First(b => b.name == "m_CardsCollectionButton");
        cards.OnButtonFire();
        EngineHost.Wait(1.5f);
        Assert.Equal("CARD_COLLECTION", Flow.CurrentView.Key);
        return Object.FindObjectOfType<CardCollectionView>();
    }

    static bool BackShown(GGTScrollRowItemAnchor anchor)
    {
        return (bool)ScrollerScene.Get(anchor.Card, "m_BackShown");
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
        ((UIButton)ScrollerScene.Get(toFlip, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(4f);
        Assert.False(BackShown(toFlip));
        Assert.False(((GGTTrainDataItem)toFlip.DataItem).CanFlip);
        Assert.Empty(Debug.Errors);

        // Tapping a locked card opens the store at that train's pack.
        ((UIButton)ScrollerScene.Get(locked, "m_ItemClickButton")).OnButtonFire();
        EngineHost.Wait(1f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
        Assert.Equal(GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[locked.Card.ID], ((System.Collections.Generic.Dictionary<string, object>)ScrollerScene.Get(Flow.CurrentView, "m_Parameters"))["SnapToPack"]);
    }

    [Fact]
    public void DraggingTheSliderScrollsTheCardRowsAndDraggingTheRowsMovesTheSlider()
    {
        // The slider takes its finger through the GUI camera (slider laid out at the right of the screen, 600 high).
        CardsAndTrackSelectTests.StartToMainMenu();
        Object.FindObjectOfType<MainMenuView>().GetComponentsInChildren<UIButton>().First(b => b.name == "m_CardsCollectionButton").OnButtonFire();
        EngineHost.Wait(3f);
        var scroller = Object.FindObjectOfType<CardCollectionView>().GetComponentsInChildren<GGTCardScrollController>().Single();
        var slider = (CardCollectionUISlider)ScrollerScene.Get(scroller, "m_UISlider");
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

        // A finger pulling the rows down brings the slider back up.
        EngineHost.Wait(1f);
        finger = new Vector2(512f, 384f);
        SelectionTests.Finger(finger, TouchPhase.Began, Vector2.zero);
        for (int i = 0; i < 3; i++)
        {
            finger.y -= 2f;
            SelectionTests.Finger(finger, TouchPhase.Moved, new Vector2(0f, -2f));
        }
        Assert.True(firstRow.position.y < scrolled);
        Assert.True(slider.CurrentValue > 0.5f);
        Assert.Empty(Debug.Errors);
    }
}
