// The store scene's content (STORE) and the age gate popup that a buy asks first (AGE_GATE). The store: its own
// scroll controller over the view's scroll data, the packs scrolling along x from the screen's left edge to its right
// edge, centred at the middle, with a touch area across them above the middle; the close button; the unlock-all pack's
// buy button on the offer's panels; the payoff's preview tracks and card anchors. The store pack prefab: its size in
// the scroll, its buy button (buying through the pack's own controller) under it, the preview track of its train and
// a card anchor.
// The age gate: its keypad, the digits of a birth year, clear of the store's touch targets under it.
using System.Collections.Generic;
using TelraTia.StoreFront;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    const string UNLOCK_ALL_PACK = "UltimateBundle";

    // The unlock-all payoff parades the newly owned trains four at a time (as its lists are sized), each with its card.
    const int UNLOCK_ALL_PAYOFF_TRACKS = 4;

    static void Store(GameObject root)
    {
        CharacterCardPrefab();
        StorePack();

        var view = root.GetComponent<LorvoliaStoreView>();
        var plain = (ScrollItemController)Get(view, "m_ScrollItemController");
        var controller = plain.gameObject.AddComponent<LorvoliaStoreScrollItemController>();
        foreach (string point in new[] { "m_CenterPoint", "m_BeginClippingPoint", "m_EndClippingPoint" })
        {
            Set(controller, point, Get(plain, point));
        }
        Object.DestroyImmediate(((Component)Get(plain, "m_ScrollData")).gameObject);
        Object.DestroyImmediate(plain);
        Set(controller, "m_ScrollData", Get(view, "m_ScrollData"));
        Set(view, "m_ScrollItemController", controller);
        controller.BeginClippingPoint.position = new Vector3(-512f, 0f, 0f);
        controller.CenterPoint.position = Vector3.zero;
        controller.EndClippingPoint.position = new Vector3(512f, 0f, 0f);

        var area = new GameObject("m_ScrollArea");
        area.transform.SetParent(root.transform, false);
        var touch = area.AddComponent<ScrollTouchController>();
        Set(touch, "m_ScrollItemController", controller);
        Touchable(touch, 0f, 90f, 1024f, 160f);
        Touchable(view, "m_BackButton", -450f, 320f, 100f, 100f);

        var panels = (Component)Get(view, "m_TriplePanelsController");
        var unlockAll = Object.Instantiate(Resources.Load<UnlockAllLorvoliaStoreBuyButton>("Prefabs/Store/UnlockAllBuyButton"));
        unlockAll.transform.SetParent(panels.transform, false);
        unlockAll.GetComponentInChildren<StorePackController>().PackName = UNLOCK_ALL_PACK;
        Touchable(unlockAll.transform.Find("m_Button").GetComponent<UIButton>(), 0f, -300f, 300f, 80f);

        EngineHost.FillDeeper(root);
        var payoff = (StorePayoff)Get(view, "m_StorePayoff");
        var payoffTracks = (List<StoreCharacterPreviewTrackController>)Get(payoff, "m_UnlockAllPayoffTrackController");
        var payoffCards = (List<Transform>)Get(payoff, "m_UnlockAllCardAnchors");
        for (int i = 0; i < UNLOCK_ALL_PAYOFF_TRACKS; i++)
        {
            payoffTracks.Add(PreviewTrack(payoff.gameObject, "m_UnlockAllPayoffTrackController" + i));
            payoffCards.Add(Child<Transform>(payoff.gameObject, "m_UnlockAllCardAnchors" + i));
        }
        ((List<Transform>)Get(payoff, "m_SinglePackCardAnchors")).Add(Child<Transform>(payoff.gameObject, "m_SinglePackCardAnchors0"));
    }

    // The store pack prefab, once: the store's packs hold one train at most.
    static void StorePack()
    {
        var pack = Resources.Load<LorvoliaStoreScrollDataItem>("Prefabs/Store/StorePack");
        if (pack.GetComponent<BoxCollider>() != null) return;
        // Its collider sets the packs' spacing in the scroll.
        pack.gameObject.AddComponent<BoxCollider>().size = new Vector3(400f, 300f, 1f);
        EngineHost.FillDeeper(pack.gameObject);
        Object.DestroyImmediate(((Component)Get(pack.BuyButton, "m_PackController")).gameObject);
        Set(pack.BuyButton, "m_PackController", pack.StorePackController);
        Touchable(pack.BuyButton.transform.Find("m_Button").GetComponent<UIButton>(), 0f, -110f, 200f, 60f);
        var presentation = pack.StorePackPresentationController;
        presentation.StoreCharacterPreviewTrackControllers.Add(PreviewTrack(presentation.gameObject, "m_StoreCharacterPreviewTrackController0"));
        ((List<Transform>)Get(presentation.StorePackCardsController, "m_CardAnchors")).Add(Child<Transform>(presentation.StorePackCardsController.gameObject, "m_CardAnchors0"));
        OnGuiLayer(pack.gameObject);
    }

    // A preview track: its two rail pieces, 10 long, run from its start anchor to its end anchor 60 further.
    static StoreCharacterPreviewTrackController PreviewTrack(GameObject parent, string name)
    {
        var track = Child<StoreCharacterPreviewTrackController>(parent, name);
        var pieces = (List<CharacterPreviewTrack>)Get(track, "m_Tracks");
        for (int i = 0; i < 2; i++)
        {
            pieces.Add(Child<CharacterPreviewTrack>(track.gameObject, "m_Tracks" + i));
        }
        EngineHost.FillDeeper(track.gameObject);
        foreach (CharacterPreviewTrack piece in pieces)
        {
            ((Transform)Get(piece, "m_EndAnchor")).localPosition = new Vector3(10f, 0f, 0f);
        }
        ((Transform)Get(track, "m_StartAnchor")).localPosition = new Vector3(-30f, 0f, 0f);
        ((Transform)Get(track, "m_EndAnchor")).localPosition = new Vector3(30f, 0f, 0f);
        return track;
    }

    // The age gate's keypad: the digits 1 to 9 and 0 in two rows of five, above the store's scroll area.
    static void AgeGate(GameObject root)
    {
        for (int digit = 0; digit < 10; digit++)
        {
            var key = Child<UIButton>(root, "Key" + digit);
            key.m_ActionKey = digit.ToString();
            int slot = (digit + 9) % 10;
            Touchable(key, -160f + 100f * (slot % 5), slot < 5 ? 320f : 220f, 80f, 80f);
        }
    }
}
