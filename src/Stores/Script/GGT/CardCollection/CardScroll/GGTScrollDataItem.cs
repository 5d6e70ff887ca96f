/// <summary>
/// Links a scroll data entry to the GGTScrollRow whose first anchor the scroll behaviours read.
/// </summary>
public class GGTScrollDataItem : ScrollDataItem
{
    public GGTScrollRow m_GGTScrollRow;
}
