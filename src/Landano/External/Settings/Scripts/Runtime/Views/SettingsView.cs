/*
 * Root view of the settings screen; it pushes a SettingsConfiguration into every child and keeps
 * section visibility current. On load it subscribes to configuration updates and applies any
 * configuration already available. It then gathers all sections, inactive ones included, and
 * refreshes their enabled status; each focus gain repeats the refresh. Each applied configuration
 * first inserts the configured custom button rows, once only, then sets Configuration on all
 * ISettingsConfigurable children and reapplies the style.
 */
using UnityEngine;
using TelraTia.BelnoTra.Views;
using TelraTia.Configurations;
using TelraTia.Settings.Configurations;
using TelraTia.Settings.Initialization;
using TelraTia.Settings.Views.Sections;
using System.Collections.Generic;

namespace TelraTia.Settings.Views
{
    public class SettingsView : BUIView
    {
        [Header("Settings View"), SerializeField] private SettingsConfiguration m_Configuration = default;
        [Header("Content"), SerializeField] private GameObject m_Content = default;

        /// <summary>
        /// Gathered after the first configuration pass and null before OnViewLoaded, which
        /// UpdateEnabledSections checks.
        /// </summary>
        private SettingsSection[] m_Sections;
        /// <summary>
        /// Set once the first non-empty custom button list is inserted; later configurations never
        /// add rows again, even if their lists differ.
        /// </summary>
        private bool m_HasCustomButtons;

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);
            
            // Subscribing before the immediate apply means a configuration that arrives later
            // still reaches the view.
            SettingsInitializer.ConfigurationUpdated += OnConfigurationUpdated;
            
            // OnConfigurationUpdated will only do anything if settings has already loaded the configuration 
            OnConfigurationUpdated(SettingsInitializer.Configuration);

            // Passing true includes inactive children, so sections whose own GameObject is hidden
            // are still refreshed.
            m_Sections = GetComponentsInChildren<SettingsSection>(true);
            
            UpdateEnabledSections();
        }

        protected override void OnViewClosed()
        {
            base.OnViewClosed();
            
            // Paired with the subscription in OnViewLoaded, so a closed view leaves no handler on
            // the static event.
            SettingsInitializer.ConfigurationUpdated -= OnConfigurationUpdated;
        }

        protected override void OnFocusGain()
        {
            base.OnFocusGain();
            
            UpdateEnabledSections();
        }

        private void OnConfigurationUpdated(SettingsConfiguration config)
        {
            if (config != null)
            {
                SetConfiguration(config);
                // Runs after SetConfiguration, so rows it has just inserted already exist when the
                // current style is applied.
                SetStyle(m_Style);
            }
        }
        private static void ApplyConfigToChildren(GameObject root, SettingsConfiguration config)
        {
            // Inactive children are included, and the search reaches any depth, so hidden sections
            // and the header also get the configuration.
            var configurables = root.GetComponentsInChildren<ISettingsConfigurable>(true);

            foreach (var configurable in configurables)
            {
                if (configurable != null)
                {
                    configurable.Configuration = config;
                }
            }
        }

        private void ApplyCustomButtons(SettingsConfiguration config)
        {
            // Only the first configuration with at least one custom button inserts rows.
            if (config.CustomButtons.Count > 0 && !m_HasCustomButtons)
            {
                m_HasCustomButtons = true;
                for (int i = 0; i < config.CustomButtons.Count; i++)
                {
                    GameObject newRow = Instantiate(config.CustomButtons[i]);

                    if (newRow != null)
                    {
                        int result = -1;
                        // Characters 3 and 4 of the instantiated name give the target row index: a
                        // prefab named "Row03" instantiates as "Row03(Clone)", Substring(3, 2)
                        // yields "03", and the row goes to sibling index 3.
                        string strPosition = newRow.name.Substring(3, 2);

                        // Passing false keeps the prefab's local layout; the scale is then reset
                        // to one.
                        newRow.transform.SetParent(m_Content.transform, false);
                        newRow.transform.localScale = Vector3.one;

                        // A slice that is not a number falls to the else branch, which places the
                        // row just before the last child.
                        if (int.TryParse(strPosition, out result))
                        {
                            //set position then rename remaining content rows
                            newRow.transform.SetSiblingIndex(result);

                            // Rows after the inserted one are renamed to match their new index in
                            // two digits; with the new row at 3, the row now at index 4 becomes
                            // "Row04".
                            for (int y = result + 1; y < m_Content.transform.childCount; y++)
                            {
                                var row = m_Content.transform.GetChild(y).gameObject;
                                
                                if (row != null)
                                {
                                    row.name = $"Row{y:00}";
                                }
                            }
                        }
                        else
                        {
                            //if no number push before last gameObject
                            newRow.transform.SetSiblingIndex(m_Content.transform.childCount - 2);
                        }
                    }
                }
            }
        }

        private void SetConfiguration(SettingsConfiguration config)
        {
            if (config != null)
            {
                m_Configuration = config;
                
                // Rows are inserted before the configurables are gathered, so the new rows also
                // receive the configuration.
                ApplyCustomButtons(m_Configuration);
                ApplyConfigToChildren(gameObject, m_Configuration);
            }
        }

        private void UpdateEnabledSections()
        {
            if (m_Sections != null)
            {
                for(int i = 0; i < m_Sections.Length; ++i)
                {
                    var section = m_Sections[i];

                    // Null entries are skipped, which covers sections destroyed since they were
                    // gathered.
                    if (section != null)
                    {
                        section.UpdateEnabledStatus();
                    }
                }
            }
        }
    }
}
