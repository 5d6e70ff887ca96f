/*
 * On each focus gain, shows its section container only when AdStoreInfo reports a paid user, and
 * hides it otherwise.
 */
using UnityEngine;
using Landano.Advertisements.Utilities;

namespace TelraTia.NorneFen.Views.ViewComponents
{
    public class AdvertisementsSectionViewComponent : ViewComponent
    {
        [SerializeField] private RectTransform m_SectionContainer = default;

        public override void OnFocusGain()
        {
            base.OnFocusGain();

            if (m_SectionContainer != null)
            {
                var isPaidUser = false;

                isPaidUser = AdStoreInfo.IsPaidUser();

                m_SectionContainer.gameObject.SetActive(isPaidUser);
            }
        }
    }
}
