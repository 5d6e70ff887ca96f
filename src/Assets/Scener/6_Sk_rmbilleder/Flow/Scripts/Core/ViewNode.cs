using System.Collections;
using System.Collections.Generic;
using System.Security;

/**
* A view of the flow, read from the flow XML: its key, the name of its scene (and of the View in it),
* its parameters, its own actions and how it answers the back button.
* A view with a base view starts from a copy of the base and overrides what it declares.
*/
public class ViewNode
{
	private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
	private Dictionary<string, ActionNode> m_Actions = new Dictionary<string, ActionNode>();

	public ViewNode(SecurityElement view) : this(view, null)
	{
	}

	public ViewNode(SecurityElement view, ViewNode baseView)
	{
		if (baseView != null)
		{
			Name = baseView.Name;
			ExitsOnBack = baseView.ExitsOnBack;
			DefaultAction = baseView.DefaultAction;
			OverlayOffset = baseView.OverlayOffset;
			m_Parameters = new Dictionary<string, object>(baseView.m_Parameters);
			m_Actions = new Dictionary<string, ActionNode>(baseView.m_Actions);
		}

		Key = view.Attribute("key");
		Name = view.Attribute("name") ?? Name;

		if (view.Attribute("exitsOnBack") != null)
		{
			ExitsOnBack = bool.Parse(view.Attribute("exitsOnBack"));
		}

		if (view.Attribute("defaultAction") != null)
		{
			DefaultAction = view.Attribute("defaultAction");
		}

		if (view.Attribute("overlayOffset") != null)
		{
			OverlayOffset = float.Parse(view.Attribute("overlayOffset"), System.Globalization.CultureInfo.InvariantCulture);
		}

		if (view.Children != null)
		{
			foreach (SecurityElement child in view.Children)
			{
				if (child.Tag == "parameter")
				{
					m_Parameters[child.Attribute("key")] = child.ParameterValue();
				}
				else if (child.Tag == "action")
				{
					ActionNode action = new ActionNode(child.Attribute("key"), child.Attribute("view"), Flag(child, "loading", false), Flag(child, "popup", false),
						Flag(child, "reload", false), Flag(child, "reposition", true), Flag(child, "overlay", true), Flag(child, "unstackAllPopup", false), Flag(child, "unstackPreviousPopup", false));

					foreach (SecurityElement parameter in child.GetElementsByTagName("parameter"))
					{
						action.AddParameter(parameter.Attribute("key"), parameter.ParameterValue());
					}

					m_Actions[action.Key] = action;
				}
			}
		}
	}

	public string Key { get; private set; }
	public string Name { get; private set; }
	public bool ExitsOnBack { get; private set; }
	public string DefaultAction { get; private set; }
	public float? OverlayOffset { get; private set; }

	public Dictionary<string, object> Parameters
	{
		get { return m_Parameters; }
	}

	/**
	* The action of this view with the given key, or null if the view doesn't declare it
	*/
	public ActionNode GetAction(string actionKey)
	{
		ActionNode action = null;
		m_Actions.TryGetValue(actionKey, out action);
		return action;
	}

	private static bool Flag(SecurityElement element, string attribute, bool defaultValue)
	{
		return element.Attribute(attribute) != null ? bool.Parse(element.Attribute(attribute)) : defaultValue;
	}
}
