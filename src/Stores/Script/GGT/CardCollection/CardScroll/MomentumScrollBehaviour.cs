using UnityEngine;

/// <summary>
/// A list flicked by the finger glides on at the finger's speed, slowing down, and comes to rest on the
/// item nearest the center point once it is no faster than the controller's scroll velocity.
/// </summary>
public class MomentumScrollBehaviour : ScrollBehaviour
{
    // Share of the glide speed lost each second
    private const float DECELERATION = 3f;

    private bool m_IsGliding = false;
    // Glide speed along the scroll direction, in units per second
    private float m_GlideVelocity = 0f;

    public MomentumScrollBehaviour(ScrollItemController scrollItemController) : base(scrollItemController)
    {
    }

    public override void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        m_GlideVelocity = Vector3.Dot(scrollTouchCtrl.TouchVelocity, m_ScrollItemController.ScrollDirection);

        if (Mathf.Abs(m_GlideVelocity) > m_ScrollItemController.ScrollVelocity)
        {
            m_IsGliding = true;
        }
        else
        {
            base.OnScrollTouchEnd(scrollTouchCtrl);
        }
    }

    public override void UpdateScroll()
    {
        if (m_IsGliding)
        {
            MoveItemContainersByPositionOffset(m_ScrollItemController.ScrollDirection * m_GlideVelocity * Time.deltaTime);
            m_GlideVelocity *= Mathf.Exp(-DECELERATION * Time.deltaTime);

            if (Mathf.Abs(m_GlideVelocity) <= m_ScrollItemController.ScrollVelocity)
            {
                m_IsGliding = false;
                ScrollToSelectedItem();
            }
        }
    }

    public override void CancelScroll()
    {
        m_IsGliding = false;
    }
}
