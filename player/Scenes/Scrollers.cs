// The scroller scenes' content (solo and two-player select, track select, the card collection): each scroller's
// shared parts (scroll data, clipping points, its touch area), its row prefab (one anchor a card, each with its
// tap button) and the card prefabs' cogs, around the middle of the screen; the views' buttons, arrows and slider at
// their own places, away from the cards. All in GUI units.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // Solo select: back at the top left, Proceed (or Store, for a locked train) at the bottom right, the arrows
    // at the left, the train's preview (its touch area) at the right, the locked-card hint at the top right.
    static void PlayerSelection(GameObject root)
    {
        var view = root.GetComponent<PlayerSelectionView>();
        BackProceedAndStore(view);
        foreach (string field in new[] { "m_ChrSelectScrollCtrl_iPad", "m_ChrSelectScrollCtrl_iPhone" })
        {
            var scroller = (GGTCharacterScrollController)Get(view, field);
            Scroller(scroller, 0f);
            // The view holds Proceed: the scroller has no Proceed or Cancel of its own, and a tap on the middle card
            // proceeds through the view.
            foreach (string button in new[] { "m_ProceedButton", "m_CancelButton" })
            {
                Object.DestroyImmediate(((Component)Get(scroller, button)).gameObject);
                Set(scroller, button, null);
            }
            Touchable(scroller, "m_UpArrowButton", -420f, 150f, 100f, 100f);
            Touchable(scroller, "m_DownArrowButton", -420f, -150f, 100f, 100f);
            var preview = ((Component)Get(scroller, "m_ChrPreview")).gameObject.AddComponent<BoxCollider>();
            preview.center = new Vector3(300f, 0f, 10f);
            preview.size = new Vector3(300f, 300f, 1f);
            LockedHint(scroller, 580f);
        }
    }

    // The locked-card hint: its card, with its button on it, waits at the screen's edge above the carousel, to
    // slide in (the hint's own move: left for player one's side, right for player two's).
    static void LockedHint(GGTCharacterScrollController scroller, float x)
    {
        var hint = (Component)Get(scroller, "m_CharacterSelectionLockedHint");
        hint.transform.position = new Vector3(x, 250f, 0f);
        var visual = (Transform)Get(hint, "m_VisualAnchor");
        ((Transform)Get(hint, "m_CharacterCardAnchor")).SetParent(visual, false);
        ((Component)Get(hint, "m_UIButton")).transform.SetParent(visual, false);
        Touchable(hint, "m_UIButton", x, 250f, 150f, 150f);
    }

    // Two-player select: player one's scroller on the left, player two's (not player one) on the right, each
    // with its arrows and its Proceed, Cancel and Store below it, and its locked-card hint in the middle.
    static void TwoPlayerSelection(GameObject root)
    {
        var view = root.GetComponent<TwoPlayerSelectionView>();
        Touchable(view, "m_BackButton", -450f, 320f, 100f, 100f);
        Touchable(view, "m_TrackSelectionButton", 0f, -330f, 160f, 80f);
        Touchable(view, "m_TrialButton", 0f, -200f, 160f, 80f);
        Touchable(view, "m_TrialCloseButton", 300f, 250f, 80f, 80f);
        foreach (string player in new[] { "P1", "P2" })
        {
            float side = player == "P1" ? -1f : 1f;
            foreach (string device in new[] { "_iPad", "_iPhone" })
            {
                var scroller = (GGTCharacterScrollController)Get(view, "m_" + player + "SelectScrollCtrl" + device);
                Set(scroller, "m_IsPlayerOne", player == "P1");
                Scroller(scroller, side * 300f);
                Touchable(scroller, "m_UpArrowButton", side * 460f, 150f, 80f, 80f);
                Touchable(scroller, "m_DownArrowButton", side * 460f, -150f, 80f, 80f);
                Touchable(scroller, "m_ProceedButton", side * 420f, -300f, 140f, 80f);
                Touchable(scroller, "m_CancelButton", side * 420f, -300f, 140f, 80f);
                Touchable(scroller, "m_StoreButton", side * 250f, -300f, 140f, 80f);
                LockedHint(scroller, side * -80f);
            }
        }
    }

    // Track select: the track cards' carousel, its arrows either side, back, Proceed and Store, and the blocker
    // that covers the screen while a track's unlock plays.
    static void TrackSelection(GameObject root)
    {
        var view = root.GetComponent<TrackSelectionView>();
        BackProceedAndStore(view);
        Touchable(view, "m_TouchBlocker", 0f, 0f, 1024f, 768f);
        var scroller = (GGTTrackScrollController)Get(view, "m_TrackSelectScrollCtrl");
        Scroller(scroller, 0f);
        Touchable(scroller, "m_LeftArrowButton", -440f, 0f, 100f, 100f);
        Touchable(scroller, "m_RightArrowButton", 440f, 0f, 100f, 100f);
    }

    // The card collection: the cards' rows with their slider at the right, back at the top left, a card's preview;
    // and the stat panel that the preview opens.
    static void CardCollection(GameObject root)
    {
        var view = root.GetComponent<CardCollectionView>();
        Touchable(view, "m_BackButton", -450f, 320f, 100f, 100f);
        foreach (string field in new[] { "m_CardCollectionCtrl_iPad", "m_CardCollectionCtrl_iPhone" })
        {
            Scroller((GGTBaseScrollController)Get(view, field), 0f);
        }
        // The train preview, in front of the cards: the train (its touch area) in the middle, close at the top
        // right, the whistle below the train (right of edit stats, when that shows), the view's back button hidden
        // while it shows.
        var overlay = (GGTTrainPreviewOverlay)Get(view, "m_TrainPreviewOverlay");
        overlay.transform.position = new Vector3(0f, 0f, -10f);
        Object.DestroyImmediate(((Component)Get(overlay, "m_BackButton")).gameObject);
        Set(overlay, "m_BackButton", Get(view, "m_BackButton"));
        Touchable(overlay, "m_ChrPreview", 0f, 0f, 300f, 300f);
        Touchable(overlay, "m_CloseButton", 450f, 320f, 100f, 100f);
        Touchable(overlay, "m_WhistleButton", 100f, -300f, 120f, 100f);
        Touchable(overlay, "m_EditStatsButton", -100f, -300f, 120f, 100f);
        StatPanelPrefab();
    }

    // A select view's back button at the top left, its Proceed (or Store, for what is locked) at the bottom right.
    static void BackProceedAndStore(View view)
    {
        Touchable(view, "m_BackButton", -450f, 320f, 100f, 100f);
        Touchable(view, "m_ProceedButton", 420f, -300f, 160f, 100f);
        Touchable(view, "m_StoreButton", 220f, -300f, 160f, 100f);
    }

    // A scroller centred at x: a horizontal carousel of rows 200 wide (a vertical list of rows 400 high for the card
    // collection) in a window 600 across, its touch area over the list (a finger takes it between the cards; clear of
    // the card collection's slider) or, for a carousel, the band below its cards, its row prefab.
    static void Scroller(GGTBaseScrollController scroller, float x)
    {
        if (scroller is GGTTrackScrollController)
        {
            Set(scroller, "m_ScrollerType", GGTBaseScrollController.eScrollerTypes.TRACK_COLLECTION);
        }
        else if (scroller is GGTCardScrollController)
        {
            // Three cards a row, as the collection's zoom places (left, middle, right) have them.
            Set(scroller, "m_ScrollerType", GGTBaseScrollController.eScrollerTypes.CARD_COLLECTION);
            Set(scroller, "m_ItemsPerRow", 3);
        }
        var type = (GGTBaseScrollController.eScrollerTypes)Get(scroller, "m_ScrollerType");
        bool vertical = type == GGTBaseScrollController.eScrollerTypes.CARD_COLLECTION;
        var centre = new Vector3(x, 0f, 0f);
        var items = (GGTScrollItemController)Get(scroller, "m_ScrollItemController");
        Set(items, "m_ScrollData", Get(scroller, "m_ScrollData"));
        Set(items, "m_IsVertical", vertical);
        Set(items, "m_IsLoop", !vertical);
        Vector3 axis = vertical ? Vector3.down : Vector3.right;
        ((Transform)Get(items, "m_BeginClippingPoint")).position = centre - axis * 300f;
        ((Transform)Get(items, "m_EndClippingPoint")).position = centre + axis * 300f;
        ((Transform)Get(items, "m_CenterPoint")).position = centre;
        var touch = (ScrollTouchController)Get(scroller, "m_ScrollTouchController");
        Object.DestroyImmediate(((Component)Get(touch, "m_ScrollItemController")).gameObject);
        Set(touch, "m_ScrollItemController", items);
        touch.transform.position = centre;
        var area = touch.GetComponent<BoxCollider>();
        area.center = vertical ? Vector3.zero : new Vector3(0f, -150f, 0f);
        area.size = vertical ? new Vector3(550f, 600f, 1f) : new Vector3(600f, 100f, 1f);
        // The card collection's slider runs up and down at the right of the screen, behind the cards; the
        // carousels have none.
        var slider = (CardCollectionUISlider)Get(scroller, "m_UISlider");
        if (vertical)
        {
            slider.m_IsHorizontal = false;
            slider.transform.position = new Vector3(300f, 0f, 10f);
            slider.GetComponent<BoxCollider>().size = new Vector3(40f, 600f, 1f);
        }
        else
        {
            Object.DestroyImmediate(slider.gameObject);
            Set(scroller, "m_UISlider", null);
        }

        // The row prefab: its own scroll item, its size, one anchor a card with the card's tap button in front.
        var row = (GGTScrollRow)Get(scroller, "m_ScrollRowPrefab");
        var rowItem = row.gameObject.AddComponent<GGTScrollDataItem>();
        rowItem.m_GGTScrollRow = row;
        Object.DestroyImmediate(row.m_scrollDataItem.gameObject);
        row.m_scrollDataItem = rowItem;
        var rowCollider = (BoxCollider)Get(scroller, "m_ScrollRowCollider");
        rowCollider.size = new Vector3(vertical ? 600f : 200f, vertical ? 400f : 600f, 1f);
        row.gameObject.AddComponent<BoxCollider>().size = rowCollider.size;
        var anchors = (List<GGTScrollRowItemAnchor>)Get(row, "m_Anchors");
        int perRow = (int)Get(scroller, "m_ItemsPerRow");
        for (int i = 0; i < perRow; i++)
        {
            var anchor = new GameObject("Anchor" + i);
            anchor.transform.SetParent(row.transform, false);
            anchor.transform.localPosition = new Vector3((i - (perRow - 1) / 2f) * 200f, 0f, 0f);
            var button = new GameObject("m_ItemClickButton").AddComponent<UIButton>();
            button.transform.SetParent(anchor.transform, false);
            button.transform.localPosition = new Vector3(0f, 0f, -1f);
            button.gameObject.AddComponent<BoxCollider>().size = new Vector3(150f, vertical ? 350f : 150f, 1f);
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
            Set(row, "m_ChrCardPrefab", CharacterCardPrefab());
        }
        row.gameObject.SetActive(false);
    }

    // The stat panel's prefab: its parts, its card's cogs, and, in front of the collection's cards, its stats' rows
    // and its proceed button where the card payoff has them; the prefab of the cogs it places, which a finger drags.
    static void StatPanelPrefab()
    {
        var panel = Resources.Load<CharacterStatsEditablePanel>("Prefabs/UI/CharacterStatsEditablePanel");
        EngineHost.FillDeeper(panel.gameObject);
        EngineHost.FillDeeper(panel.gameObject);
        Cogs((CharacterCard)Get(panel, "m_CogUpgradePanel"));
        panel.transform.position = new Vector3(0f, 0f, -10f);
        StatButtons(panel);
        OnGuiLayer(panel.gameObject);
        OnGuiLayer(Touchable(Resources.Load<DraggableCog>("Prefabs/UI/DraggableCog"), 0f, 0f, 30f, 30f).gameObject);
    }
}
