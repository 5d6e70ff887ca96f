/*
 * Exposes the switch-player-side setting as a static bool stored through UserPreferences under one
 * key. Reading it loads the stored bool with false passed as the default argument, and writing it
 * saves the new value at once.
 */
using TelraTia.Settings.Configurations;
using UnityEngine;

public class GGTUserPreferences : MonoBehaviour
{
    // Constants =====================================================================================
    private static class Defaults
    {
        public const bool SWITCH_PLAYER_SIDE_ENABLED = false;
    }

    private const string SWITCH_PLAYER_SIDE_ENABLED_KEY = "SwitchPlayerSideEnabled";


    // Public Properties -----------------------------------------------------------------------------
    public static bool SwitchPlayerSideEnabled
    {
        get { return UserPreferences.Load<bool>(SWITCH_PLAYER_SIDE_ENABLED_KEY, false); }
        set { UserPreferences.Save(SWITCH_PLAYER_SIDE_ENABLED_KEY, value); }
    }
}
