using System.Collections;
using System.Security;
using UnityEngine;

/**
* Helpers the flow uses on XML elements and on GameObjects
*/
public static class FlowExtensions
{
	/**
	* All the descendants of the element with the given tag, in document order
	*/
	public static ArrayList GetElementsByTagName(this SecurityElement element, string tag)
	{
		ArrayList result = new ArrayList();

		if (element.Children != null)
		{
			foreach (SecurityElement child in element.Children)
			{
				if (child.Tag == tag)
				{
					result.Add(child);
				}

				result.AddRange(child.GetElementsByTagName(tag));
			}
		}

		return result;
	}

	/**
	* The value of a parameter element, typed by its "type" attribute (string, bool, float or int)
	*/
	public static object ParameterValue(this SecurityElement parameter)
	{
		object value = null;

		string type = parameter.Attribute("type");
		string text = parameter.Text ?? "";

		if (type == "string")
		{
			value = text;
		}
		else if (type == "bool")
		{
			value = bool.Parse(text);
		}
		else if (type == "float")
		{
			value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		}
		else if (type == "int")
		{
			value = int.Parse(text);
		}

		return value;
	}

	/**
	* Activates or deactivates the object and all its children (the pre-Unity 4 behaviour of SetActive)
	*/
	public static void SetActiveRecursivelyPre4(this GameObject gameObject, bool state)
	{
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetActiveRecursivelyPre4(state);
		}

		gameObject.SetActive(state);
	}
}
