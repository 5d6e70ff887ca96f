/*
 * Deactivates its own game object whenever the store banner should show or the user is paid.
 */
using UnityEngine;
using Landano.Advertisements.Utilities;

namespace Landano.Advertisements.Utilities
{
    public class AdRemoval : MonoBehaviour
    {
        private void Awake()
        {
            if (AdvertisementHelper.ShouldShowStoreBanner() || AdStoreInfo.IsPaidUser())
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Repeats the check every frame, so a purchase made later still hides the object.
        /// </summary>
        private void Update()
        {
            if (AdvertisementHelper.ShouldShowStoreBanner() || AdStoreInfo.IsPaidUser())
            {
                gameObject.SetActive(false);
            }
        }
    }
}
