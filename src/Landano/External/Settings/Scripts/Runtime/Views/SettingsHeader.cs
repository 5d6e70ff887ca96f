/*
 * Header bar of the settings screen. At Awake it picks a title localization key for the device
 * orientation. The style setter colors its background and title, and the configuration setter
 * hands the home button's flow effect its action. The title key is chosen only once, so a later
 * orientation change does not update it.
 */
using UnityEngine;
using UnityEngine.UI;
using TelraTia.BelnoTra;
using TelraTia.BelnoTra.Styles;
using TelraTia.Configurations;
using TelraTia.Settings.Configurations;

namespace TelraTia.Settings.Views
{
    public class SettingsHeader : MonoBehaviour, IConfigurable<SettingsConfiguration>, ISettingsConfigurable, IBUIStylable<BUIStyleResource>
    {
        private const string DEBUG_TAG = "NorneFen";

        /// <summary>
        /// Serialized defaults for the two title keys; a value set in the inspector overrides them.
        /// </summary>
        private static class DefaultKeys
        {
            public const string LANDSCAPE = "SETTINGS_TITLE_LABEL";
            public const string PORTRAIT = "SETTINGS_TITLE_LABEL_PORTRAIT";
        }

        [SerializeField] private BUIImage m_Background = default;
        [SerializeField] private BUIText m_TitleText = default;
        [SerializeField] private FlowButtonEffect m_HomeButtonFlowEffect = default;
        [SerializeField] private string m_LandscapeLocalizationKey = DefaultKeys.LANDSCAPE;
        [SerializeField] private string m_PortraitLocalizationKey = DefaultKeys.PORTRAIT;

        public BUIStyleResource Style
        {
            set { SetStyle(value); }
        }

        public SettingsConfiguration Configuration
        {
            set { SetConfiguration(value); }
        }

        // ----- MonoBehaviour ----- //

        private void Awake()
        {
            InitializeText();
        }

        // ----- Private ----- //

        private static void SetColor(Graphic graphic, Color color)
        {
            if (graphic != null)
            {
                graphic.color = color;
            }
        }
        
        /// <summary>
        /// With no HardwareManager instance the header falls back to landscape.
        /// </summary>
        private static bool IsPortrait()
        {
            var isPortrait = false;
            
            if (!HardwareManager.IsInstanceNull)
            {
                isPortrait = HardwareManager.Instance.IsPortrait();
            }

            return isPortrait;
        }

        private void InitializeText()
        {
            if (m_TitleText != null)
            {
                var key = IsPortrait() ? m_PortraitLocalizationKey : m_LandscapeLocalizationKey;

                // An empty key for the chosen orientation leaves whatever key the text already
                // had.
                if (!string.IsNullOrEmpty(key))
                {
                    m_TitleText.LocalizationKey = key;
                }
            }
        }

        private void SetStyle(BUIStyleResource style)
        {
            SetColor(m_Background, style.NeutralColor);
            // The title uses the primary color, while sections color their labels with the button
            // text color.
            SetColor(m_TitleText, style.PrimaryColor);
        }

        private void SetConfiguration(SettingsConfiguration config)
        {
            // A null configuration or a missing effect leaves the previous action in place.
            if(config != null && m_HomeButtonFlowEffect != null)
            {
                m_HomeButtonFlowEffect.Action = config.HomeButtonFlowAction;
            }
        }
    }
}
