namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A BelnoTra button, as its listeners are told about it (see BUIButton.Released).
    /// </summary>
    public interface IBUIButton
    {
    }
}
