/*
 * Builds and orders the store's scrolling list of pack items. FeedComponentList creates one
 * LorvoliaStoreScrollDataItem per product id in GameConstants.STORE_PRIORITY_PACK_ORDER.
 * Initialization hides every component after feeding. Init then calls Reorder so unpurchased packs
 * come before purchased ones. The centering and hiding methods forward to the item at a list
 * index, so callers must use indexes into the list as Reorder left it.
 */
using TelraTia.UnityIAP.Products;
using TelraTia.StoreFront;
using TelraTia.UnityIAP;
using System.Collections.Generic;
using UnityEngine;

public class LorvoliaStoreScrollData : ScrollData
{
    protected const string PACK_PREFAB_PATH = "Prefabs/Store/StorePack";

    protected List<string> m_PackOrder = new List<string>();

    public override void Initialization(bool forceInitialized = true)
    {
        // forceInitialized defaults to true, so a plain call reruns the setup every time. Passing
        // false runs it only on the first call.
        if (!m_IsInitialized || forceInitialized)
        {
            ApplicationServices.Instance.TrainResourcesService.LoadAllTrainResources();

            if (m_AutoFeedComponentList)
            {
                FeedComponentList();
            }

            foreach(var component in m_ComponentList)
            {
                SetComponentVisible(component, false);
            }

            m_IsInitialized = true;
        }
    }

    public override void FeedComponentList()
    {
        // A list that is already populated is kept as is, so running initialization again does not
        // create duplicate packs.
        if (m_ComponentList != null && m_ComponentList.Count > 0)
        {
            return;
        }

        var packPrefab = Resources.Load<LorvoliaStoreScrollDataItem>(PACK_PREFAB_PATH);

        List<string> productIdList = GameConstants.STORE_PRIORITY_PACK_ORDER;
        for (int i = 0; i < productIdList.Count; i++)
        {
            var instantiatedPack = UnityEngine.Object.Instantiate(packPrefab);
            instantiatedPack.transform.parent = this.transform;
            instantiatedPack.transform.localPosition = Vector3.zero;
            instantiatedPack.transform.localEulerAngles = Vector3.zero;
            instantiatedPack.transform.localScale = Vector3.one;

            string productId = productIdList[i];
            instantiatedPack.gameObject.name = productId;
            // This is set before Init below because the item's Init passes m_ItemId on to its
            // presentation controller.
            instantiatedPack.ItemId = productId;
            instantiatedPack.StorePackController.PackName = productId;
            instantiatedPack.Init ();
            
            m_ComponentList.Add(instantiatedPack);
        }
    }

    public void Init()
    {
        Reorder();
    }

    public void OnPackCenteredOnScreen(int index, bool snap)
    {
        if (m_ComponentList != null && m_ComponentList.Count > index)
        {
            LorvoliaStoreScrollDataItem item = m_ComponentList[index] as LorvoliaStoreScrollDataItem;
            if(item != null)
            {
                item.OnPackCenteredOnScreen(snap);
            }
        }
    }

    public void OnPackUncenteredOnScreen(int index)
    {
        // Only the upper bound is checked. The scroll controller's starting index of int.MaxValue
        // fails this test, so that first call does nothing.
        if (m_ComponentList != null && m_ComponentList.Count > index)
        {
            LorvoliaStoreScrollDataItem item = m_ComponentList[index] as LorvoliaStoreScrollDataItem;
            if (item != null)
            {
                item.OnPackUncentered();
            }
        }
    }

    public void HideAll(int exception = -1)
    {
        // exception is the one list index to skip. The default of -1 matches no index, so every
        // item is hidden.
        for (int i=0 ; i<m_ComponentList.Count ; ++i)
        {
            if (i != exception)
            {
                LorvoliaStoreScrollDataItem item = m_ComponentList[i] as LorvoliaStoreScrollDataItem;
                if (item != null)
                {
                    item.HideAll();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds m_ComponentList in two passes over the priority order. The first pass moves each
    /// unpurchased item in, in priority order. The second pass appends the leftover items, again in
    /// priority order. For an order of A, B, C with B purchased, the result is A, C, B. Items whose
    /// ItemId is not in the order are not put back.
    /// </summary>
    protected void Reorder()
    {
        m_PackOrder.Clear();
        m_PackOrder.AddRange(GameConstants.STORE_PRIORITY_PACK_ORDER);

        List<ScrollDataItem> items = new List<ScrollDataItem>();
        items.AddRange(m_ComponentList);
        m_ComponentList.Clear();

        //Add and remove items based on purchase status
        for (int i = 0; i < m_PackOrder.Count; ++i)
        {
            for (int j = items.Count - 1; j >= 0; --j)
            {
                StoreProduct product = SingletonComponent<Store>.Instance.GetProduct(items[j].ItemId);
                if (product != null)
                {
                    // An item is taken only when its product exists, its id matches this slot and
                    // it is unpurchased. The break ends the search for this slot after the first
                    // match.
                    if (m_PackOrder[i] == items[j].ItemId && !SingletonComponent<Store>.Instance.GetProduct(items[j].ItemId).IsPurchased)
                    {
                        m_ComponentList.Add(items[j]);
                        items.RemoveAt(j);
                        break;
                    }
                }
                else
                {
                    Debudge.Log("Null product for : " + items[j].ItemId);
                }
            }
        }

        //Readd purchased items with the same primary order
        for (int i = 0; i < m_PackOrder.Count; ++i)
        {
            for (int j = items.Count - 1; j >= 0; --j)
            {
                // Purchase status is not checked here, so any leftover item matching the slot is
                // appended, including one whose product lookup returned null.
                if (m_PackOrder[i] == items[j].ItemId)
                {
                    m_ComponentList.Add(items[j]);
                    break;
                }
            }
        }
    }
}
