using UnityEngine;

/// <summary>
/// A touchable slider: dragging a finger along its collider sets CurrentValue (0 to 1 along its axis,
/// left to right or bottom to top) and notifies its observers.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class UISlider : Subject, ITouchable
{
	public bool m_IsHorizontal = true;

	[SerializeField]
	protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface;

	protected float m_CurrentValue = 0f;
	protected TouchableComponent m_TouchableComponent = null;

	public float CurrentValue
	{
		get { return m_CurrentValue; }
		set { m_CurrentValue = Mathf.Clamp01(value); }
	}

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

	public virtual bool OnTouchBegan(TouchEvent evt)
	{
		UpdateRatio(evt);
		return true;
	}

	public virtual void OnTouchMoved(TouchEvent evt)
	{
		UpdateRatio(evt);
	}

	public virtual void OnTouchEnded(TouchEvent evt)
	{
	}

	/// <summary>
	/// Sets the value from where the finger is along the slider's collider.
	/// </summary>
	protected void UpdateRatio(TouchEvent evt)
	{
		Camera guiCamera = CameraManager.Instance.GUICamera;
		BoxCollider box = GetComponent<BoxCollider>();
		Vector3 local = transform.InverseTransformPoint(guiCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, guiCamera.nearClipPlane)));
		int axis = m_IsHorizontal ? 0 : 1;

		CurrentValue = (local[axis] - (box.center[axis] - box.size[axis] * 0.5f)) / box.size[axis];
		NotifyObservers(m_CurrentValue);
	}
}
