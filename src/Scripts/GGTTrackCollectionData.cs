/*
 * Builds the list of track entries for the track selection screen, each holding its track type,
 * preview border color, scene name and whether it can be reversed. InitData appends the entries in
 * a fixed sequence, and the Find methods look them up by list position, type or name, returning
 * null when nothing matches. A track counts as reversible only when the game status service has
 * reversed tracks enabled and its type is listed in REVERSABLE_TRACKS. Whether a track is
 * currently reversed is separate, mutable state on each entry, and unlock state is queried live
 * rather than stored.
 */
using System.Collections.Generic;
using static GameEnums;

/// <summary>
/// Base entry with a numeric id and a name; the parameterless constructor sets the id to -1 and the
/// name to empty.
/// </summary>
public class GGTDataItem
{
    protected int m_NumId;
    protected string m_Name = string.Empty;

    public GGTDataItem()
    {
        m_NumId = -1;
        m_Name = string.Empty;
    }

    /// <summary>
    /// Generic constructor for GGTDataItem 
    /// </summary>
    /// <param name="id">What should be the id number for this data item.</param>
    /// <param name="name">What is name for this data item.</param>
    public GGTDataItem(int id, string name)
    {
        m_NumId = id;
        m_Name = name;
    }

    /// <summary>
    /// Gets the number id for this data item.
    /// </summary>
    public int Num_Id
    {
        get { return m_NumId; }
    }

    /// <summary>
    /// Gets the name for this data item.
    /// </summary>
    public string Name
    {
        get { return m_Name; }
    }
}

/// <summary>
/// m_Tracks is public and InitData only appends to it, so calling InitData twice doubles the list.
/// </summary>
public class GGTTrackCollectionData
{
    public List<GGTTrackDataItem> m_Tracks = new List<GGTTrackDataItem>();
    public GGTTrackCollectionData()
    {

    }

    public void InitData()
    {
        // The sequence runs through four types and then repeats them, giving eight entries, so
        // index 0 and index 4 both hold FUNNEL_TUNNEL. The scene-name lookup throws if a type has
        // no entry in TRACK_IDS_TO_SCENE_NAME.
        Add(eTrackTypes.FUNNEL_TUNNEL, eTrackPreviewBorderColors.GREEN, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.FUNNEL_TUNNEL], 
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.FUNNEL_TUNNEL));
        Add(eTrackTypes.DARING_DOCKS, eTrackPreviewBorderColors.BLUE, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.DARING_DOCKS],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.DARING_DOCKS));
        Add(eTrackTypes.CHILLY_CASTLE, eTrackPreviewBorderColors.RED, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.CHILLY_CASTLE],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.CHILLY_CASTLE));
        Add(eTrackTypes.ROARING_FALLS, eTrackPreviewBorderColors.ORANGE, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.ROARING_FALLS],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.ROARING_FALLS));

        Add(eTrackTypes.FUNNEL_TUNNEL, eTrackPreviewBorderColors.GREEN, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.FUNNEL_TUNNEL],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.FUNNEL_TUNNEL));
        Add(eTrackTypes.DARING_DOCKS, eTrackPreviewBorderColors.BLUE, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.DARING_DOCKS],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.DARING_DOCKS));
        Add(eTrackTypes.CHILLY_CASTLE, eTrackPreviewBorderColors.RED, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.CHILLY_CASTLE],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.CHILLY_CASTLE));
        Add(eTrackTypes.ROARING_FALLS, eTrackPreviewBorderColors.ORANGE, GameConstants.TRACK_IDS_TO_SCENE_NAME[eTrackTypes.ROARING_FALLS],
            ApplicationServices.Instance.GameStatusService.UseReversedTracks && GameConstants.REVERSABLE_TRACKS.Contains(eTrackTypes.ROARING_FALLS));
    }

    /// <summary>
    /// Find the item with the given index
    /// </summary>
    public GGTTrackDataItem FindByIndex(int index)
    {
        // Out-of-range indexes, including negative ones, return null instead of throwing.
        if (index >= 0 && index < m_Tracks.Count)
        {
            return m_Tracks[index];
        }

        return null;
    }

    /// <summary>
    /// Find the item with the given Type
    /// </summary>
    public GGTTrackDataItem FindByType(eTrackTypes trackType)
    {
        // Returns the first entry of that type, so with the repeated sequence the match always
        // comes from the first four entries.
        for (int i = 0; i < m_Tracks.Count; i++)
        {
            GGTTrackDataItem item = m_Tracks[i];
            if (item.TrackTypeID == trackType)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Find the item with the given name
    /// </summary>
    public GGTTrackDataItem FindByName(string name)
    {
        // Compares against the scene name passed to Add, not a localized title; returns the first
        // match or null.
        return m_Tracks.Find(x => x.Name == name);
    }

    /// <summary>
    /// Add a track data item to the collection
    /// </summary>
    public void Add(eTrackTypes id, eTrackPreviewBorderColors borderColor, string name, bool isReversed)
    {
        // The fourth argument sets IsReversable; IsReversed always starts false.
        m_Tracks.Add(new GGTTrackDataItem(id, borderColor, name, isReversed));
    }
}

public class GGTTrackDataItem : GGTDataItem
{
    private eTrackTypes m_eTrackTypeID;
    private eTrackPreviewBorderColors m_eTrackPreviewBorderColor;

    private bool m_IsReversable = false;
    private bool m_IsReversed = false;

    /// <summary>
    /// The track type's enum value doubles as the base numeric id, so Num_Id equals (int)id.
    /// </summary>
    public GGTTrackDataItem(eTrackTypes id, eTrackPreviewBorderColors borderColor, string name, bool isReversable)
        : base((int)id, name)
    {
        m_eTrackTypeID = id;
        m_eTrackPreviewBorderColor = borderColor;
        m_IsReversable = isReversable;
    }

    public eTrackTypes TrackTypeID
    {
        get { return m_eTrackTypeID; }
    }

    public eTrackPreviewBorderColors TrackPreviewBorderColor
    {
        get { return m_eTrackPreviewBorderColor; }
    }

    public bool IsReversable
    {
        get { return m_IsReversable; }
    }

    public bool IsReversed
    {
        get { return m_IsReversed; }
        // Can be set independently of IsReversable; TrackCard writes it from its toggle button.
        set { m_IsReversed = value; }
    }

    public bool Unlocked
    {
        // Queried from the store utility on every read, so it reflects changes made after the list
        // was built.
        get { return LorvoliaStoreUtility.IsTrackUnlocked( m_eTrackTypeID ); }
    }
    
}
