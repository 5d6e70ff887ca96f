/*
 * When genie mode is on, this behaviour scales each scroll row's first anchor up as the anchor
 * nears the scroller's center point, on top of one-slide scrolling. The constructor measures the
 * begin-clip-to-center span once and applies the scale straight away. Every container move then
 * calls the base move first and rescales afterwards, so the scale always uses the new positions.
 */
using UnityEngine;

public class GGTOneSlideScaleScrollBehavior : OneSlideScrollBehaviour
{
    private const float DEFAULT_SCALE_FACTOR = 1.0f;
    private const int INTERPOLATION_START_VALUE = 0;
    private const int INTERPOLATION_END_VALUE = 1;
    private ScrollData m_ScrollData;
    private float m_UpScaleFactor;
    private bool m_IsGenie;
    /// <summary>
    /// Measured once in the constructor. Later changes to the clipping or center points are not
    /// picked up.
    /// </summary>
    private Vector3 m_distanceFromBeginToCenter = Vector3.zero;
    private Vector3 m_distanceFromContainerToCenter = Vector3.zero;
    public GGTOneSlideScaleScrollBehavior(ScrollItemController scrollItemController
                                    , ScrollData scrollData
                                    , bool isGenie
                                    , float upScaleFactor = 1.5f) : base(scrollItemController)
    {
        m_ScrollData = scrollData;
        m_UpScaleFactor = upScaleFactor;
        m_IsGenie = isGenie;
        m_distanceFromBeginToCenter = (m_ScrollItemController.CenterPoint.transform.position - m_ScrollItemController.BeginClippingPoint.transform.position);

        ScaleContainerAnchors();
    }

    protected override void MoveItemContainersByPositionOffset(Vector3 positionOffset)
    {
        // The base move must run first, so that the anchor positions read below are already
        // updated.
        base.MoveItemContainersByPositionOffset(positionOffset);

        ScaleContainerAnchors();
    }

    private void ScaleContainerAnchors()
    {
        for (int i = 0; i < m_ScrollData.m_ComponentList.Count; i++)
        {
            if (m_ScrollData.m_ComponentList[i] != null)
            {
                GGTScrollRow tScrollRow = (m_ScrollData.m_ComponentList[i] as GGTScrollDataItem).m_GGTScrollRow;
                if (tScrollRow != null)
                {
                    m_distanceFromContainerToCenter = (tScrollRow.FirstAnchor.transform.position - m_ScrollItemController.CenterPoint.transform.position);

                    if (m_IsGenie)
                    {
                        float interpolationRatio;
                        if (m_ScrollItemController.IsVertical)
                        {
                            // This gives 1 at the center and 0 at the begin clipping distance, and
                            // goes negative beyond it. For example, an anchor halfway between them
                            // gives 1 - 0.5 = 0.5.
                            interpolationRatio = InterpolationAnimation.GetInterpolationRatio(0, 1, 1 - (Mathf.Abs(m_distanceFromContainerToCenter.y / m_distanceFromBeginToCenter.y)), InterpolationAnimation.EaseInOutType.Linear);
                        }
                        else
                        {
                            interpolationRatio = InterpolationAnimation.GetInterpolationRatio(0, 1, 1 - (Mathf.Abs(m_distanceFromContainerToCenter.x / m_distanceFromBeginToCenter.x)), InterpolationAnimation.EaseInOutType.Linear);
                        }

                        // Mathf.Lerp clamps its t to [0,1]. With the default 1.5 factor, a ratio
                        // of 0.5 gives a scale of 1.25, and a negative ratio gives 1.
                        float upScale = Mathf.Lerp(DEFAULT_SCALE_FACTOR, m_UpScaleFactor, interpolationRatio);
                        // Only x and y are scaled; z stays at 1.
                        tScrollRow.FirstAnchor.transform.localScale = new Vector3(upScale, upScale, DEFAULT_SCALE_FACTOR);
                    }
                }
            }
        }
    }
}
