using System.Collections.Generic;

/**
* An action of the flow: the view it leads to and how that view is displayed
*/
public class ActionNode
{
	private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

	public ActionNode(string key, string view, bool loading, bool popup, bool reload, bool reposition, bool overlay, bool unstackAllPopup, bool unstackPreviousPopup)
	{
		Key = key;
		View = view;
		Loading = loading;
		Popup = popup;
		Reload = reload;
		Reposition = reposition;
		Overlay = overlay;
		UnstackAllPopup = unstackAllPopup;
		UnstackPreviousPopup = unstackPreviousPopup;
	}

	public string Key { get; private set; }
	public string View { get; private set; }
	public bool Loading { get; private set; }
	public bool Popup { get; private set; }
	public bool Reload { get; private set; }
	public bool Reposition { get; private set; }
	public bool Overlay { get; private set; }
	public bool UnstackAllPopup { get; private set; }
	public bool UnstackPreviousPopup { get; private set; }

	public Dictionary<string, object> Parameters
	{
		get { return m_Parameters; }
	}

	public void AddParameter(string key, object value)
	{
		m_Parameters[key] = value;
	}
}
