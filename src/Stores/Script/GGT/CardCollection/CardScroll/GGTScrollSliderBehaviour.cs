/*
 * Keeps a CardCollectionUISlider and the scroller in step in both directions. When the slider
 * moves, MoveBySlider turns its ratio into an offset over the scrollable length. When touch
 * scrolls, each container move writes a new ratio back to the slider, based on the first row's
 * distance from the center. The m_IsDriven flag stops that write-back while the slider is driving.
 * Touch events clear the flag and mark the slider as driven.
 */
using UnityEngine;

public class GGTScrollSliderBehaviour : ScrollBehaviour
{
    private ScrollData m_ScrollData;
    private CardCollectionUISlider m_UISlider;
    private BoxCollider m_BoxCollider;
    private float m_ScrollerLength;
    private float m_IntialFirstRowToCenterDistance;
    private bool m_IsDriven;
    public GGTScrollSliderBehaviour(ScrollItemController scrollItemController,  ScrollData scrollData, CardCollectionUISlider uiSlider, BoxCollider rowCollider) : base(scrollItemController)
    {
        m_ScrollData = scrollData;
        m_UISlider = uiSlider;
        m_BoxCollider = rowCollider;
        // Scrollable length is the total row length minus the visible clip span. For example, 10
        // rows of height 2 with a span of 6 give 20 - 6 = 14. Vertically, begin lies above end.
        m_ScrollerLength = uiSlider.m_IsHorizontal ? m_ScrollData.ComponentList.Count * m_BoxCollider.size.x - (scrollItemController.EndClippingPoint.position.x - scrollItemController.BeginClippingPoint.position.x) :
                                                        m_ScrollData.ComponentList.Count * m_BoxCollider.size.y - (scrollItemController.BeginClippingPoint.position.y - scrollItemController.EndClippingPoint.position.y);
        // Half a row minus the begin-to-center distance. For example, a row of 2 with a center 3
        // from begin gives 1 - 3 = -2.
        m_IntialFirstRowToCenterDistance = uiSlider.m_IsHorizontal ? (m_BoxCollider.size.x / 2f) - (scrollItemController.CenterPoint.position.x - scrollItemController.BeginClippingPoint.position.x) :
                                                        (m_BoxCollider.size.y / 2f) - (scrollItemController.BeginClippingPoint.position.y - scrollItemController.CenterPoint.position.y);
    }

    public bool IsDriven
    {
        get { return m_IsDriven;  }
        set { m_IsDriven = value;  }
    }

    public void MoveBySlider(float ratio)
    {
        // Blocks the slider write-back during this move.
        m_IsDriven = true;
        // For example, a ratio of 0.5 with a length of 14 moves the containers 7 units along the
        // slider's axis, after the controller re-lays them out.
        float residual = ratio * m_ScrollerLength;
        Vector3 tmpPositionOffset = m_UISlider.m_IsHorizontal ? new Vector3(residual, 0f, 0f) : new Vector3(0f, residual, 0f);
        (m_ScrollItemController as GGTScrollItemController).AdjustContainPositions();
        MoveItemContainersByPositionOffset(tmpPositionOffset);
    }

    public override bool OnScrollTouchStart(ScrollTouchController scrollTouchCtrl)
    {
        // Touch takes over: the scroller's moves now update the slider again.
        m_IsDriven = false;
        m_UISlider.IsDriven = true;
        return base.OnScrollTouchStart(scrollTouchCtrl);
    }

    public override void OnScrollTouchMoved(ScrollTouchController scrollTouchCtrl)
    {
        base.OnScrollTouchMoved(scrollTouchCtrl);

        m_IsDriven = false;
        m_UISlider.IsDriven = true;
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        base.OnScrollTouchEnd(scrollTouchCtrl);

        // Releases the slider. m_IsDriven stays false, so momentum moves keep updating it.
        m_UISlider.IsDriven = false;
    }

    protected override void MoveItemContainersByPositionOffset(Vector3 positionOffset)
    {
        base.MoveItemContainersByPositionOffset(positionOffset);
        // Skipped while the slider drives, so the ratio it sent is not written back to it.
        if (m_IsDriven == false)
        {
            ChangeSliderScrollRatio();
        }
    }

    private void ChangeSliderScrollRatio()
    {
        // The ratio is 1 minus how far the first row has travelled past its initial offset,
        // divided by the scrollable length. The two axes use opposite signs because vertical
        // distances are measured from begin downward.
        m_UISlider.CurrentValue = m_UISlider.m_IsHorizontal ? 1 - (m_IntialFirstRowToCenterDistance - GetDistanceToCenter().x) / m_ScrollerLength :
                                                              1 - (GetDistanceToCenter().y + m_IntialFirstRowToCenterDistance) / m_ScrollerLength;
    }

    private Vector3 GetDistanceToCenter()
    {
        // Returns zero if the first entry or its row is missing. An empty component list throws.
        Vector3 fDist = Vector3.zero;
        // Find the distance to the center of the first container
        if (m_ScrollData.m_ComponentList[0] != null)
        {
            GGTScrollRow tScrollRow = (m_ScrollData.m_ComponentList[0] as GGTScrollDataItem).m_GGTScrollRow;
            if (tScrollRow != null)
            {
                fDist = tScrollRow.transform.position - m_ScrollItemController.CenterPoint.transform.position;
            }
        }
        return fDist;
    }
}
