using System;
using UnityEngine;

/// <summary>
/// Scrolls the items of a ScrollData along one axis, from the begin clipping point towards the end clipping point.
/// The items are laid out one after the other (their size plus the fixed padding apart); the first one starts at
/// the begin clipping point, and items outside the clipping points are hidden. A looping list wraps its items
/// around the center point, so there are always items on both sides.
/// The item containers are the slots of the list in their order on screen: SelectedIndex is the slot at the
/// center point, and ScrollItemReferenceIndex tells which item of the ScrollData each slot holds.
/// Touches reach the ScrollBehaviour through a ScrollTouchController. Observers are notified with
/// eNotifyState.ITEM_SNAPPED each time a scroll comes to rest on an item or an item is snapped to.
/// </summary>
public class ScrollItemController : Subject
{
    #region Enums

    public enum eNotifyState
    {
        ITEM_SNAPPED
    }

    #endregion

    #region Fields

    [SerializeField]
    protected ScrollData m_ScrollData;

    [SerializeField]
    protected Transform m_CenterPoint;
    [SerializeField]
    protected Transform m_BeginClippingPoint;
    [SerializeField]
    protected Transform m_EndClippingPoint;

    [SerializeField]
    protected bool m_IsVertical = false;
    [SerializeField]
    protected bool m_IsLoop = false;

    // Speed of ScrollToNext, ScrollToPrevious and of the snaps, in units per second
    [SerializeField]
    protected float m_ScrollVelocity = 500f;

    // Space left between two items
    [SerializeField]
    protected float m_FixedPadding = 0f;

    protected ScrollBehaviour m_ScrollBehaviour;

    protected int[] m_ScrollItemReferenceIndex = new int[0];
    protected int m_SelectedIndex = 0;

    private bool m_IsInitialized = false;

    // How far the list has scrolled from its start position, along the scroll direction
    private float m_ScrollOffset = 0f;
    private float m_ItemSize = 0f;
    private float m_ItemSpacing = 0f;

    private bool m_IsScrollingToItem = false;
    private float m_ScrollDistanceLeft = 0f;
    private float m_ScrollToVelocity = 0f;
    // The item that stays selected during a scroll to it, or -1
    private int m_OverriddenItemIndex = -1;

    private bool m_IsLoopScrolling = false;
    private float m_LoopVelocity = 0f;

    #endregion

    #region Properties

    public ScrollData ScrollData
    {
        get { return m_ScrollData; }
    }

    public ScrollBehaviour ScrollBehaviour
    {
        get { return m_ScrollBehaviour; }
        set { m_ScrollBehaviour = value; }
    }

    public Transform CenterPoint
    {
        get { return m_CenterPoint; }
    }

    public Transform BeginClippingPoint
    {
        get { return m_BeginClippingPoint; }
    }

    public Transform EndClippingPoint
    {
        get { return m_EndClippingPoint; }
    }

    public bool IsVertical
    {
        get { return m_IsVertical; }
    }

    public float ScrollVelocity
    {
        get { return m_ScrollVelocity; }
    }

    /// <summary>
    /// The way the items go from the begin clipping point: down a vertical list, right along a horizontal one.
    /// </summary>
    public Vector3 ScrollDirection
    {
        get { return m_IsVertical ? Vector3.down : Vector3.right; }
    }

    /// <summary>
    /// For each slot of the list, in its order on screen, the index in the ScrollData of the item it holds.
    /// </summary>
    public int[] ScrollItemReferenceIndex
    {
        get { return m_ScrollItemReferenceIndex; }
    }

    /// <summary>
    /// The slot at the center point.
    /// </summary>
    public int SelectedIndex
    {
        get { return m_SelectedIndex; }
    }

    #endregion

    #region MonoBehaviour

    protected virtual void Start()
    {
        Initialize();
    }

    protected virtual void Update()
    {
        m_ScrollBehaviour.UpdateScroll();

        if (m_IsLoopScrolling)
        {
            m_ScrollBehaviour.Scroll(-ScrollDirection * m_LoopVelocity * Time.deltaTime);
        }
        else if (m_IsScrollingToItem)
        {
            float step = Mathf.MoveTowards(0f, m_ScrollDistanceLeft, m_ScrollToVelocity * Time.deltaTime);
            m_ScrollDistanceLeft -= step;
            m_ScrollBehaviour.Scroll(-ScrollDirection * step);

            if (m_ScrollDistanceLeft == 0f)
            {
                m_IsScrollingToItem = false;
                m_OverriddenItemIndex = -1;
                UpdateSelectedIndex();

                NotifyObservers(eNotifyState.ITEM_SNAPPED);
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Scrolls at the given velocity until the item at index is at the center point.
    /// A local scroll takes the shortest way to it (around a looping list); otherwise the list goes by its items
    /// in their order. Overriding the selected item selects it at once instead of when it gets there.
    /// An index past either end wraps around a looping list and stops at the end of the others.
    /// </summary>
    public void ScrollTo(float velocity, int index, bool isLocalScroll = true, bool overrideSelectedItem = true)
    {
        index = GetListIndex(index);
        CancelScroll();

        int currentIndex = m_ScrollItemReferenceIndex[m_SelectedIndex];
        float itemPosition = isLocalScroll ? GetItemPosition(index) : GetItemPosition(currentIndex) + (index - currentIndex) * m_ItemSpacing;

        m_ScrollDistanceLeft = itemPosition - GetCenterPosition();
        m_ScrollToVelocity = velocity;
        m_IsScrollingToItem = true;

        if (overrideSelectedItem)
        {
            m_OverriddenItemIndex = index;
            UpdateSelectedIndex();
        }
    }

    public void ScrollTo(float velocity, string itemId, bool isLocalScroll = true, bool overrideSelectedItem = true)
    {
        ScrollTo(velocity, m_ScrollData.GetIndex(itemId), isLocalScroll, overrideSelectedItem);
    }

    /// <summary>
    /// Puts the item at index at the center point at once, and tells the observers it is there.
    /// </summary>
    public virtual void SnapToItem(int index)
    {
        CancelScroll();
        m_ScrollBehaviour.Scroll(-ScrollDirection * (GetItemPosition(GetListIndex(index)) - GetCenterPosition()));
        NotifyObservers(eNotifyState.ITEM_SNAPPED);
    }

    public void SnapToItem(string itemId)
    {
        SnapToItem(m_ScrollData.GetIndex(itemId));
    }

    public void ScrollToNext()
    {
        ScrollTo(m_ScrollVelocity, m_ScrollItemReferenceIndex[m_SelectedIndex] + 1, true, false);
    }

    public void ScrollToPrevious()
    {
        ScrollTo(m_ScrollVelocity, m_ScrollItemReferenceIndex[m_SelectedIndex] - 1, true, false);
    }

    /// <summary>
    /// Keeps scrolling at the given velocity, forward to the next items or back to the previous ones, until StopScroll.
    /// </summary>
    public void ScrollLoop(float velocity, bool isForward)
    {
        CancelScroll();
        m_LoopVelocity = isForward ? velocity : -velocity;
        m_IsLoopScrolling = true;
    }

    /// <summary>
    /// Stops the scroll under way and brings the list to rest on the selected item.
    /// </summary>
    public void StopScroll()
    {
        CancelScroll();
        ScrollTo(m_ScrollVelocity, m_ScrollItemReferenceIndex[m_SelectedIndex], true, false);
    }

    /// <summary>
    /// Stops the scroll under way where it is (a finger takes the list).
    /// </summary>
    public void CancelScroll()
    {
        m_IsLoopScrolling = false;
        m_IsScrollingToItem = false;
        m_OverriddenItemIndex = -1;
        m_ScrollBehaviour.CancelScroll();
        UpdateSelectedIndex();
    }

    /// <summary>
    /// Lays the items of the ScrollData out again from the start, in their current order.
    /// </summary>
    public void ResetScrollController()
    {
        if (!m_IsInitialized)
        {
            Initialize();
            return;
        }

        int count = m_ScrollData.m_ComponentList.Count;
        m_ScrollItemReferenceIndex = new int[count];
        for (int i = 0; i < count; i++)
        {
            m_ScrollItemReferenceIndex[i] = i;
        }
        m_SelectedIndex = 0;

        m_ItemSize = 0f;
        if (count > 0)
        {
            BoxCollider itemCollider = m_ScrollData.m_ComponentList[0].GetComponent<BoxCollider>();
            if (itemCollider != null)
            {
                m_ItemSize = Mathf.Abs(Vector3.Dot(itemCollider.bounds.size, ScrollDirection));
            }
        }
        m_ItemSpacing = m_ItemSize + m_FixedPadding;

        CancelScroll();
        AdjustItemContainerPosition();
    }

    public int GetItemIndexByItemId(string itemId)
    {
        return m_ScrollData.GetIndex(itemId);
    }

    /// <summary>
    /// Moves the item containers by the offset, along the scroll direction only. A list that doesn't loop stops
    /// with its first or its last item at the center point.
    /// </summary>
    public void MoveItemContainers(Vector3 positionOffset)
    {
        m_ScrollOffset -= Vector3.Dot(positionOffset, ScrollDirection);

        int count = m_ScrollItemReferenceIndex.Length;
        if (count > 0)
        {
            if (m_IsLoop)
            {
                m_ScrollOffset = Mathf.Repeat(m_ScrollOffset, count * m_ItemSpacing);
            }
            else
            {
                m_ScrollOffset = Mathf.Clamp(m_ScrollOffset, GetItemHomePosition(0) - GetCenterPosition(), GetItemHomePosition(count - 1) - GetCenterPosition());
            }
        }

        LayOutItemContainers();
    }

    #endregion

    #region Protected Methods

    protected virtual void Initialize(bool force = false)
    {
        if (m_IsInitialized && !force)
        {
            return;
        }

        m_IsInitialized = true;
        m_ScrollData.Initialization(false);

        if (m_ScrollBehaviour == null)
        {
            m_ScrollBehaviour = new ScrollBehaviour(this);
        }

        ResetScrollController();
    }

    /// <summary>
    /// Puts the item containers back at their start position, the first item from the begin clipping point.
    /// </summary>
    protected void AdjustItemContainerPosition()
    {
        m_ScrollOffset = 0f;
        LayOutItemContainers();
    }

    #endregion

    #region Private Methods

    private void LayOutItemContainers()
    {
        int count = m_ScrollItemReferenceIndex.Length;
        float[] positions = new float[count];
        float endPosition = GetPosition(m_EndClippingPoint.position);

        for (int i = 0; i < count; i++)
        {
            ScrollDataItem item = m_ScrollData.m_ComponentList[i];
            positions[i] = GetItemPosition(i);

            Vector3 itemPosition = item.transform.position;
            item.transform.position = itemPosition + ScrollDirection * (positions[i] - GetPosition(itemPosition));

            bool isInside = positions[i] + m_ItemSize * 0.5f > 0f && positions[i] - m_ItemSize * 0.5f < endPosition;
            m_ScrollData.SetComponentVisible(item, isInside);
        }

        // The slots hold the items in their order on screen
        for (int i = 0; i < count; i++)
        {
            m_ScrollItemReferenceIndex[i] = i;
        }
        Array.Sort(positions, m_ScrollItemReferenceIndex);

        UpdateSelectedIndex();
    }

    private void UpdateSelectedIndex()
    {
        if (m_OverriddenItemIndex != -1)
        {
            m_SelectedIndex = Array.IndexOf(m_ScrollItemReferenceIndex, m_OverriddenItemIndex);
            return;
        }

        float centerPosition = GetCenterPosition();
        float closestDistance = float.MaxValue;
        for (int i = 0; i < m_ScrollItemReferenceIndex.Length; i++)
        {
            float distance = Mathf.Abs(GetItemPosition(m_ScrollItemReferenceIndex[i]) - centerPosition);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                m_SelectedIndex = i;
            }
        }
    }

    // An index of the ScrollData: wrapped around a looping list, kept within the others
    private int GetListIndex(int index)
    {
        int count = m_ScrollItemReferenceIndex.Length;
        if (m_IsLoop)
        {
            return ((index % count) + count) % count;
        }
        return Mathf.Clamp(index, 0, count - 1);
    }

    // Where a point is along the scroll direction, from the begin clipping point
    private float GetPosition(Vector3 point)
    {
        return Vector3.Dot(point - m_BeginClippingPoint.position, ScrollDirection);
    }

    private float GetCenterPosition()
    {
        return GetPosition(m_CenterPoint.position);
    }

    private float GetItemHomePosition(int index)
    {
        return (index + 0.5f) * m_ItemSpacing;
    }

    // Where the item is now; in a looping list, within half the list's length of the center point
    private float GetItemPosition(int index)
    {
        float position = GetItemHomePosition(index) - m_ScrollOffset;
        if (m_IsLoop)
        {
            float length = m_ScrollItemReferenceIndex.Length * m_ItemSpacing;
            float start = GetCenterPosition() - length * 0.5f;
            position = start + Mathf.Repeat(position - start, length);
        }
        return position;
    }

    #endregion
}
