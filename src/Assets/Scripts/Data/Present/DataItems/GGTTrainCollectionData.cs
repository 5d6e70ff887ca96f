/*
 * Keeps the list of train data items and offers lookups into it. InitData fills the list in a
 * fixed order that sets each train's index, and the Find methods search it by index, id or name.
 * CardsNeedFlipping asks each item's live flip check whether any card is waiting. The list starts
 * empty and grows only through Add.
 */
using System.Collections.Generic;

public class GGTTrainCollectionData
{
    /// <summary>
    /// Public and mutable; a train's position in this list is the index FindByIndex uses.
    /// </summary>
    public List<GGTTrainDataItem> m_Trains = new List<GGTTrainDataItem>();

    /// <summary>
    /// Holds the same twenty ids that InitData adds, but in a different order, so a position here
    /// does not match an index in m_Trains.
    /// </summary>
    public static readonly List<GameEnums.eTrainIDs> s_IntegratedTrainIds = new List<GameEnums.eTrainIDs>()
    {
        GameEnums.eTrainIDs.LORVOLIA,
        GameEnums.eTrainIDs.JAMES,
        GameEnums.eTrainIDs.PERCY,
        GameEnums.eTrainIDs.EMILY,
        GameEnums.eTrainIDs.TOBY,
        GameEnums.eTrainIDs.GORDON,
        GameEnums.eTrainIDs.SPENCER,
        GameEnums.eTrainIDs.DIESEL_10,
        GameEnums.eTrainIDs.ASHIMA,
        GameEnums.eTrainIDs.ROSIE,
        GameEnums.eTrainIDs.VICTOR,
        GameEnums.eTrainIDs.FLYNN,
        GameEnums.eTrainIDs.DIESEL,
        GameEnums.eTrainIDs.YONG_BAO,
        GameEnums.eTrainIDs.STREAMLINED_LORVOLIA,
        GameEnums.eTrainIDs.NIA,
        GameEnums.eTrainIDs.REBECCA,
        GameEnums.eTrainIDs.BELLE,
        GameEnums.eTrainIDs.RYAN,
        GameEnums.eTrainIDs.EDWARD
    };

    public void InitData()
    {
        // Appends without clearing, so a second call duplicates every train, and FindById and
        // FindByName then return the first copy. The call order sets the indexes: LORVOLIA 0,
        // PERCY 1, JAMES 2.
        Add(GameEnums.eTrainIDs.LORVOLIA, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.LORVOLIA]);
        Add(GameEnums.eTrainIDs.PERCY, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.PERCY]);
        Add(GameEnums.eTrainIDs.JAMES, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.JAMES]);
        Add(GameEnums.eTrainIDs.EMILY, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.EMILY]);
        Add(GameEnums.eTrainIDs.TOBY, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.TOBY]);
        Add(GameEnums.eTrainIDs.NIA, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.NIA]);
        Add(GameEnums.eTrainIDs.REBECCA, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.REBECCA]);
        Add(GameEnums.eTrainIDs.GORDON, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.GORDON]);
        Add(GameEnums.eTrainIDs.SPENCER, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.SPENCER]);
        Add(GameEnums.eTrainIDs.ROSIE, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.ROSIE]);
        Add(GameEnums.eTrainIDs.ASHIMA, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.ASHIMA]);
        Add(GameEnums.eTrainIDs.YONG_BAO, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.YONG_BAO]);
        Add(GameEnums.eTrainIDs.DIESEL, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.DIESEL]);
        Add(GameEnums.eTrainIDs.DIESEL_10, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.DIESEL_10]);
        Add(GameEnums.eTrainIDs.FLYNN, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.FLYNN]);
        Add(GameEnums.eTrainIDs.BELLE, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.BELLE]);
        Add(GameEnums.eTrainIDs.VICTOR, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.VICTOR]);
        Add(GameEnums.eTrainIDs.RYAN, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.RYAN]);
        Add(GameEnums.eTrainIDs.EDWARD, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.EDWARD]);
        Add(GameEnums.eTrainIDs.STREAMLINED_LORVOLIA, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[GameEnums.eTrainIDs.STREAMLINED_LORVOLIA]);
    }

    public GGTTrainDataItem FindByIndex(int index)
    {
        // Out-of-range indexes, including negative ones, return null instead of throwing.
        if (index >= 0 && index < m_Trains.Count)
        {
            return m_Trains[index];
        }

        return null;
    }

    public GGTTrainDataItem FindById(GameEnums.eTrainIDs trainId)
    {
        // Linear scan that returns the first item with the id, or null.
        for (int i = 0; i < m_Trains.Count; i++)
        {
            GGTTrainDataItem item = m_Trains[i];
            if (item.TrainID == trainId)
            {
                return item;
            }
        }

        return null;
    }

    public GGTTrainDataItem FindByName(string name)
    {
        // List.Find returns null when no item has exactly this name; the match is case-sensitive.
        return m_Trains.Find(x => x.Name == name);
    }

    public void Add(GameEnums.eTrainIDs id, string name)
    {
        // No duplicate check is made.
        m_Trains.Add(new GGTTrainDataItem(id, name));
    }

    public bool CardsNeedFlipping()
    {
        bool willCardsChange = false;

        // Stops at the first flippable train. Each CanFlip call reruns the pack and save checks,
        // and an empty list returns false.
        for (int i = 0; i < m_Trains.Count && !willCardsChange; i++)
        {
            GGTTrainDataItem train = m_Trains[i];
            if (train.CanFlip)
            {
                willCardsChange = true;
                break;
            }
        }

        return willCardsChange;
    }
}
