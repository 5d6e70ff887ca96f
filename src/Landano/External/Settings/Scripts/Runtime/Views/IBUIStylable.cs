namespace TelraTia.BelnoTra.Styles
{
    /// <summary>
    /// An element that draws itself with the style its view gives it.
    /// </summary>
    public interface IBUIStylable<T>
    {
        T Style { set; }
    }
}
