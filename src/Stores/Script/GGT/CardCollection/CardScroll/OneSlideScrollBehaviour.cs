using UnityEngine;

/// <summary>
/// One item a swipe: when the finger lifts, the list goes on to the next or the previous item, whichever way the
/// finger went, or back to the item it started from when the finger hardly moved.
/// </summary>
public class OneSlideScrollBehaviour : ScrollBehaviour
{
    // Share of the distance from the begin clipping point to the center point a swipe must go
    private const float MIN_SLIDE_RATIO = 0.1f;

    private int m_StartItemIndex;
    // How far the finger moved the list, along the scroll direction
    private float m_SlideDistance;

    public OneSlideScrollBehaviour(ScrollItemController scrollItemController) : base(scrollItemController)
    {
    }

    public override bool OnScrollTouchStart(ScrollTouchController scrollTouchCtrl)
    {
        bool isHandled = base.OnScrollTouchStart(scrollTouchCtrl);

        m_StartItemIndex = m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex];
        m_SlideDistance = 0f;

        return isHandled;
    }

    public override void OnScrollTouchMoved(ScrollTouchController scrollTouchCtrl)
    {
        base.OnScrollTouchMoved(scrollTouchCtrl);

        m_SlideDistance += Vector3.Dot(scrollTouchCtrl.TouchDelta, m_ScrollItemController.ScrollDirection);
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        float minSlideDistance = MIN_SLIDE_RATIO * Vector3.Distance(m_ScrollItemController.BeginClippingPoint.position, m_ScrollItemController.CenterPoint.position);

        int itemIndex = m_StartItemIndex;
        if (m_SlideDistance <= -minSlideDistance)
        {
            // The items went back towards the begin clipping point: the next one comes in
            itemIndex++;
        }
        else if (m_SlideDistance >= minSlideDistance)
        {
            itemIndex--;
        }

        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, itemIndex, true, false);
    }
}
