using System;

/**
* Marks the View class that stands for a view key of the flow
*/
[AttributeUsage(AttributeTargets.Class)]
public class FlowActionAttribute : Attribute
{
	public FlowActionAttribute(string viewKey)
	{
		ViewKey = viewKey;
	}

	public string ViewKey { get; private set; }
}
