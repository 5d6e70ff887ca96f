using UnityEngine;

/// Makes an ITouchable MonoBehaviour touchable: its GameObject's collider receives the touches
/// once the component is registered with the TouchManager.
public class TouchableComponent : ITouchHandler
{
    #region FIELDS

    private ITouchable m_Touchable;
    private MonoBehaviour m_Owner;
    private TouchHandler m_TouchHandler;
    private bool m_IsEnabled;

    #endregion

    public TouchableComponent(ITouchable touchable, bool isEnabled)
    {
        m_Touchable = touchable;
        m_Owner = touchable as MonoBehaviour;
        m_IsEnabled = isEnabled;
    }

    public GameObject Owner
    {
        get { return m_Owner != null ? m_Owner.gameObject : null; }
    }

    #region PUBLIC METHODS

    public TouchHandler getTouchHandler()
    {
        return m_TouchHandler;
    }

    public void RegisterTouchComponent(TouchHandler.Priority priority)
    {
        if (m_TouchHandler == null)
        {
            m_TouchHandler = new TouchHandler(this, (int)priority);
            TouchManager.Instance.AddTouchHandler(m_TouchHandler);
        }
    }

    public void UnregisterTouchComponent()
    {
        if (m_TouchHandler != null)
        {
            if (!TouchManager.IsInstanceNull)
            {
                TouchManager.Instance.RemoveTouchHandler(m_TouchHandler);
            }

            m_TouchHandler = null;
        }
    }

    #endregion

    #region ITOUCHHANDLER

    public bool FingerBegin(TouchEvent evt)
    {
        return m_IsEnabled && m_Touchable.OnTouchBegan(evt);
    }

    public void FingerMove(TouchEvent evt)
    {
        m_Touchable.OnTouchMoved(evt);
    }

    public void FingerEnd(TouchEvent evt)
    {
        m_Touchable.OnTouchEnded(evt);
    }

    public void FingerCancel(TouchEvent evt)
    {
        m_Touchable.OnTouchEnded(evt);
    }

    #endregion
}
