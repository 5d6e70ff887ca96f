/*
 * Abstract section whose toggle switch mirrors a stored boolean. Awake seeds the switch from
 * LoadState, and while the component is enabled every ValueChanged event passes the new value to
 * SaveState.
 */
using TelraTia.BelnoTra;
using UnityEngine;

namespace TelraTia.Settings.Views.Sections
{
    public abstract class ToggleSwitchSection : SettingsSection
    {
        [SerializeField, Header("Audio Section")] private BUIToggleSwitch m_ToggleSwitch = default;

        #region MonoBehaviour

        private void Awake()
        {
            if (m_ToggleSwitch != null)
            {
                // Awake runs before the first OnEnable subscribes SaveState, so setting the
                // initial value cannot write it back through ValueChanged.
                m_ToggleSwitch.isOn = LoadState();
            }
        }

        #endregion

        protected override void RegisterDelegates()
        {
            base.RegisterDelegates();

            if (m_ToggleSwitch != null)
            {
                m_ToggleSwitch.ValueChanged += SaveState;
            }
        }
        
        protected override void UnregisterDelegates()
        {
            base.UnregisterDelegates();
            
            if (m_ToggleSwitch != null)
            {
                m_ToggleSwitch.ValueChanged -= SaveState;
            }
        }

        protected abstract bool LoadState();

        protected abstract void SaveState(bool isOn);
    }
}
