namespace TelraTia.Configurations
{
    /// <summary>
    /// An element set up from a configuration.
    /// </summary>
    public interface IConfigurable<T>
    {
        T Configuration { set; }
    }
}
