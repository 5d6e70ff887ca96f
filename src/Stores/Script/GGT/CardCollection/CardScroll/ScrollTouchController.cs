using UnityEngine;

/// <summary>
/// The touch area of a scroll list: the touches on its collider go to the ScrollItemController's ScrollBehaviour,
/// which reads from here how far (TouchDelta) and how fast (TouchVelocity) the finger moves, in world units
/// as seen by the GUI camera.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ScrollTouchController : MonoBehaviour, ITouchable
{
    #region Constants

    // A finger that held still this long before lifting has no speed left
    private const float MAX_STILL_TIME_FOR_VELOCITY = 0.1f;

    #endregion

    #region Fields

    [SerializeField]
    protected ScrollItemController m_ScrollItemController;

    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface;

    protected TouchableComponent m_TouchableComponent = null;

    private Vector3 m_LastTouchPosition;
    private Vector3 m_TouchDelta;
    private Vector3 m_TouchVelocity;
    private float m_LastMoveTime;

    #endregion

    #region Properties

    /// <summary>
    /// How far the finger went with its last move.
    /// </summary>
    public Vector3 TouchDelta
    {
        get { return m_TouchDelta; }
    }

    /// <summary>
    /// How fast the finger is going, in units per second.
    /// </summary>
    public Vector3 TouchVelocity
    {
        get { return (Time.unscaledTime - m_LastMoveTime > MAX_STILL_TIME_FOR_VELOCITY) ? Vector3.zero : m_TouchVelocity; }
    }

    #endregion

    #region MonoBehaviour

    protected virtual void OnEnable()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
    }

    protected virtual void OnDisable()
    {
        m_TouchableComponent.UnregisterTouchComponent();
        m_TouchableComponent = null;
    }

    #endregion

    #region ITouchable

    public bool OnTouchBegan(TouchEvent evt)
    {
        m_LastTouchPosition = ScreenToWorldPoint(evt.position);
        m_TouchDelta = Vector3.zero;
        m_TouchVelocity = Vector3.zero;
        m_LastMoveTime = Time.unscaledTime;

        return m_ScrollItemController.ScrollBehaviour.OnScrollTouchStart(this);
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        Vector3 touchPosition = ScreenToWorldPoint(evt.position);
        m_TouchDelta = touchPosition - m_LastTouchPosition;
        m_LastTouchPosition = touchPosition;

        if (Time.unscaledDeltaTime > 0f)
        {
            m_TouchVelocity = m_TouchDelta / Time.unscaledDeltaTime;
        }
        m_LastMoveTime = Time.unscaledTime;

        m_ScrollItemController.ScrollBehaviour.OnScrollTouchMoved(this);
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        m_ScrollItemController.ScrollBehaviour.OnScrollTouchEnd(this);
    }

    #endregion

    #region Private Methods

    // The world point under the screen point, at the touch area's depth
    private Vector3 ScreenToWorldPoint(Vector2 screenPosition)
    {
        Camera guiCamera = CameraManager.Instance.GUICamera;
        float depth = guiCamera.WorldToScreenPoint(transform.position).z;
        return guiCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
    }

    #endregion
}
