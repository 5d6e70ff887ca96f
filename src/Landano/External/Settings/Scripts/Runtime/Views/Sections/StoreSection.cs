/*
 * Settings section that builds a store banner from the configuration once the section is enabled.
 * It spawns image and text prefabs under their anchors and swaps in a copy of the banner
 * background material. It also gives the store button's flow effect the configured action and
 * refreshes its store effect graphics. Initialize can run on every configuration push, so banner
 * objects from the previous run are destroyed before new ones are made.
 */
using TelraTia.BelnoTra;
using TelraTia.Settings.ButtonEffects;
using TelraTia.Settings.Configurations;
using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.Settings.Views.Sections
{
    public class StoreSection : SettingsSection
    {
        [SerializeField, Header("Store Section")] private BUIImage m_StoreBannerBackground = default;
        [SerializeField] private BUIButton m_StoreButton = default;
        [SerializeField] private BUIBackground m_DefaultBackground = default;
        [SerializeField] private RectTransform m_BannerImageAnchor = default;
        [SerializeField] private RectTransform m_BannerTextAnchor = default;

        /// <summary>
        /// Banner instances from the last Initialize, kept so the next call can destroy them; null
        /// when the prefab or anchor was missing.
        /// </summary>
        private GameObject m_StoreBannerImage;
        private GameObject m_StoreBannerText;

        protected override void Initialize(SettingsConfiguration config)
        {
            base.Initialize(config);

            // Unity defers Destroy until the end of the frame, so old and new banners briefly
            // coexist under the anchor.
            if (m_StoreBannerImage != null)
            {
                Destroy(m_StoreBannerImage);
            }
            
            if (m_StoreBannerText != null)
            {
                Destroy(m_StoreBannerText);
            }

            // A null config only clears the old banner and builds nothing new.
            if (config != null)
            {
                m_StoreBannerImage = InstantiateAnchoredPrefab(config.StoreBannerImagePrefab, m_BannerImageAnchor);
                m_StoreBannerText = InstantiateAnchoredPrefab(config.StoreBannerTextPrefab, m_BannerTextAnchor);
                SetBackgroundMaterial(config.StoreBannerBackgroundMaterial);
                SetStoreButtonFlowAction(config.StoreFlowAction);
                InitializeStoreButtonEffect();
            }
        }

        private GameObject InstantiateAnchoredPrefab(GameObject prefab, Transform anchor)
        {
            GameObject ret = null;

            if (prefab != null && anchor != null)
            {
                ret = Instantiate(prefab);
                // Passing false keeps the prefab's local layout relative to the anchor instead of
                // its world position.
                ret.transform.SetParent(anchor, false);
            }
            
            return ret;
        }

        private void SetBackgroundMaterial(Material material)
        {
            if (m_StoreBannerBackground != null && material != null)
            {
                // A fresh copy per call, so changes made through this image do not alter the
                // configuration's material asset.
                m_StoreBannerBackground.material = Instantiate(material);

                if (m_DefaultBackground != null)
                {
                    // The default background is hidden only when a custom material was applied;
                    // with no material it stays visible.
                    m_DefaultBackground.enabled = false;
                }
            }
        }

        private void SetStoreButtonFlowAction(string action)
        {
            if (m_StoreButton != null)
            {
                // Both button effects are optional components on the button; a missing one is
                // skipped.
                var flowButtonAction = m_StoreButton.GetComponent<FlowButtonEffect>();

                if (flowButtonAction != null)
                {
                    flowButtonAction.Action = action;
                }
            }
        }

        private void InitializeStoreButtonEffect()
        {
            if (m_StoreButton != null)
            {
                var storeButtonEffect = m_StoreButton.GetComponent<StoreButtonEffect>();

                if (storeButtonEffect != null)
                {
                    storeButtonEffect.SetGraphics();
                }
            }
        }
    }
}
