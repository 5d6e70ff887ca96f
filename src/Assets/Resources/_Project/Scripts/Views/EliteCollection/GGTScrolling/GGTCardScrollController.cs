/*
 * Passes the train collection, unlocked trains first, to the base scroll setup and observes the
 * card slider. Slider values move the slider scroll behaviour only while the user is driving the
 * slider.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GGTCardScrollController : GGTBaseScrollController
{
    [SerializeField]
    private View m_View;

    private List<GGTTrainDataItem> m_TrainDataList;

    public void Initialize()
    {
        // OrderByDescending on a bool puts true first, and since LINQ ordering is stable, trains
        // keep their relative order within each group.
        m_TrainDataList = ApplicationServices.Instance.GameStatusService.TrainCollection.m_Trains.OrderByDescending(x => x.Unlocked).ToList();
        base.Initialize(this, m_TrainDataList.Cast<GGTDataItem>().ToList(), false);

        if (m_UISlider != null)
        {
            m_UISlider.RegisterObserver(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_UISlider != null)
        {
            m_UISlider.UnregisterObserver(this);
        }

        if (m_TrainDataList != null)
        {
            m_TrainDataList.Clear();
            m_TrainDataList = null;
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject is UISlider && (subject as CardCollectionUISlider).IsDriven == false)
        {
            // The ratio is inverted before use, so a slider value of 0.25 moves the scroll to
            // 0.75.
            float ratio = System.Convert.ToSingle(args);
            (m_ScrollItemController.ScrollBehaviour as GGTScrollSliderBehaviour).MoveBySlider(1f - ratio);
        }
    }
}
