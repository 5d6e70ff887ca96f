using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Settings.Configurations
{
    /// <summary>
    /// What the settings view shows: the sections it enables, the rows the game adds to it, the flow action of its
    /// Home button and the store banner.
    /// </summary>
    public class SettingsConfiguration : ScriptableObject
    {
        [Header("Sections"), SerializeField] private List<string> m_EnabledSections = new List<string>();
        [SerializeField] private List<GameObject> m_CustomButtons = new List<GameObject>();

        [Header("Flow"), SerializeField] private string m_HomeButtonFlowAction = default;

        [Header("Store"), SerializeField] private GameObject m_StoreBannerImagePrefab = default;
        [SerializeField] private GameObject m_StoreBannerTextPrefab = default;
        [SerializeField] private Material m_StoreBannerBackgroundMaterial = default;
        [SerializeField] private string m_StoreFlowAction = default;

        public List<GameObject> CustomButtons
        {
            get { return m_CustomButtons; }
        }

        public string HomeButtonFlowAction
        {
            get { return m_HomeButtonFlowAction; }
        }

        public GameObject StoreBannerImagePrefab
        {
            get { return m_StoreBannerImagePrefab; }
        }

        public GameObject StoreBannerTextPrefab
        {
            get { return m_StoreBannerTextPrefab; }
        }

        public Material StoreBannerBackgroundMaterial
        {
            get { return m_StoreBannerBackgroundMaterial; }
        }

        public string StoreFlowAction
        {
            get { return m_StoreFlowAction; }
        }

        // ----- SettingsConfiguration ----- //

        public bool IsSectionEnabled(string sectionId)
        {
            return m_EnabledSections.Contains(sectionId);
        }
    }
}
