/*
 * Writes the app's version label into a text field once at Awake; a null or empty label leaves the
 * text's existing value.
 */
using UnityEngine;
using TelraTia.BelnoTra;

namespace TelraTia.Settings.Views
{
    public class SettingsVersionText : MonoBehaviour
    {
        [SerializeField] private BUIText m_Text = default;

        // ----- MonoBehaviour ----- //

        private void Awake()
        {
            InitializeText();
        }

        // ----- Private ----- //

        private static string GetAppVersion()
        {
            string ret = null;

            ret = Utils.GetVersionLabelString();
            
            return ret;
        }

        private void InitializeText()
        {
            if (m_Text != null)
            {
                string version = GetAppVersion();

                if (!string.IsNullOrEmpty(version))
                {
                    m_Text.Value = version;
                }
            }
        }
    }
}
