namespace Landano.Advertisements.AdConfig
{
    /// <summary>
    /// The kinds of advertisement a location can serve
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// A full screen advertisement shown between two screens of the game
        /// </summary>
        Interstitial,
        /// <summary>
        /// A video the user chooses to watch for a reward
        /// </summary>
        Reward,
        /// <summary>
        /// An interstitial laid over the game, which pauses it while displayed
        /// </summary>
        Overlay
    }
}
