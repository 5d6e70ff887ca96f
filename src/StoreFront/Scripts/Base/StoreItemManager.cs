/*
 * Manages the store's scrolling item list and its opening animation. StartOpeningSequence launches
 * a stoppable coroutine that waits WAITING_TIME seconds and then scrolls the ScrollItemController
 * to the selected item. The m_IsScrollingToSelectedPack flag set at the start of that sequence is
 * cleared by the next item snap, which also re-enables the touch controller's BoxCollider. Awake
 * hides the best-value marker for one project identifier, and OnDestroy stops the coroutine and
 * drops the controller references.
 */
using TelraTia.Extensions;
using UnityEngine;
using System.Collections;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// Manager class that handles the creation of <see cref="StoreItem"/>s when the store view is loaded.
    /// </summary>
    public class StoreItemManager : ItemManager
    {
        /// <summary>
        /// Delay in seconds before the opening scroll; at 1f the selected item starts scrolling one
        /// second after StartOpeningSequence is called.
        /// </summary>
        protected const float WAITING_TIME = 1f;

        public ScrollItemController m_ScrollItemController;
        public ScrollTouchController m_TouchController;

        protected bool m_IsScrollingToSelectedPack;
        protected StoppableCoroutine m_StartSequenceCoroutine;

		[SerializeField]
		private GameObject m_BestValue;

        /// <summary>
        /// Returns the inherited scroll data only when it is a StoreFrontScrollData and null
        /// otherwise, so callers must check for null.
        /// </summary>
        public StoreFrontScrollData ScrollData
        {
            get
            {
                if (m_ScrollData != null && m_ScrollData is StoreFrontScrollData)
                {
                    return m_ScrollData as StoreFrontScrollData;
                }

                return null;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Only the project whose global identifier is "Underground" hides the best-value
            // object; an empty or different identifier keeps it visible.
            if (!string.IsNullOrEmpty(UniqueProjectIdentifier.GlobalIdentifier) && UniqueProjectIdentifier.GlobalIdentifier == "Underground")
            {
			    if (m_BestValue != null)
			    {
				    m_BestValue.SetActive(false);
			    }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Coroutine
            if (m_StartSequenceCoroutine != null)
            {
                m_StartSequenceCoroutine.Stop();
                m_StartSequenceCoroutine = null;
            }

            // Scroll Controller
            m_ScrollItemController = null;
            m_TouchController = null;
        }

        public void StartOpeningSequence(bool goToSelectedItem = true)
        {
            // Each call overwrites the stored handle, which is the one OnDestroy stops.
            m_StartSequenceCoroutine = this.StartStoppableCoroutine(OpeningSequence(goToSelectedItem));
        }

        protected override void OnItemSnap(ScrollDataItem dataItem)
        {
            base.OnItemSnap(dataItem);

            // Only the snap that ends the opening scroll re-enables the touch collider; later
            // snaps skip this block because the flag is cleared here.
            if (m_IsScrollingToSelectedPack)
            {
                if (m_TouchController != null)
                {
                    m_TouchController.GetComponent<BoxCollider>().enabled = true;
                }

                m_IsScrollingToSelectedPack = false;
            }
        }

        protected virtual IEnumerator OpeningSequence(bool goToSelectedItem = true)
        {
            // When goToSelectedItem is false the flag stays false and no scroll runs, so later
            // snaps leave the collider untouched.
            m_IsScrollingToSelectedPack = goToSelectedItem;

            // Wait before scrolling to the selected pack.
            {
                yield return new WaitForSeconds(WAITING_TIME);
            }

            // OPENING SEQUENCE
            if (m_ScrollItemController != null && goToSelectedItem)
            {
                // Snap to the selected item
                m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, 1, isLocalScroll: false, overrideSelectedItem: false);
                yield break;
            }
        }
    }
}
