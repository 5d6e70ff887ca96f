using System;
using UnityEngine;

/// <summary>
/// Shows a field in the inspector only while the named boolean field of the same object is true.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalShowAttribute : PropertyAttribute
{
	public readonly string ConditionalSourceField;

	public ConditionalShowAttribute(string conditionalSourceField)
	{
		ConditionalSourceField = conditionalSourceField;
	}
}
