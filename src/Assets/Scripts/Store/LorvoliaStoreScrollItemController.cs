/*
 * Adds store behavior to the scroll controller. It applies iPad padding and sends a notification
 * after each index snap. On every notification it compares the selected data index with the last
 * one. When the index changed, or on the first snap, it stops voice-overs, uncenters the old pack
 * and centers the new one.
 */
using UnityEngine;

public class LorvoliaStoreScrollItemController : ScrollItemController
{
    [SerializeField] protected float m_IpadFixedPadding = 55.0f;
    protected bool m_FirstSnapDone = false;
    /// <summary>
    /// Starts at int.MaxValue, which no list index reaches, so the data's bounds check ignores the
    /// first uncenter call.
    /// </summary>
    protected int m_CurrentScrollIndex = int.MaxValue;

    protected override void Initialize(bool force = false)
    {
        if(GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            // This is set before base.Initialize so the base setup sees the iPad value.
            m_FixedPadding = m_IpadFixedPadding;
        }
        base.Initialize(force);
    }

    public override void SnapToItem(int index)
    {
        base.SnapToItem(index);
        NotifyObservers(eNotifyState.ITEM_SNAPPED);
    }

    public void HideAll()
    {
        (m_ScrollData as LorvoliaStoreScrollData).HideAll();
    }

    public StorePackPresentationController StartPackPayoff(string packId)
    {
        SnapToItem(packId);

        // If packId is not found, index is -1, which HideAll treats as no exception, so every pack
        // is hidden and null is returned.
        int index = m_ScrollData.GetIndex(packId);
        (m_ScrollData as LorvoliaStoreScrollData).HideAll(index);
    
        if(index != -1)
        {
            LorvoliaStoreScrollDataItem item = m_ScrollData.m_ComponentList[index] as LorvoliaStoreScrollDataItem;
            if(item != null && item.StorePackPresentationController != null)
            {
                return item.StorePackPresentationController;
            }
        }

        return null;
    }

    public override void NotifyObservers(object args)
    {
        base.NotifyObservers(args);

        bool snap = false;
        // snap is true only on the first ITEM_SNAPPED notification for this object, which forces a
        // recenter even when the index is unchanged.
        if (args is eNotifyState && (eNotifyState)args == eNotifyState.ITEM_SNAPPED && !m_FirstSnapDone)
        {
            m_FirstSnapDone = true;
            snap = true;
        }

        int scrollIndex = ScrollItemReferenceIndex[SelectedIndex];
        if (scrollIndex != m_CurrentScrollIndex || snap)
        {
            VOController.StopAllVoiceOvers();

            LorvoliaStoreScrollData data = m_ScrollData as LorvoliaStoreScrollData;

            data.OnPackUncenteredOnScreen(m_CurrentScrollIndex);
            data.OnPackCenteredOnScreen(scrollIndex, snap);

            m_CurrentScrollIndex = scrollIndex;
        }        
    }
}
