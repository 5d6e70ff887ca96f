using UnityEngine;

/// <summary>
/// An item of a scroll list. Its GameObject is the container the ScrollItemController moves along the list.
/// </summary>
public class ScrollDataItem : MonoBehaviour
{
    [SerializeField]
    protected string m_ItemId;

    public string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }
}
