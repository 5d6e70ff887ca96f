namespace TelraTia.StoreFront
{
    /// <summary>
    /// The list of items of a store front, scrolled like any ScrollData.
    /// </summary>
    public class StoreFrontScrollData : ScrollData
    {
    }
}
