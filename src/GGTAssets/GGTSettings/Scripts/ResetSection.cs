using TelraTia.BelnoTra;
using TelraTia.Settings.Views.Sections;
using UnityEngine;

public class ResetSection : SettingsSection
{
    // Unity Properties -------------------------------------------------------
    [SerializeField]
    private BUIButton m_ResetButton = null;

    // SettingsSection Methods ================================================================================
    protected override void RegisterDelegates()
    {
        base.RegisterDelegates();

        if (m_ResetButton != null)
        {
            m_ResetButton.Released += OnResetButtonReleased;
        }
    }

    protected override void UnregisterDelegates()
    {
        base.UnregisterDelegates();

        if (m_ResetButton != null)
        {
            m_ResetButton.Released -= OnResetButtonReleased;
        }
    }

    // Private Methods =========================================================================================
    private void OnResetButtonReleased(IBUIButton button)
    {
        new GGTResetHandler().ShowConfirmationPrompt();
    }
}
