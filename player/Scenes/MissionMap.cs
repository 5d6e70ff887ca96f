// The mission map scene's content (a zone per track, each with its anchor, border, highlights and button, the
// rival icon's button, the back button and the card's button), the card payoff scene's (the cog upgrade's stat
// buttons and its proceed button), and the character card prefab that both show (a row of cogs per stat).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The cogs a stat's row holds: the characters' stat maxima (ScriptableObjects/CharactersScriptableObject.json).
    const int COGS_PER_STAT = 8;

    static void MissionSelection(GameObject root)
    {
        CharacterCardPrefab();
        var view = root.GetComponent<MissionSelectionView>();
        var map = (MissionMap)Get(view, "m_MissionMap");

        // The zones, one per track, two by two across the map.
        var anchors = new List<MissionMap.MissionAnchor>();
        foreach (GameEnums.eTrackTypes track in GameConstants.TRACK_IDS_TO_SCENE_NAME.Keys)
        {
            var zone = new GameObject(track.ToString());
            zone.transform.SetParent(map.transform, false);
            zone.transform.position = new Vector3(anchors.Count % 2 == 0 ? -300f : 100f, anchors.Count < 2 ? 150f : -150f, 0f);
            var anchor = new MissionMap.MissionAnchor
            {
                m_TrackType = track,
                m_TrackAnchor = Child<Transform>(zone, "m_TrackAnchor"),
                m_ZoneBorder = Child<MeshRenderer>(zone, "m_ZoneBorder"),
                m_SelectedHighlight = Child<Transform>(zone, "m_SelectedHighlight"),
                m_SelectedZoneHighlight = Child<Transform>(zone, "m_SelectedZoneHighlight"),
                m_Button = Child<UIButton>(zone, "m_Button"),
            };
            Touchable(anchor.m_Button, zone.transform.position.x, zone.transform.position.y, 360f, 240f);
            anchors.Add(anchor);
        }
        Set(map, "m_SerializedMissionAnchors", anchors);
        // A zone's rival: its icon on the zone's anchor with its button, in front of the zone's.
        var rival = Resources.Load<RivalMissionIcon>("Prefabs/MissionSelection/RivalMissionIcon");
        Touchable(rival.Button, 0f, 0f, 150f, 150f).transform.localPosition = new Vector3(0f, 0f, -1f);
        OnGuiLayer(rival.gameObject);
        // The card evolution sequence works on this map (not on one of its own that the filling gave it).
        var sequence = (CardEvolutionSequence)Get(map, "m_CardEvolutionSequence");
        UnityEngine.Object.DestroyImmediate(((MissionMap)Get(sequence, "m_MissionMap")).gameObject);
        Set(sequence, "m_MissionMap", map);
        EngineHost.FillDeeper(root);

        // The progress bar runs from its bottom anchor to its top anchor, 60 above.
        ((Transform)Get(map.MissionMapUI, "m_ProgressBarTopAnchor")).localPosition = new Vector3(0f, 60f, 0f);
        Touchable(view, "m_BackButton", -450f, 320f, 100f, 100f);
        Touchable(map.MissionMapUI, "m_CardButton", 400f, -200f, 160f, 220f);
    }

    static void CardEvolution(GameObject root)
    {
        CharacterCardPrefab();
        var sequence = root.GetComponentInChildren<CogUpgradeSequence>(true);

        // The panels that show the upgraded stat: the go button's and the tachometer's meters hold a zone per level
        // of their stat (0 to the maximum), the boost button the parts it hides at each level; each fades its sprites.
        Entries((Component)Get(sequence, "m_GoButtonPanel"), "m_GoMeterZones", COGS_PER_STAT + 1);
        Entries((Component)Get(sequence, "m_GoButtonPanel"), "m_FadeSprites", 1);
        Entries((Component)Get(sequence, "m_TachometerUpgradePanel"), "m_MeterZones", COGS_PER_STAT + 1);
        Entries((Component)Get(sequence, "m_TachometerUpgradePanel"), "m_FadeSprites", 1);
        Entries((Component)Get(sequence, "m_BoostButtonPanel"), "m_PartsToHideByLevel", COGS_PER_STAT + 1);
        Entries((Component)Get(sequence, "m_BoostButtonPanel"), "m_BoostButtonRenderers", 1);
        EngineHost.FillDeeper(root);
        Cogs(root);

        // The tap hint pulses on the proceed (checkmark) button, shown and hidden with it.
        ((Component)Get(sequence, "m_TapPulseHint")).transform.SetParent(((Component)Get(sequence, "m_ProceedButton")).transform, false);
        StatButtons(sequence);
        Touchable(sequence, "m_DraggableCog", 0f, 0f, 30f, 30f);
    }

    // A cog upgrade's stats' rows one above the other at the right, its proceed button below them; its upgrade panel
    // lays each stat's cogs along its row, a cog's width apart.
    static void StatButtons(Component owner)
    {
        var panel = (Component)Get(owner, "m_CogUpgradePanel");
        ((Transform)Get(panel, "m_CogSpacingRightAnchor")).position = ((Transform)Get(panel, "m_CogSpacingLeftAnchor")).position + new Vector3(30f, 0f, 0f);
        StatRow(owner, panel, "m_StartingSpeed", 120f);
        StatRow(owner, panel, "m_Acceleration", 0f);
        StatRow(owner, panel, "m_Boost", -120f);
        Touchable(owner, "m_ProceedButton", 400f, -300f, 120f, 120f);
    }

    // A stat's row: its button, the box that a cog dropped on the row lands in (as deep as the screen's cogs may be),
    // and where the panel's cogs of that stat begin.
    static void StatRow(Component owner, Component panel, string stat, float y)
    {
        float z = Touchable(owner, stat + "Button", 250f, y, 300f, 100f).transform.position.z;
        var box = Touchable((Component)Get(owner, stat + "BoxCollider"), 250f, y, 300f, 100f).GetComponent<BoxCollider>();
        box.size = new Vector3(300f, 100f, 100f);
        Set(owner, stat + "BoxCollider", box);
        ((Transform)Get(panel, stat + "StatAnchor")).position = new Vector3(145f, y, z);
    }

    // The character card prefab (laid out once: the prefab stays loaded).
    public static CharacterCard CharacterCardPrefab()
    {
        var card = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
        Cogs(card);
        return card;
    }

    // Each card of the scene (or prefab) below the root holds a row of empty and full cogs per stat.
    static void Cogs(GameObject root)
    {
        foreach (CharacterCard card in root.GetComponentsInChildren<CharacterCard>(true))
        {
            Cogs(card);
        }
    }

    static void Cogs(CharacterCard card)
    {
        foreach (string stat in new[] { "m_StartingSpeedCogStats", "m_AccelerationCogStats", "m_BoostCogStats" })
        {
            var cogs = (List<CharacterCard.CogStat>)Get(card, stat);
            for (int i = cogs.Count; i < COGS_PER_STAT; i++)
            {
                var cog = new CharacterCard.CogStat();
                Set(cog, "m_EmptyCog", Child<MeshRenderer>(card.gameObject, stat + "Empty" + i));
                Set(cog, "m_StatCog", Child<MeshRenderer>(card.gameObject, stat + "Full" + i));
                cogs.Add(cog);
            }
        }
        // Its gear holds the pieces of a cog wheel; its picture, the renderer that a foil evolution recolours.
        Entries((Component)Get(card, "m_GearProgression"), "m_CogPieceRenderer", GearProgression.MAX_COG_PIECES);
        Entries(card, "m_CardMainColorRenderers", 1);
    }

    // The owner's serialized list, given entries up to the count (each as Entry makes it, below the owner).
    static void Entries(Component owner, string field, int count)
    {
        var list = (IList)Get(owner, field);
        Type type = list.GetType().GetGenericArguments()[0];
        for (int i = list.Count; i < count; i++)
        {
            list.Add(Entry(type, field + i, owner.transform));
        }
    }

    // A new child of the parent, holding the component.
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        return (T)Entry(typeof(T), name, parent.transform);
    }
}
