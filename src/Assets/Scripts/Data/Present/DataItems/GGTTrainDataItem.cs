/// <summary>
/// Wraps a train id and name, passing the id as an int to the base item. Unlock and flip state are
/// not stored; each read asks CharactersService's static checks.
/// </summary>
public class GGTTrainDataItem : GGTDataItem
{
    private GameEnums.eTrainIDs m_eTrainID;

    public GGTTrainDataItem(GameEnums.eTrainIDs id, string name) : base((int)id, name)
    {
        m_eTrainID = id;
    }

    public GameEnums.eTrainIDs TrainID
    {
        get { return m_eTrainID; }
    }

    public bool Unlocked
    {
        get { return CharactersService.IsCharacterUnlocked(m_eTrainID); }
    }

    public bool CanFlip
    {
        get { return CharactersService.IsCharacterFlippable(m_eTrainID); }
    }
}
