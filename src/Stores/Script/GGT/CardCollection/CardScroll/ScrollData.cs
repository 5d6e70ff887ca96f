using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items of a scroll list, in their order in the list. By default they are the ScrollDataItems under this object.
/// </summary>
public class ScrollData : MonoBehaviour
{
    #region Fields

    [SerializeField]
    protected bool m_AutoFeedComponentList = true;

    public List<ScrollDataItem> m_ComponentList = new List<ScrollDataItem>();

    protected bool m_IsInitialized = false;

    #endregion

    #region Properties

    public List<ScrollDataItem> ComponentList
    {
        get { return m_ComponentList; }
    }

    #endregion

    #region Public Methods

    public virtual void Initialization(bool forceInitialized = true)
    {
        if (!m_IsInitialized || forceInitialized)
        {
            if (m_AutoFeedComponentList)
            {
                FeedComponentList();
            }

            m_IsInitialized = true;
        }
    }

    /// <summary>
    /// Fills the list with the items under this object, in their order in the hierarchy (hidden ones included).
    /// </summary>
    public virtual void FeedComponentList()
    {
        m_ComponentList.Clear();
        m_ComponentList.AddRange(GetComponentsInChildren<ScrollDataItem>(true));
    }

    public void SetComponentVisible(ScrollDataItem component, bool isVisible)
    {
        if (component.gameObject.activeSelf != isVisible)
        {
            component.gameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// The index of the item in the list, or -1 when no item has this id.
    /// </summary>
    public int GetIndex(string itemId)
    {
        for (int i = 0; i < m_ComponentList.Count; i++)
        {
            if (m_ComponentList[i] != null && m_ComponentList[i].ItemId == itemId)
            {
                return i;
            }
        }
        return -1;
    }

    public ScrollDataItem GetScrollDataItemItemByItemId(string itemId)
    {
        int index = GetIndex(itemId);
        return (index != -1) ? m_ComponentList[index] : null;
    }

    #endregion
}
