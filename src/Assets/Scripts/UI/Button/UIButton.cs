using System;
using UnityEngine;

/// <summary>
/// A touchable button: pressed down it shows its down sprite, lifted over its collider it fires.
/// Listeners get ButtonDownResponse, ButtonUpResponse and ButtonFiredResponse; observers are notified when it fires.
/// </summary>
public class UIButton : Subject, IButton, ITouchable
{
	#region Fields

	[Tooltip("Flow action triggered by buttons that trigger one")]
	public string m_ActionKey = null;

	public string m_ButtonUpSpriteName = null;
	public string m_ButtonDownSpriteName = null;

	public bool m_IsEnabled = true;

	[SerializeField]
	protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface;

	protected AlriLix m_Sprite = null;
	protected TouchableComponent m_TouchableComponent = null;
	protected bool m_IsPressed = false;

	public event Action ButtonFiredResponse;
	public event Action ButtonDownResponse;
	public event Action ButtonUpResponse;

	#endregion

	#region MonoBehaviour

	protected virtual void Awake()
	{
		m_Sprite = GetComponent<AlriLix>();
	}

	protected virtual void OnEnable()
	{
		if (m_TouchableComponent == null)
		{
			m_TouchableComponent = new TouchableComponent(this, true);
			m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
		}
	}

	protected virtual void OnDisable()
	{
		CancelButton();

		if (m_TouchableComponent != null)
		{
			m_TouchableComponent.UnregisterTouchComponent();
			m_TouchableComponent = null;
		}
	}

	#endregion

	#region Public Methods

	public void SetEnabled(bool isEnabled)
	{
		m_IsEnabled = isEnabled;

		if (!isEnabled)
		{
			CancelButton();
		}
	}

	/// <summary>
	/// Releases a pressed button without firing it.
	/// </summary>
	public void CancelButton()
	{
		if (m_IsPressed)
		{
			OnButtonCancel();
		}
	}

	public virtual void SwitchSprite(string name)
	{
		if (m_Sprite != null && !string.IsNullOrEmpty(name))
		{
			m_Sprite.SwitchSprite(name);
		}
	}

	/**
	* Show the sprite of the button's current state again, after its sprite names changed
	*/
	public void RefreshVisualStartState()
	{
		SwitchSprite(m_IsPressed ? m_ButtonDownSpriteName : m_ButtonUpSpriteName);
	}

	#endregion

	#region IButton

	public virtual bool OnButtonDown()
	{
		if (!m_IsEnabled)
		{
			return false;
		}

		m_IsPressed = true;
		SwitchSprite(m_ButtonDownSpriteName);

		if (ButtonDownResponse != null)
		{
			ButtonDownResponse();
		}

		return true;
	}

	public virtual void OnButtonUp()
	{
		m_IsPressed = false;
		SwitchSprite(m_ButtonUpSpriteName);

		if (ButtonUpResponse != null)
		{
			ButtonUpResponse();
		}
	}

	public virtual void OnButtonFire()
	{
		if (ButtonFiredResponse != null)
		{
			ButtonFiredResponse();
		}

		NotifyObservers();
	}

	public virtual void OnButtonCancel()
	{
		OnButtonUp();
	}

	#endregion

	#region ITouchable

	public bool OnTouchBegan(TouchEvent evt)
	{
		return OnButtonDown();
	}

	public void OnTouchMoved(TouchEvent evt)
	{
	}

	public void OnTouchEnded(TouchEvent evt)
	{
		if (!m_IsPressed)
		{
			return;
		}

		// Fire only if the finger is lifted over the button
		bool isOver = false;
		foreach (sTouchHit hit in TouchManager.Instance.GetRaycastHitsList(evt.fingerId))
		{
			isOver |= hit.ColliderTransform == transform;
		}

		if (isOver && m_IsEnabled)
		{
			OnButtonUp();
			OnButtonFire();
		}
		else
		{
			OnButtonCancel();
		}
	}

	#endregion
}
