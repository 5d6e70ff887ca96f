/*
 * Base for one collapsible row of the settings screen. A configuration pushed in through the
 * Configuration setter decides, by the serialized section id, whether the row's container is
 * hidden and whether the derived Initialize hook runs. Styling recolors the background and label.
 * Enabling and disabling the component pair RegisterDelegates with UnregisterDelegates, so
 * subclasses stay subscribed only while active.
 */
using UnityEngine;
using UnityEngine.UI;
using TelraTia.BelnoTra;
using TelraTia.BelnoTra.Styles;
using TelraTia.Configurations;
using TelraTia.Settings.Configurations;

namespace TelraTia.Settings.Views.Sections
{
    public class SettingsSection : BUIExpandableSection, IConfigurable<SettingsConfiguration>, IBUIStylable<BUIStyleResource>, ISettingsConfigurable 
    {
        [SerializeField] protected BUIImage m_Background = default;
        [SerializeField] protected BUIText m_Label = default;
        [SerializeField] protected RectTransform m_SectionContainer = default;
        /// <summary>
        /// Passed to SettingsConfiguration.IsSectionEnabled; each section instance sets its own id
        /// in the inspector.
        /// </summary>
        [SerializeField] protected string m_SectionId = default;

        /// <summary>
        /// Stays null until a configuration is pushed in; while null, IsSectionEnabled reports
        /// false and the next status update hides the container.
        /// </summary>
        protected SettingsConfiguration m_Configuration;

        public SettingsConfiguration Configuration
        {
            set { SetConfiguration(value); }
        }

        // ----- BUIStyle ----- //

        public BUIStyleResource Style
        {
            set { SetStyle(value); }
        }

        // ----- MonoBehaviour ----- //

        protected override void OnDisable()
        {
            base.OnDisable();

            UnregisterDelegates();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Subscriptions are added on every enable and removed on every disable, so a section
            // toggled many times holds at most one set of handlers.
            RegisterDelegates();
        }

        // ----- SettingsSection ----- //
        
        public void SetStyle(BUIStyleResource style)
        {
            // A null style leaves the current colors unchanged.
            if (style != null)
            {
                SetColor(m_Background, style.NeutralColor);
                // The label takes the normal-state button text color, not the primary color the
                // header gives its title.
                SetColor(m_Label, style.ButtonTextColors.normalColor);
            }
        }

        /// <summary>
        /// SettingsView calls this on load and on each focus gain, so the container follows the
        /// current configuration without a new push.
        /// </summary>
        public virtual void UpdateEnabledStatus()
        {
            SetSectionActive(IsSectionEnabled());
        }

        // ----- Protected ----- //

        protected virtual void Initialize(SettingsConfiguration config)
        {
            // Implement in derived class to provide extended configuration features.
        }

        protected virtual bool IsSectionEnabled()
        {
            // Both a configuration and its approval of m_SectionId are needed; a missing
            // configuration gives false.
            return m_Configuration != null && m_Configuration.IsSectionEnabled(m_SectionId);
        }

        protected virtual void RegisterDelegates()
        {
            // Implement in derived class to register for delegate events that the derived section should monitor.
        }

        /// <summary>
        /// An enabled section runs Initialize but is not reactivated here; a container hidden
        /// earlier is shown again only through UpdateEnabledStatus.
        /// </summary>
        protected virtual void SetConfiguration(SettingsConfiguration config)
        {
            m_Configuration = config;

            if (IsSectionEnabled())
            {
                Initialize(config);
            }
            else
            {
                SetSectionActive(false);
            }
        }

        /// <summary>
        /// Only the inner container is toggled, not this GameObject, so the section keeps receiving
        /// status updates while hidden.
        /// </summary>
        protected void SetSectionActive(bool isSectionActive)
        {
            if (m_SectionContainer != null)
            {
                m_SectionContainer.gameObject.SetActive(isSectionActive);
            }
        }

        protected virtual void UnregisterDelegates()
        {
            // Delegates don't get automatically cleared when disabled, so it's up to the derived class to unregister
            // what it registered.
        }

        // ----- Private ----- //

        private static void SetColor(Graphic graphic, Color color)
        {
            // Unassigned serialized graphics are skipped.
            if (graphic != null)
            {
                graphic.color = color;
            }
        }
    }
}
