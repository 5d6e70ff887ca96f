using UnityEngine;

/// <summary>
/// While active, claims and swallows every touch on its collider, so nothing behind it gets one.
/// </summary>
public class TouchBlocker : MonoBehaviour, ITouchable
{
	[SerializeField]
	protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface6;

	protected TouchableComponent m_TouchableComponent = null;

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

	public bool OnTouchBegan(TouchEvent evt)
	{
		return true;
	}

	public void OnTouchMoved(TouchEvent evt)
	{
	}

	public void OnTouchEnded(TouchEvent evt)
	{
	}
}
