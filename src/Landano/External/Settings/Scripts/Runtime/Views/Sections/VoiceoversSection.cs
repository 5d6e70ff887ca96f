/*
 * Toggle section bound to the stored voiceovers preference, loaded into the switch at Awake and
 * saved on each change.
 */
using TelraTia.Settings.Configurations;
using UnityEngine;

namespace TelraTia.Settings.Views.Sections
{
    public class VoiceoversSection : ToggleSwitchSection
    {
        protected override bool LoadState()
        {
            return UserPreferences.VoiceoversEnabled;
        }
        
        protected override void SaveState(bool isOn)
        {
            UserPreferences.VoiceoversEnabled = isOn;
        }
    }
}
