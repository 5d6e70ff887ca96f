/*
 * Toggle section bound to the stored sound-effects preference, read into the switch at Awake and
 * written on each change.
 */
using TelraTia.Settings.Configurations;
using UnityEngine;

namespace TelraTia.Settings.Views.Sections
{
    public class SoundEffectsSection : ToggleSwitchSection
    {
        protected override bool LoadState()
        {
            return UserPreferences.SoundEffectsEnabled;
        }

        protected override void SaveState(bool isOn)
        {
            UserPreferences.SoundEffectsEnabled = isOn;
        }
    }
}
