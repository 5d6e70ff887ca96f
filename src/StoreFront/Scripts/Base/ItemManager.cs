using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// Base of the managers that look after the items of a scroll list. The scroll controller that scrolls
    /// the manager's ScrollData tells it of each item the list comes to rest on (OnItemSnap).
    /// </summary>
    public class ItemManager : Observer
    {
        [SerializeField]
        protected ScrollData m_ScrollData;

        private ScrollItemController m_ScrollDataController;

        protected virtual void Awake()
        {
            foreach (ScrollItemController scrollItemController in FindObjectsOfType<ScrollItemController>())
            {
                if (scrollItemController.ScrollData == m_ScrollData)
                {
                    m_ScrollDataController = scrollItemController;
                    m_ScrollDataController.RegisterObserver(this);
                    break;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_ScrollDataController != null)
            {
                m_ScrollDataController.UnregisterObserver(this);
                m_ScrollDataController = null;
            }
        }

        public override void OnNotify(ISubject aSubject, object aArgs)
        {
            base.OnNotify(aSubject, aArgs);

            if (aSubject == m_ScrollDataController && aArgs is ScrollItemController.eNotifyState && (ScrollItemController.eNotifyState)aArgs == ScrollItemController.eNotifyState.ITEM_SNAPPED)
            {
                OnItemSnap(m_ScrollData.m_ComponentList[m_ScrollDataController.ScrollItemReferenceIndex[m_ScrollDataController.SelectedIndex]]);
            }
        }

        protected virtual void OnItemSnap(ScrollDataItem dataItem)
        {
        }
    }
}
