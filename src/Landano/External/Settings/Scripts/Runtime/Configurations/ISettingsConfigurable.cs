using TelraTia.Configurations;

namespace TelraTia.Settings.Configurations
{
    /// <summary>
    /// An element of the settings view that the view sets up from the settings configuration.
    /// </summary>
    public interface ISettingsConfigurable : IConfigurable<SettingsConfiguration>
    {
    }
}
