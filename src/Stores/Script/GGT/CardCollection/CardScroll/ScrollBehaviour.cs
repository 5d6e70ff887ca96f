using UnityEngine;

/// <summary>
/// How a ScrollItemController's list answers a finger: the list follows the finger along its scroll direction,
/// and comes to rest on the item nearest the center point when the finger lifts.
/// Every move of the item containers, whether from a finger, a scroll or a snap, goes through
/// MoveItemContainersByPositionOffset.
/// </summary>
public class ScrollBehaviour
{
    protected ScrollItemController m_ScrollItemController;

    public ScrollBehaviour(ScrollItemController scrollItemController)
    {
        m_ScrollItemController = scrollItemController;
    }

    #region Touches

    public virtual bool OnScrollTouchStart(ScrollTouchController scrollTouchCtrl)
    {
        m_ScrollItemController.CancelScroll();
        return true;
    }

    public virtual void OnScrollTouchMoved(ScrollTouchController scrollTouchCtrl)
    {
        MoveItemContainersByPositionOffset(scrollTouchCtrl.TouchDelta);
    }

    public virtual void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        ScrollToSelectedItem();
    }

    #endregion

    #region Scrolling

    /// <summary>
    /// Moves the item containers by the offset.
    /// </summary>
    public void Scroll(Vector3 positionOffset)
    {
        MoveItemContainersByPositionOffset(positionOffset);
    }

    /// <summary>
    /// Called by the ScrollItemController each frame, for the moves the behaviour makes on its own.
    /// </summary>
    public virtual void UpdateScroll()
    {
    }

    /// <summary>
    /// Stops the moves the behaviour makes on its own.
    /// </summary>
    public virtual void CancelScroll()
    {
    }

    protected virtual void MoveItemContainersByPositionOffset(Vector3 positionOffset)
    {
        m_ScrollItemController.MoveItemContainers(positionOffset);
    }

    protected void ScrollToSelectedItem()
    {
        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex], true, false);
    }

    #endregion
}
