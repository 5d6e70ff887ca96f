using System.Collections.Generic;
using UnityEngine;

/**
* Base of every view of the flow. A view is the root of its scene (the GameObject and the scene share its name).
* The flow loads it (OnViewLoaded), opens it, makes it lose or gain focus when popups come and go, and closes it;
* each time the view tells the FlowManager it is done, and its observers that its state changed.
*/
public class View : Subject
{
	public enum eStateId
	{
		NONE,
		LOADED,
		OPENING,
		OPENED,
		FOCUS_LOSING,
		FOCUS_LOST,
		FOCUS_GAINING,
		CLOSING,
		CLOSED
	}

	private const string FROM_PARAMETER_KEY = "FROM";

	protected Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

	private eStateId m_State = eStateId.NONE;

	/**
	* The key of the view in the flow
	*/
	public string Key { get; set; }

	/**
	* A view that still prepares its content when its scene is loaded sets this until it is ready
	*/
	public bool IsLoading { get; protected set; }

	public eStateId State
	{
		get { return m_State; }
	}

	/**
	* The key of the view the flow came from to load this view (kept when the view later regains focus)
	*/
	public string FromViewKey { get; private set; }

	protected virtual void Awake()
	{
	}

	/**
	* Whether the device runs at the lowest tier (such devices go through the buffer view between heavy scenes)
	*/
	protected bool IsLowEnd()
	{
		return ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.LOW;
	}

	/**
	* Called by the flow once the scene of the view is loaded, with the flow parameters
	*/
	public virtual void OnViewLoaded(Dictionary<string, object> parameters)
	{
		m_Parameters = parameters ?? new Dictionary<string, object>();
		object from = null;
		FromViewKey = m_Parameters.TryGetValue(FROM_PARAMETER_KEY, out from) ? from as string : null;
		SetState(eStateId.LOADED);
	}

	/**
	* The flow is told first, so that the view may trigger its next action as soon as it is opened
	*/
	public void OpenView(Dictionary<string, object> parameters)
	{
		SetState(eStateId.OPENING);
		FlowManager.Instance.OnViewOpenedOrFocusGained();
		SetState(eStateId.OPENED);
		OnViewOpened();
	}

	public void CloseView(Dictionary<string, object> parameters = null)
	{
		SetState(eStateId.CLOSING);
		OnViewClosed();
		SetState(eStateId.CLOSED);
		FlowManager.Instance.OnViewClosedOrFocusLost(parameters);
	}

	public void LoseFocus(Dictionary<string, object> parameters)
	{
		SetState(eStateId.FOCUS_LOSING);
		OnFocusLost();
		SetState(eStateId.FOCUS_LOST);
		FlowManager.Instance.OnViewClosedOrFocusLost(parameters);
	}

	public virtual void GainFocus(Dictionary<string, object> parameters)
	{
		m_Parameters = parameters ?? new Dictionary<string, object>();
		SetState(eStateId.FOCUS_GAINING);
		FlowManager.Instance.OnViewOpenedOrFocusGained();
		SetState(eStateId.OPENED);
		OnFocusGain();
	}

	/**
	* Called when an action targets the view that is already displayed
	*/
	public virtual void HandleAction(string actionKey, Dictionary<string, object> parameters)
	{
	}

	/**
	* Called before an action is triggered from this view; returning false cancels the action
	*/
	public virtual bool OnTriggerAction(string actionKey, Dictionary<string, object> parameters)
	{
		return true;
	}

	protected virtual void OnViewOpened()
	{
	}

	protected virtual void OnViewClosed()
	{
	}

	protected virtual void OnFocusLost()
	{
	}

	protected virtual void OnFocusGain()
	{
	}

	private void SetState(eStateId state)
	{
		m_State = state;
		NotifyObservers(state);
	}
}
