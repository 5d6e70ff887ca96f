/*
 * A slider that marks itself as user-controlled (IsDriven false) as soon as a touch begins or
 * moves.
 */
using UnityEngine;

public class CardCollectionUISlider : UISlider
{
    private bool m_IsDriven = true;

    private const float SLIDER_MOVE_RATIO_ADJUST_IPAD = 0.1f;

    public bool IsDriven { get { return m_IsDriven; } set { m_IsDriven = value; } }

    // Events
    public override bool OnTouchBegan(TouchEvent evt)
    {
        m_IsDriven = false;
        return base.OnTouchBegan(evt);
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        m_IsDriven = false;
        UpdateRatio(evt);
    }
}
