using System.Collections.Generic;
using UnityEngine;

/// Receives the touches that the TouchManager dispatches to a GameObject's collider
/// and passes them on to its delegate.
public class TouchHandler
{
    #region ENUMS

    /// The higher the priority, the earlier the handler gets a touch.
    public enum Priority
    {
        Low = 0,
        Medium = 50,
        Interface = 100,
        Interface5 = 105,
        Interface6 = 106
    }

    #endregion

    #region FIELDS

    public ITouchHandler m_delegate;
    public int priority;
    // The touches (by finger id) this handler has claimed.
    public Dictionary<int, TouchEvent> m_claimedTouches = new Dictionary<int, TouchEvent>();
    // A swallowing handler stops the touch from reaching the handlers behind it.
    public bool m_swallowsTouches = true;
    // Whether the handler may claim a touch while it already holds another one.
    public bool m_HandleMultipleTouch = false;
    // Whether a new touch cancels the touches the handler already holds.
    public bool m_CancelPreviousTouches = false;

    #endregion

    public TouchHandler(ITouchHandler touchDelegate, int touchPriority)
    {
        m_delegate = touchDelegate;
        priority = touchPriority;
    }

    #region PUBLIC METHODS

    public bool TouchBegan(TouchEvent touchEvent)
    {
        if (m_claimedTouches.Count > 0)
        {
            if (m_CancelPreviousTouches)
            {
                CancelAllTouches();
            }
            else if (!m_HandleMultipleTouch)
            {
                return false;
            }
        }

        return m_delegate.FingerBegin(touchEvent);
    }

    public void TouchMoved(TouchEvent touchEvent)
    {
        m_claimedTouches[touchEvent.fingerId] = touchEvent;
        m_delegate.FingerMove(touchEvent);
    }

    public void TouchEnded(TouchEvent touchEvent)
    {
        m_delegate.FingerEnd(touchEvent);
    }

    public void TouchCanceled(TouchEvent touchEvent)
    {
        m_delegate.FingerCancel(touchEvent);
    }

    public void CancelAllTouches()
    {
        foreach (TouchEvent touchEvent in new List<TouchEvent>(m_claimedTouches.Values))
        {
            m_delegate.FingerCancel(touchEvent);
        }

        m_claimedTouches.Clear();
    }

    #endregion
}
