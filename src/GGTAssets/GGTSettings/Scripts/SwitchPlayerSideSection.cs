/*
 * Settings section that binds one toggle to GGTUserPreferences.SwitchPlayerSideEnabled. Awake
 * shows the stored value on the toggle, RegisterDelegates subscribes to its ValueChanged, and
 * every change is written to the preference at once. Each use of the toggle is null-checked, so
 * the section still works when no toggle is assigned.
 */
using TelraTia.BelnoTra;
using TelraTia.Settings.Configurations;
using TelraTia.Settings.Views.Sections;
using UnityEngine;

public class SwitchPlayerSideSection : SettingsSection 
{   
    // Unity Properties -------------------------------------------------------
    [SerializeField]
    private BUIToggleSwitch m_SwitchPlayerSideToggle = null;

    // MonoBehaviour Methods ===============================================================================
    private void Awake()
    {
        if (m_SwitchPlayerSideToggle != null)
        {
            m_SwitchPlayerSideToggle.isOn = GGTUserPreferences.SwitchPlayerSideEnabled;
        }
    }

    // SettingsSection Methods ================================================================================
    protected override void RegisterDelegates()
    {
        base.RegisterDelegates();

        if (m_SwitchPlayerSideToggle != null)
        {
            m_SwitchPlayerSideToggle.ValueChanged += OnSwitchPlayerSideToggleValueChanged;
        }
    }

    protected override void UnregisterDelegates()
    {
        base.UnregisterDelegates();

        if (m_SwitchPlayerSideToggle != null)
        {
            // Removes the same handler that RegisterDelegates added, so a register/unregister pair
            // leaves no subscription behind.
            m_SwitchPlayerSideToggle.ValueChanged -= OnSwitchPlayerSideToggleValueChanged;
        }
    }

    // Private Methods =========================================================================================
    private void OnSwitchPlayerSideToggleValueChanged(bool isOn)
    {
		GGTUserPreferences.SwitchPlayerSideEnabled = isOn;
    }
}
