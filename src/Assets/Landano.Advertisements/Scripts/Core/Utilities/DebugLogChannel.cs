namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// The channels the advertisement system writes its log on
    /// </summary>
    public enum DebugLogChannel
    {
        Advertisement
    }
}
