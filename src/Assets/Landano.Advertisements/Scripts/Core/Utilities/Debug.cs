namespace Landano.Advertisements.Utilities
{
    /// <summary>
    /// The advertisement system's log: each line is written to the engine's log, tagged with its channel
    /// </summary>
    public static class Debug
    {
        public static void Log(DebugLogChannel channel, string message)
        {
            UnityEngine.Debug.Log("[" + channel + "] " + message);
        }
    }
}
